/*
 * Drives a horizontally scrolling row of bar tickets. Update gates on view state, eases the row
 * toward destX, and turns the scroll wheel and mouse buttons into highlight steps or ticket
 * actions. When nothing is pending, it calls QueryChangedData every 0.5 s and, on newer data,
 * rebinds the adapter and lays out again. The highlight is kept both as an index (hiliIndex) and
 * as an adapter key (lastHiLitedTicketKey), so the same ticket can be found again after a
 * relayout. SettingExe_BarInput.mode gates most input, and the chosen print group is saved in
 * PlayerPrefs under the current staff ID.
 */
using System;
using UnityEngine;
using Coffee.Data;
using Coffee.Common;
using Coffee.Business;

public class GO_Bar : GraphicalObject
{
    public SettingExe_BarInput  settingExeBarInput;
    /// <summary>
    /// Flipped by SwitchBarDisplayStyle right before the adapter is rebound.
    /// </summary>
    public bool                 filtered = true;
    public GO_PrintGroups       go_PrintGroups;
    public Adapter_Bar          adapter;
    public Layout_Bar           layoutTG;
    public GameObject           botBar;
    public GameObject           topBar;
    public AudioSource          newItemAS;
    public AudioSource          cancelledItemAS;
    public GameObject           NotifyNoOrder;

    /// <summary>
    /// Wheel state: scrVal is this frame's reading and scrValLast the last nonzero one.
    /// scrValLastTime is when the last highlight step fired, which limits steps to one per 0.2 s.
    /// </summary>
    private float scrVal;
    private float scrValLast;
    private float scrValLastTime;
    /// <summary>
    /// Real time of the next QueryChangedData call; QueryChangedData and CleanUp both push it 0.5 s
    /// ahead.
    /// </summary>
    private float nextQuery;
    /// <summary>
    /// True while TicketParent is easing toward destX; Update clears it once the row is within 1
    /// unit.
    /// </summary>
    public  bool  moving;
    /// <summary>
    /// When set, Update runs CleanUp instead of polling, and the forced refresh after a command
    /// does the same.
    /// </summary>
    public  bool  doCleanUp;

    // If timer isn't zero, it means started countdown
    public float timeToForceReFreshAfterSendCommand = 0;
    /// <summary>
    /// Once positive and passed, the polling branch of Update rebinds and lays out again.
    /// </summary>
    public float timeToForceReFresh = 0;
    /// <summary>
    /// While positive, Update skips polling and cleanup; once passed, adapter.SendUpdate is called.
    /// </summary>
    public float timeToSendUpdate = 0;

    /// <summary>
    /// Compared with the newest table update time in QueryChangedData. OnShow resets it so any
    /// recorded update counts as new.
    /// </summary>
    internal DateTime lastUpdateOrderredItem        = GlobalSettings.BeginOfTime;
    internal DateTime lastCheckForNewItem           = GlobalSettings.BeginOfTime;

    public GO_Action go_Action;
    public GO_PrintGroups go_PrintGr;
    public GameObject goPrompt;

    /// <summary>
    /// Links adapter and layout to this object in both directions, starts the row at the left
    /// margin and keeps the content hidden until shown.
    /// </summary>
    protected override void OnInit ()
    {
        Adapter                 = adapter;
        adapter.GO = adapter.go = this;
        Layout                  = layoutTG;
        layoutTG.GO = layoutTG.go = this;
        destX                   = layoutTG.margin;
        ContentGr.SetActive(false);
    }

    protected override void OnShow ()
    {
        // The saved print group is restored before the content is activated, so the first bind
        // uses it.
        WhichPrintGroupToShow();
        ContentGr.SetActive(true);
        MGUI.UIState = GUIState.ViewBar;
        ContentGr.transform.localPosition = new Vector3(MGUI.whl.width * -.5F, 0F);
        botBar.SetActive(false);
        topBar.SetActive(false);

        // For new order
        lastUpdateOrderredItem = GlobalSettings.BeginOfTime;
    }

