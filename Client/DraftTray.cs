/*
 * Slides a tray vertically between hidden, peeking and open positions, picking the target each
 * frame from flags set by outside drags, drops, hovering, clicks and drags on the tray itself.
 * StartDragging activates the tray for an incoming drag. Drop binds the dropped table to the dummy
 * table and marks the tray filled. Update eases toward the target and, once close, DoneMoving sets
 * the widget depth and deactivates the tray when it was heading to the hidden position. ReSetTray
 * clears every flag and snaps the tray back to hidden.
 */
using UnityEngine;

/// <summary>
/// Child of UIPanel_Menu/BarBottom_SwipeUp/Draft
/// </summary>
public class DraftTray : MonoBehaviour {

    public UIWidget wg;

    public EntityTable dumTable;

    public float posHide;
    public float posPeek;
    public float posOpen;

    public bool outsideDrag;
    public bool filled;
    public bool manualOpened;
    public bool hovered;
    public float targetPos;
    public bool draggingDummyTable;

    public Transform buttGuide;
    public Transform buttPrev;
    public Transform buttNext;

    public void StartDragging() {
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
        outsideDrag = true;
        MT.VecPos(buttGuide, 1, transform.localPosition.x + 110f);
    }

    public void CancelDrag() {
        outsideDrag = false;
    }

    public void Drop(Coffee.Business.Table dbRef) {
        outsideDrag = false;

        filled = true;

        this.dumTable.BindDBRef(dbRef);
        dumTable.gameObject.SetActive(true);
    }

    void OnDrag(Vector2 delta) {
        // A drag with positive y opens the tray manually; any other drag closes it and restores
        // depth 3 at once.
        if (delta.y > 0) {
            manualOpened = true;
        } else {
            wg.depth = 3;
            manualOpened = false;
        }
    }

    void OnClick() {
        manualOpened = !manualOpened;
    }

    void OnDragOver() {
        hovered = true;
    }

    void OnDragOut() {
        hovered = false;
    }

    void Update() {

        // Manual open wins unless the dummy table is being dragged. Otherwise the tray hides when
        // it is idle and empty, peeks when filled or when a drag is outside without hovering, and
        // opens when hovered. Dragging the dummy table forces a peek last.
        if (manualOpened && !draggingDummyTable) {
            targetPos = posOpen;

        } else {
            if (!outsideDrag && !filled) {
                targetPos = posHide;
            }

            if (!outsideDrag && filled) {
                targetPos = posPeek;

            } else if (outsideDrag && !hovered) {
                targetPos = posPeek;

            } else if (hovered && !draggingDummyTable) {
                targetPos = posOpen;
            }

            if (draggingDummyTable) {
                targetPos = posPeek;
            }
        }

        // Animate position
        
        if (Mathf.Abs(transform.localPosition.y - targetPos) > 3f) {
            // The tray covers a fraction deltaTime*20 of the remaining gap each frame, about a
            // third at 60 fps. Within 3 units it stops easing, and DoneMoving then runs every
            // frame.
            MT.VecPos(transform, 2, Mathf.Lerp(transform.localPosition.y, targetPos, Time.deltaTime * 20f));

        } else {
            DoneMoving();
        }
    }

    void DoneMoving() {
        // this is to make it easier to access the table 'OnColliderEnter' with the desired 'next'
        if (manualOpened) {
            wg.depth = 1;
        } else {
            wg.depth = 3;
        }

        // An exact compare works because targetPos is copied straight from posHide.
        if (targetPos == posHide) {
            MT.VecPos(buttGuide, 1, buttPrev.localPosition.x + (buttNext.localPosition.x - buttPrev.localPosition.x) * 0.5f);
            gameObject.SetActive(false);
        }
    }

    public void ReSetTray() {
        this.outsideDrag = this.filled = this.manualOpened = hovered = false;
        // This clears the dummy table's binding and hides it, so the next Drop starts empty.
        dumTable.ReSet();
        dumTable.gameObject.SetActive(false);
        MT.VecPos(transform, 2, posHide);
        MT.VecPos(buttGuide, 1, buttPrev.localPosition.x + (buttNext.localPosition.x - buttPrev.localPosition.x) * 0.5f);
        gameObject.SetActive(false);
    }
}
