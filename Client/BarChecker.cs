/*
 * On Android, runs a background thread that checks once a second while the bar view is shown. It
 * counts items created since the last scan, and items from the previous scan that are now marked
 * cancelled. When either count is above zero, it waits five seconds in PrepareNotic. It then
 * writes "new_cancelled" to poswatcher.txt under the work path if the app is not in the
 * foreground. The file is deleted at start, on resume from pause, and whenever the thread sees the
 * app in the foreground. Unity callbacks set the focus and pause flags and the Quit state that the
 * thread reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Coffee.Data;
using Coffee.Business;

public class BarChecker : MonoBehaviour {

    public enum CheckState {
        Quit,
        NoNotic,
        PrepareNotic,
        DoNotic,
    }

    /// <summary>
    /// The main thread writes this and the worker thread reads it; the worker also moves it through
    /// NoNotic, PrepareNotic and DoNotic.
    /// </summary>
    public CheckState stt;

    Thread thrd;
    public GO_Bar bar;

    int CancelledCount;
    int NewCount;
    /// <summary>
    /// Starts at DateTime's default, the earliest value, so the first scan counts every item in
    /// processible orders as new.
    /// </summary>
    DateTime lastNewestCreationTime = new DateTime();
    /// <summary>
    /// Holds the later of the item and order LastDataUpdate stamps seen at the last scan; scans are
    /// skipped until one of them moves past it.
    /// </summary>
    public DateTime lastFindingNewItems = new DateTime();
    /// <summary>
    /// Items from processible orders as of the last scan; the next scan checks these for
    /// cancellation before it replaces the list.
    /// </summary>
    List<OrderedItem> items = new List<OrderedItem>();

    void Start() {

        if (Application.platform == RuntimePlatform.Android) {
            pathWatcher = Path.Combine(Operator.WorkPath, "poswatcher.txt");
            if (HasCache) {
                File.Delete(pathWatcher);
            }

            stt = CheckState.NoNotic;

            // The thread is created and started at most once per component, even if Start runs
            // again.
            if (thrd == null) {
                thrd = new Thread(CheckBar);
            }

            if (!thrd.IsAlive) {
                thrd.Start();
            }
        }

    }

    void OnApplicationQuit() {
        stt = CheckState.Quit;
    }


    void CheckBar() {

        while (true) {
            Thread.Sleep(1000);

            if (stt == CheckState.Quit) {
                thrd.Abort();
                return;
            }

            // Outside the bar view nothing is checked, so the state and any pending notice stay as
            // they are until the view returns.
            if (MGUI.UIState != GUIState.ViewBar) {
                continue;
            }

            // A visible app drops any pending or prepared notice, zeroes both counts and removes
            // the file.
            if (AppShowing && stt != CheckState.NoNotic) {
                NewCount = CancelledCount = 0;
                stt = CheckState.NoNotic;
                if (HasCache) {
                    File.Delete(pathWatcher);
                }
            }

            if (stt == CheckState.PrepareNotic) {
                // Five seconds after the notice was prepared, the next tick moves to DoNotic and
                // writes it.
                if ((DateTime.Now - timeAAwatin).TotalSeconds >= (double)5) {
                    stt = CheckState.DoNotic;
                }
                continue;
            }

            if (stt == CheckState.DoNotic) {
                DoNotic();
                continue;
            }

            if (stt == CheckState.NoNotic) {

                DateTime itemTime = BusinessData<OrderedItem, OrderedItemData>.LastDataUpdate;
                DateTime orderTime = BusinessData<Order, OrderData>.LastDataUpdate;
                DateTime latestChanged = itemTime > orderTime ? itemTime : orderTime;
 
                if (latestChanged <= lastFindingNewItems) {
                    continue;
                }

                lastFindingNewItems = latestChanged;

                CancelledCount = 0;
                // Cancellations are counted on the previous snapshot, before it is rebuilt below,
                // so only items already seen once can count as cancelled.
                for (int i = 0; i < items.Count; i++) {
                    OrderedItemStates states = OrderedItem.TryGetState(items[i].ID);
                    // States is a flag set, so this tests the Cancelled bit whatever other bits
                    // are set.
                    if ((states & OrderedItemStates.Cancelled) > 0) {
                        CancelledCount++;
                    }
                }

                NewCount = 0;
                Order[] os = BusinessData<Order, OrderData>.All;
                items = new List<OrderedItem>();
                DateTime latestTime = new DateTime();
                DateTime previousNewest = lastNewestCreationTime;
                for (int i = 0; i < os.Length; i++) {
                    if (!os[i].IsProcessible) {
                        continue;
                    }
                    // An item counts as new if it was created after the newest creation time seen
                    // in the previous scan.
                    for (int j = 0; j < os[i].Items.Length; j++) {
                        DateTime iTime = os[i].Items[j].CreationTime;
                        if (iTime > previousNewest) {
                            NewCount++;
                        }
                        if (iTime > latestTime) {
                            latestTime = iTime;
                        }
                    }
                    // Updated after each processible order; items in this pass are compared
                    // against the newest time from the previous scan.
                    lastNewestCreationTime = latestTime;
                    items.AddRange(os[i].Items);
                }

                if (NewCount > 0 || CancelledCount > 0) {
                    stt = CheckState.PrepareNotic;
                    timeAAwatin = DateTime.Now;
                }

                Debug.Log("rightnow: +" + NewCount + "  -" + CancelledCount + "  appshowing:" + AppShowing + "_" + iAppFocus + "_" + iAppPaused + "  stt:" + stt);
            }
        }
    }
   
    bool HasCache {
        get {
            return File.Exists(pathWatcher);
        }
    }

    void DoNotic() {
        // For example, 3 new items and 1 cancelled item write "3_1". Either way the state returns
        // to NoNotic, so counts that are not written are dropped.
        if (!AppShowing) {

            string s = NewCount + "_" + CancelledCount;
            File.WriteAllText(pathWatcher, s);
            Debug.Log("WRITE " + s);
        }

        stt = CheckState.NoNotic;
    }

    /// <summary>
    /// These hold 1 or -1 once the matching callback fires, and stay 0 before that.
    /// </summary>
    int iAppFocus;
    int iAppPaused;

    void OnApplicationFocus(bool focus) {
        iAppFocus = focus ? 1 : -1;
    }

    void OnApplicationPause(bool pause) {
        iAppPaused = pause ? 1 : -1;
        if (!pause) {
            if (HasCache) {
                File.Delete(pathWatcher);
            }
        }
    }

    bool AppShowing {
        get {
            // This is true only after a focus-gained callback, and only while the last pause
            // callback did not report a pause. It is false at start because iAppFocus is 0.
            return iAppFocus == 1 && iAppPaused != 1;
        }
    }

    /// <summary>
    /// Time at which PrepareNotic was entered; the five-second wait is measured from it.
    /// </summary>
    DateTime timeAAwatin = new DateTime();
    string pathWatcher = string.Empty;

}