    /// <summary>
    /// Reads the print group ID saved under the current staff ID. A missing, unparsable or negative
    /// value selects no group: ID -1 and a null group. A saved value such as "7" selects group 7
    /// only if PrintingGroup.All contains it; otherwise nothing is changed.
    /// </summary>
    private void WhichPrintGroupToShow()
    {
        if ( adapter == null || Staff.CurrentStaff == null )
        {
            return;
        }

        Int64 curPrintGroupID = -1;
        string curPrintGroupIDStr = PlayerPrefs.GetString(Staff.CurrentStaff.ID.ToString());
        if (string.IsNullOrEmpty(curPrintGroupIDStr) ||!  Int64.TryParse( curPrintGroupIDStr, out curPrintGroupID) || curPrintGroupID < 0 )
        {
            adapter.curPrintGroupID = -1;
            go_PrintGroups.curPrintGroup = null;
            Staff.ViewPrintingGroup(null);
            return;
        }

        PrintingGroup[] allPGs = PrintingGroup.All;
        for (int i = 0; i < allPGs.Length; ++i)
        {
            if ((Int64)allPGs[i].ID == curPrintGroupID)
            {
                adapter.curPrintGroupID = (long)allPGs[i].ID;
                go_PrintGroups.curPrintGroup = allPGs[i];
                Staff.ViewPrintingGroup(allPGs[i]);
                break;
            }
        }
    }

    /// <summary>
    /// Resets layout and adapter, then records the choice under the staff ID so
    /// WhichPrintGroupToShow restores it later; a null group deletes the key. vState is then
    /// dropped to Initialized and Show is called to display the view again.
    /// </summary>
    public void SwitchPrintGroup(PrintingGroup gPrintingGroup)
	{
     if (Staff.CurrentStaff == null)
     {
         return;
     }

     layoutTG.ReSet();
     adapter.ReSet();

		if (gPrintingGroup != null)
		{
            adapter.curPrintGroupID = (long)gPrintingGroup.ID;
            Staff.ViewPrintingGroup(gPrintingGroup);
            PlayerPrefs.SetString(Staff.CurrentStaff.ID.ToString(), adapter.curPrintGroupID.ToString());
         }
		else
		{
            adapter.curPrintGroupID = -1;
            Staff.ViewPrintingGroup( null );
            PlayerPrefs.DeleteKey(Staff.CurrentStaff.ID.ToString());
        }
        vState = ViewState.Initialized;
        Show();
	}

    protected override void OnHide ()
    {
        // The top and bottom bars hidden in OnShow are restored here.
        ReSet();

        botBar.SetActive(true);
        topBar.SetActive(true);
        ContentGr.SetActive(false);
    }

    /// <summary>
    /// On the first visibility (key 0) it highlights the first ticket; otherwise it finds the
    /// ticket with the previous key again. Each sound plays only when its adapter value rose past
    /// the stored baseline, and the baseline is then raised, so one change plays one sound.
    /// </summary>
    protected override void OnTurnVisible()
    {
        if (lastHiLitedTicketKey == 0)
        {
            HighLightTicket( -2 );
        }
        else
        {
            HighLightLastTicket();
        }

        //Cheak and play sound effect
        if (adapter.newestCreationTime > adapter.lastNewestCreationTime)
        {
            adapter.lastNewestCreationTime = adapter.newestCreationTime;
            newItemAS.Play();
        }

        if (adapter.cancelledItemCount > adapter.lastCancelledItemCount)
        {
            adapter.lastCancelledItemCount = adapter.cancelledItemCount;
            cancelledItemAS.Play();
        }

        NotifyNoOrder.SetActive(layoutTG.go_Tickets.Count == 0);

        FindLimitRight();
    }

    /// <summary>
    /// Index into layoutTG.go_Tickets; it can fall out of range after a relayout, so every use is
    /// range-checked.
    /// </summary>
    public  int           hiliIndex;
    /// <summary>
    /// Adapter key of the highlighted ticket; 0 means nothing has been highlighted yet.
    /// </summary>
    public  long          lastHiLitedTicketKey;

