/*
 * Turns swipes into page moves, menu locking, bar style switches and search opening, only in
 * table, menu, order and bar views. A mostly horizontal swipe reacts at once, while a vertical
 * swipe is deferred one frame through Invoke. SwipeReact consumes a one-shot static ignore flag
 * before acting, so a call to DoIgnoreThisSwipe cancels the next reaction.
 */
using UnityEngine;

public class GestureManager : MonoBehaviour {

    public GO_TableOrder go_TableOrder;
    public ViewTable viewTable;
    public ViewMenu viewMenu;
    public GO_Bar goBar;
    public KBSearch kbSearch;
    public UIWidget whl;

    /// <summary>
    /// Static, so one flag is shared by every instance, and it is cleared by the next SwipeReact
    /// call whatever the action.
    /// </summary>
    public static bool IgnoreThisSwipe = false;
    private int action;
    private SwipeGesture gesture;

    void OnSwipe(SwipeGesture gGesture) {

        if (MGUI.UIState != GUIState.ViewT &&
            MGUI.UIState != GUIState.ViewM &&
            MGUI.UIState != GUIState.ViewOrder &&
            MGUI.UIState != GUIState.ViewBar) {

            return;
        }

        gesture = gGesture;

        // A negative x swipe gives action 1, next page; a positive x swipe gives action -1,
        // previous page.
        if (Mathf.Abs(gesture.Move.x) > Mathf.Abs(gesture.Move.y)) {
            if (gesture.Move.x < 0) {
                action = 1;
                SwipeReact();
            } else {
                action = -1;
                SwipeReact();
            }

        } else {
            // up & down
            if (gesture.Move.y > whl.height * 0.15f) {
                // Deferring lets a DoIgnoreThisSwipe call made before the invoke fires still
                // cancel this swipe. A second vertical swipe during the wait only overwrites
                // action and gesture.
                action = 2;
                if (!IsInvoking("SwipeReact")) {
                    Invoke("SwipeReact", Time.deltaTime);
                }
            } else if (gesture.Move.y < whl.height * -0.15f) {
                action = -2;
                if (!IsInvoking("SwipeReact")) {
                    Invoke("SwipeReact", Time.deltaTime);
                }
            } else {
                // With whl 1000 tall, a y of 100 falls under the 150 threshold, giving action 0.
                // That does nothing but still clears a pending ignore flag.
                action = 0;
                if (!IsInvoking("SwipeReact")) {
                    Invoke("SwipeReact", Time.deltaTime);
                }

            }
        }
    }

    public void DoIgnoreThisSwipe() {
        IgnoreThisSwipe = true;
    }

    void SwipeReact() {
        if (IgnoreThisSwipe) {
            IgnoreThisSwipe = false;
            return;
        }

        switch (action) {
            case 1:
                // Both views get the page move whatever the current state, each only when it is
                // not already moving.
                if (!viewTable.moving) { viewTable.MoveNextPage(); }
                if (!viewMenu.moving) { viewMenu.MoveNextPage(); }

                break;
            case -1:
                if (!viewTable.moving) { viewTable.MovePrevPage(); }
                if (!viewMenu.moving) { viewMenu.MovePrevPage(); }

                break;
            case 2:
                if (MGUI.UIState == GUIState.ViewBar) {
                    goBar.SwitchBarDisplayStyle();
                    break;
                }

                // Locking applies in the menu view, or in the order view when the order panel is
                // Mini on a narrow screen or Dock on a wide one.
                if (!viewMenu.locked)
                    if (
                        (MGUI.UIState == GUIState.ViewM) ||
                        (MGUI.UIState == GUIState.ViewOrder && !MGUI.WideScreen && go_TableOrder.stt == Stt.Mini) ||
                        (MGUI.UIState == GUIState.ViewOrder && MGUI.WideScreen && go_TableOrder.stt == Stt.Dock)
                    ) { viewMenu.LockMenu(); }

                break;
            case -2:
                if (MGUI.UIState == GUIState.ViewBar) {
                    goBar.SwitchBarDisplayStyle();
                    break;
                }

                if (viewMenu.locked) {
                    // Unlocking needs a longer swipe than the 15% trigger, more than half the
                    // height; with height 1000, y must be below -500.
                    if (gesture.Move.y < whl.height * -0.5f) {
                        viewMenu.UnLockMenu();
                    }
                } else if (
                    (MGUI.UIState == GUIState.ViewT) || (MGUI.UIState == GUIState.ViewM) ||
                    (MGUI.UIState == GUIState.ViewOrder && !MGUI.WideScreen && go_TableOrder.stt == Stt.Mini) ||
                    (MGUI.UIState == GUIState.ViewOrder && MGUI.WideScreen && go_TableOrder.stt == Stt.Dock)
                ) { kbSearch.Show(); }

                break;
            default:
                break;
        }
    }

}
