/*
 * Forwards touch input on the background to whichever of the table or menu view is active. A press
 * clears that view's LockMove, and a release also makes it check where it was dragged to. A drag
 * moves the view and sets LockMove until the drag ends. Press picks the view by UI state, while
 * drag picks it by which grid parent is active, checking the table view first.
 */
using UnityEngine;

/// <summary>
/// Child of UIPanel_ViewT/Drag.d, which is registered to UIRoot's event system to receive scroll events.
/// </summary>
public class BGDragGrid : MonoBehaviour {

    public ViewTable viewT;
    public ViewMenu viewM;

    void OnPress(bool isPressed) {
        MGUI.UICloseKeyBoard();
        if (MGUI.UIState == GUIState.ViewT) {
            viewT.LockMove = false;
            if (!isPressed) {
                viewT.CheckDraggedPos();
            }

        } else if (MGUI.UIState == GUIState.ViewM) {
            viewM.LockMove = false;
            if (!isPressed) {
                viewM.CheckDraggedPos();
            }

        }
    }

    void OnDrag(Vector2 delta) {
        if (viewT.gridParent.gameObject.activeSelf) {
            viewT.OnDraggedByEntity(delta);
            viewT.LockMove = true;

        } else if (viewM.gridParent.gameObject.activeSelf) {
            viewM.OnDraggedByEntity(delta);
            viewM.LockMove = true;

        }
    }

    void OnDragEnd() {
        if (viewT.gridParent.gameObject.activeSelf) {
            viewT.LockMove = false;

        } else if (viewM.gridParent.gameObject.activeSelf) {
            viewM.LockMove = false;

        }
    }

}