    /// <summary>
    /// Order matters: the view must be shown and in ViewBar state, and Init mode only checks input.
    /// After the slide and the input, a pending forced refresh or pending send returns early, so
    /// cleanup and polling wait until both are done.
    /// </summary>
    private void Update()
    {
        if ( vState != ViewState.Shown )
        {
            return;
        }

        if (MGUI.UIState != GUIState.ViewBar)
        {
            return;
        }

        if (SettingExe_BarInput.mode == BarInputMode.Init)
        {
            settingExeBarInput.CheckInput();
            return;
        }

        if (moving == true)
        {
            Vector3 pos = layoutTG.TicketParent.transform.localPosition;

            // Within 1 unit the row snaps exactly to destX and stops; otherwise it keeps easing.
            if (MT.FloatDistance(pos.x, destX) > 1f)
            {
                MT.VecLerpSlower(layoutTG.TicketParent.transform, 1, destX);
            }
            else
            {
                MT.VecPos(layoutTG.TicketParent.transform, 1, destX);
                moving = false;
            }
        }

        if (SettingExe_BarInput.mode == BarInputMode.Mouse)
        {
            // A nonzero reading is stored until the wheel reads zero. Then, if 0.2 s has passed
            // since the last step, one step is taken: positive moves to the previous ticket,
            // negative to the next. Example: last step at 4.7, wheel up then zero at 5.0 gives one
            // step back, and scrValLastTime becomes 5.0. Zero frames within 0.2 s discard the
            // stored reading.
            scrVal = Input.GetAxis("Mouse ScrollWheel");

            if (scrVal != 0)
            {
                scrValLast = scrVal;
            }
            else if (RealTime.time > scrValLastTime + 0.2f)
            {
                if (scrValLast > 0)
                {
                    scrValLastTime = RealTime.time;
                    HighLightTicket(-1);
                }
                else if (scrValLast < 0)
                {
                    scrValLastTime = RealTime.time;
                    HighLightTicket(1);
                }
                scrValLast = 0;
            }
            else
            {
                scrValLast = scrVal = 0;
            }
        }

        #region Mouse action
        // 開菜單
        if (Input.GetMouseButtonUp(0))
        {
            MouseUp(true);
        }
        // 出單 
        else if (Input.GetMouseButtonUp(1))
        {
            MouseUp(false);
        }
        else if (Input.GetMouseButtonUp(2))
        {
            // The middle button toggles the display style.
            SwitchBarDisplayStyle();
        }
        #endregion

        // 要強制Refresh
        if ( timeToForceReFreshAfterSendCommand > 0 )
        {
            // When the deadline passes it is cleared and the data is rebuilt, with CleanUp if
            // requested. Until then the early return holds off everything below.
            if ( RealTime.time > timeToForceReFreshAfterSendCommand )
            {
                timeToForceReFreshAfterSendCommand = 0;
                if ( doCleanUp )
                    CleanUp();
                else
                {
                    adapter.BindData();
                    LayOuting();
                }
            }

            return;
        }
        
        // 要送Update
        if ( timeToSendUpdate > 0 )
        {
            if ( RealTime.time > timeToSendUpdate )
            {
                adapter.SendUpdate();
            }
            return;
        }

        if (doCleanUp == true)
        {
            CleanUp();
        }
        else
        {
            #region Automatic refresh data
            // 每0.5秒Fetch New Server Update
            if (RealTime.time > nextQuery)
            {
                QueryChangedData();
            }
            
            // 定時強制refresh
            if (timeToForceReFresh > 0 && RealTime.time > timeToForceReFresh)
            {
                adapter.BindData();
                LayOuting();
            }
            #endregion
        }
    }

    /// <summary>
    /// Clears the flag first so the cleanup runs once and delays the next poll by 0.5 s. Both
    /// cancelled counters are zeroed together so the comparison in OnTurnVisible starts from the
    /// same value.
    /// </summary>
    private void CleanUp()
    {
        doCleanUp = false;

        nextQuery = RealTime.time + 0.5F;

        adapter.adapter_Tickets.Clear();
        adapter.lastCancelledItemCount = adapter.cancelledItemCount = 0;
        adapter.BindData();
        LayOuting();
    }

    /// <summary>
    /// Static, so it is shared by every GO_Bar: set while the row is dragged and cleared on
    /// release.
    /// </summary>
    public static bool IgnoreThisClick = false;

    /// <summary>
    /// Forwards the click to the highlighted ticket only when every gate passes. Init mode runs the
    /// input check, and Touch, EachItem, an active prompt or a missing or active action or print
    /// group transition all return early.
    /// </summary>
    public void MouseUp(bool isLeftMouse)
    {
        if (SettingExe_BarInput.mode == BarInputMode.Init)
        {
            settingExeBarInput.CheckInput();
            return;
        }

        if (SettingExe_BarInput.mode == BarInputMode.Touch || SettingExe_BarInput.mode == BarInputMode.EachItem || goPrompt.activeSelf)
        {
            return;
        }

        if ( go_Action.trans == null || go_Action.trans.GrTransObj.activeSelf == true )
        {
            return;
        }

        if (go_PrintGr.trans == null || go_PrintGr.trans.GrTransObj.activeSelf == true)
        {
            return;
        }

        if (hiliIndex < 0 || hiliIndex >= layoutTG.go_Tickets.Count || layoutTG.go_Tickets[hiliIndex] == null)
        {
            return;
        }
        ((Layout_BarsTicket)layoutTG.go_Tickets[hiliIndex].Layout ).TicketMouseUp( isLeftMouse );
    }

    /// <summary>
    /// A missing staff is logged but polling goes on. Data is rebound only when the newer of the
    /// two LastDataUpdate values is later than lastUpdateOrderredItem.
    /// </summary>
    private void QueryChangedData()
    {
        if ( Staff.CurrentStaff == null )
        {
            Debug.LogError( "CurStaff null" );
        }

        nextQuery = RealTime.time + 0.5F;

        // Go query DB change 
        DateTime newestForOrderredItem = OrderedItem.LastDataUpdate,
                 newestForOrder        = Order       .LastDataUpdate;
        lastCheckForNewItem = newestForOrderredItem > newestForOrder ? newestForOrderredItem : newestForOrder;

        // 如果有送菜單
        if ( lastCheckForNewItem > lastUpdateOrderredItem )
        {
            adapter.BindData();
            LayOuting();
        }
    }

    #region Choose the Bar Ticket to HighLight

    /// <summary>
    /// hiliDir 1 moves to the next ticket, -1 to the previous and -2 to the first; the ends clamp,
    /// and any other value keeps the index. With no tickets, -2 sets 0, which fails the range
    /// check, so nothing is highlighted or scrolled. Touch mode only scrolls.
    /// </summary>
    public void HighLightTicket( int hiliDir )
    {
        // Touch cannot select
        if (SettingExe_BarInput.mode == BarInputMode.Touch)
        {
            HighLightMoving();
            return;
        }

        // Set the hightLight to non-highlight
        if (hiliIndex >= 0 && hiliIndex < layoutTG.go_Tickets.Count)
        {
            ((Layout_BarsTicket)layoutTG.go_Tickets[hiliIndex].Layout).HighLight(false);
        }
        
        // Change the highlight record
        switch (hiliDir)
        {
            case 1:
                if (hiliIndex < layoutTG.go_Tickets.Count - 1)
                {
                    ++hiliIndex;
                }
                break;

            case -1:
                if (hiliIndex > 0)
                {
                    --hiliIndex;
                }
                break;

            case -2:
                hiliIndex = 0;
                break;
        }

        // if 合法的話，Set the highlight
        if ( hiliIndex >= 0 && hiliIndex < layoutTG.go_Tickets.Count )
        {
            ((Layout_BarsTicket)layoutTG.go_Tickets[hiliIndex].Layout).HighLight(true);
            lastHiLitedTicketKey = ((GO_BarsTicket)layoutTG.go_Tickets[hiliIndex]).adapter.key;
            HighLightMoving();
        }
    }

    /// <summary>
    /// Linear search by key, because the index may have shifted after a relayout; if the key is
    /// gone it falls back to the first ticket.
    /// </summary>
    public void HighLightLastTicket()
    {
        // Set the non-highlight to non-highlight
        if ( hiliIndex >= 0 && hiliIndex < layoutTG.go_Tickets.Count )
        {
            ((Layout_BarsTicket)layoutTG.go_Tickets[hiliIndex].Layout).HighLight(false);
        }

        // 檢查highlighted index
        bool foundHighlighTargetIndex = false;
        for (int i = 0; i < layoutTG.go_Tickets.Count; ++i)
        {
            if (((GO_BarsTicket)layoutTG.go_Tickets[i]).adapter.key == lastHiLitedTicketKey)
            {
                hiliIndex = i;
                ((Layout_BarsTicket)layoutTG.go_Tickets[ hiliIndex ].Layout).HighLight(true);
                foundHighlighTargetIndex = true;
                HighLightMoving();
                break;
            }
        }

        // if cannot found the record highlighted ticket, use the first one of ticket, if there's no ticket, highlighted index will be 0
        if (foundHighlighTargetIndex == false )
        {
            HighLightTicket( -2 );
        }
    }

    /// <summary>
    /// The row is snapped to its current destX first, so curX (row x plus ticket x) is the ticket's
    /// settled screen x. A ticket left of 0 is scrolled to the margin. A ticket past the screen
    /// width minus 300 per background is shifted so it ends on the last full 300-wide column.
    /// </summary>
    private void HighLightMoving()
    {
        if ( layoutTG.go_Tickets.Count > 0 )
        {
            if ( hiliIndex >= 0 && hiliIndex < layoutTG.go_Tickets.Count )
            {
                MT.VecPos(layoutTG.TicketParent.transform, 1, destX);
                float curX = layoutTG.TicketParent.transform.localPosition.x + layoutTG.go_Tickets[hiliIndex].transform.localPosition.x;
                if ( curX < 0 )
                {
                    // Row x becomes minus the ticket x, so the ticket starts at the margin.
                    destX = ((GO_BarsTicket)layoutTG.go_Tickets[hiliIndex]).transform.localPosition.x * -1 + layoutTG.margin;
                    moving = true;
                }
                else if ( curX > (MGUI.whl.width - 300 * ((Layout_BarsTicket) layoutTG.go_Tickets[hiliIndex].Layout).bgs.Count) )
                {
                    // 300 = width
                    destX = -1 * ( ((GO_BarsTicket)layoutTG.go_Tickets[hiliIndex]).transform.localPosition.x - MGUI.whl.width
                                                   + 300 *  ((Layout_BarsTicket) layoutTG.go_Tickets[hiliIndex].Layout).bgs.Count
                                                   + ( MGUI.whl.width  - Mathf.FloorToInt( ( (float)MGUI.whl.width ) / 300 ) * 300 ) ) - layoutTG.margin;
                    // Example: width 1920, ticket x 2000, 2 backgrounds, margin m: the remainder
                    // is 1920 - 6*300 = 120, so destX = -(2000 - 1920 + 600 + 120) - m = -800 - m,
                    // and the ticket's right edge lands at 1800 - m.
                    moving = true;
                }
            }
            else
            {
                // An out-of-range index is reset to the first ticket.
                hiliIndex = 0;
                destX = ((GO_BarsTicket)layoutTG.go_Tickets[hiliIndex]).transform.localPosition.x * -1 + layoutTG.margin;
                moving = true;
            }
        }
        else
        {
            // With no tickets the row returns to the margin.
            hiliIndex = 0;
            destX = layoutTG.margin;
            moving = true;
        }
    }

    public void ChooseMouse()
    {
        settingExeBarInput.ChangeInputMode(1);
    }

    public void ChooseTouch()
    {
        settingExeBarInput.ChangeInputMode(2);
    }

    /// <summary>
    /// Sets and saves Touch mode (barInputChosen 1, BarInput 0), enables the colliders on every
    /// background of every ticket and clears the current highlight.
    /// </summary>
    public void ForceUseTouch( )
    {
        SettingExe_BarInput.mode = BarInputMode.Touch;
        PlayerPrefs.SetInt( "barInputChosen", 1 );
        PlayerPrefs.SetInt( "BarInput", 0 );

        for (int i = 0; i < layoutTG.go_Tickets.Count; ++i )
        {
            for (int plusNum = 0; plusNum < ((Layout_BarsTicket)layoutTG.go_Tickets[i].Layout).bgs.Count; ++plusNum)
            {
                ((Layout_BarsTicket)layoutTG.go_Tickets[i].Layout).bgs[plusNum].GetComponent<Collider>().enabled = true;
            }
        }

        if ( hiliIndex >= 0 && hiliIndex < layoutTG.go_Tickets.Count && layoutTG.go_Tickets[hiliIndex] != null )
        {
            ((Layout_BarsTicket)layoutTG.go_Tickets[hiliIndex].Layout).HighLight(false);
        }
    }

    /// <summary>
    /// Saves Mouse mode (2, 1) and disables every ticket background collider; unlike the other two
    /// modes, it keeps the highlight.
    /// </summary>
    public void ForceUseMouse()
    {
        SettingExe_BarInput.mode = BarInputMode.Mouse;
        PlayerPrefs.SetInt("barInputChosen", 2);
        PlayerPrefs.SetInt("BarInput", 1);

        for (int i = 0; i < layoutTG.go_Tickets.Count; ++i)
        {
            for (int plusNum = 0; plusNum < ((Layout_BarsTicket)layoutTG.go_Tickets[i].Layout).bgs.Count; ++plusNum)
            {
                ((Layout_BarsTicket)layoutTG.go_Tickets[i].Layout).bgs[plusNum].GetComponent<Collider>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Saves EachItem mode (3, 2), enables the colliders like Touch and clears the highlight.
    /// </summary>
    public void ForceClickOnEachItem()
    {
        SettingExe_BarInput.mode = BarInputMode.EachItem;
        PlayerPrefs.SetInt("barInputChosen", 3);
        PlayerPrefs.SetInt("BarInput", 2);

        for (int i = 0; i < layoutTG.go_Tickets.Count; ++i)
        {
            for (int plusNum = 0; plusNum < ((Layout_BarsTicket)layoutTG.go_Tickets[i].Layout).bgs.Count; ++plusNum)
            {
                ((Layout_BarsTicket)layoutTG.go_Tickets[i].Layout).bgs[plusNum].GetComponent<Collider>().enabled = true;
            }
        }

        if (hiliIndex >= 0 && hiliIndex < layoutTG.go_Tickets.Count && layoutTG.go_Tickets[hiliIndex] != null)
        {
            ((Layout_BarsTicket)layoutTG.go_Tickets[hiliIndex].Layout).HighLight(false);
        }
    }
    #endregion

    /// <summary>
    /// Leftmost row x at which the last ticket, plus 100 units, still fits on screen. Example: last
    /// ticket at 3000 with 1 background on a 1920 screen gives -3000 + 1920 - 300 - 100 = -1480.
    /// With no tickets the previous value is kept.
    /// </summary>
    private void FindLimitRight()
    {
        if (layoutTG.go_Tickets.Count > 0)
        {
            Transform       lastTicketTransfrom = layoutTG.go_Tickets[layoutTG.go_Tickets.Count - 1].transform;
            Layout_BarsTicket lastTicketLayout   = (Layout_BarsTicket)layoutTG.go_Tickets[layoutTG.go_Tickets.Count - 1].Layout;

            limitRight = lastTicketTransfrom.localPosition.x * -1 + MGUI.whl.width - 300 * lastTicketLayout.bgs.Count - 100;
        }
    }
    public void SwitchBarDisplayStyle()
    {
        filtered = !filtered;
        adapter.BindData();
        LayOuting();
        // Setting moving lets the relaid row ease back to destX.
        moving = true;
    }

    /// <summary>
    /// Target row x for the easing in Update.
    /// </summary>
    public  float destX;
    /// <summary>
    /// Lower bound for the row x after a drag; set by FindLimitRight.
    /// </summary>
    public  float limitRight;

    /// <summary>
    /// Springs the row back after a drag. Past 0 it returns to the margin, past limitRight it
    /// returns to limitRight, and anywhere between it stays where dropped.
    /// </summary>
    public void OnBeReleaseDrag()
    {
        IgnoreThisClick = false;
        if ( layoutTG.TicketParent.transform.localPosition.x > 0 )
        {
            destX = layoutTG.margin;
            moving = true;
        }
        else if (layoutTG.TicketParent.transform.localPosition.x < limitRight)
        {
            destX = limitRight;
            moving = true;
        }
    }

    public void OnBeDragged()
    {
        IgnoreThisClick = true;
    }
}
