/*
 * Four Unity behaviours make up a table screen, a menu item tile and a split row. ViewTable builds
 * the list of tables the current staff member may see, ordered by order state and optionally
 * filtered by table group or search text. It binds that list into the previous, current and next
 * pages of pooled entity slots, and it polls every half second so it can rebind when order, table
 * or ordered-item data changes. EntityTable colours one table slot by its order state and turns a
 * held press into a drag handed to the draft tray and transOp. EntityMenu shows a menu item or
 * group header and decodes its image once per frame. ViewTable sets the static CanCheckOrderState
 * before binding slots, and EntityTable reads it during its own bind.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Implement callbacks to strongly-typed ViewTable
/// </summary>
public class ViewTable : MCPage<Table> 
{
    /// <summary>
    /// Starts false and is set true by OnOnBindData just before the slots are bound. While it is
    /// still false, EntityTable shows a serving offline table as Green instead of computing its
    /// state. Being static, the flag is shared by every instance.
    /// </summary>
    public static bool CanCheckOrderState = false;

    public GO_TableGroups GoTableGroups;
    public ViewMenu viewMenu;
    
    /// <summary>
    /// Number of tables with unaccepted waiting orders seen on the previous bind. A new-order alert
    /// fires only when the count rises, so 2 then 3 alerts once, while 3 then 3, or 3 then 1, does
    /// not.
    /// </summary>
    int lastOrderWaitCount;

    public string curRefsGroupName;
    /// <summary>
    /// -1 means no group filter. Any other value keeps only tables and orders whose table group ID
    /// equals it. A table without a group counts as group 0.
    /// </summary>
    long curRefsGroupID;

    public GO_TableOrder go_TableOrder;
    public GO_MenuGroups go_MenuGroups;
    public UIWidget TransTableOrderOrg;

    public string curSearch;
    public KBInput kbInput;
    public UILabel topLabel;
    public GameObject buttClearSearch;
    public bool inSearch;

    protected override void OnOnInit()
    {
        // Starting at -1 means the first bind shows tables from every group.
        curRefsGroupID = -1;
    }

    protected override void OnOnShow()
    {
        buttOpenListGroup.SetActive(true);

        // Falls back to every table so that binding always has an array to page over.
        if (CurrentRefsGroup == null)
        {
            CurrentRefsGroup = BusinessData<Table, TableData>.All;
        }

        // Restores the search UI when the view comes back while a search term is still set.
        if (!string.IsNullOrEmpty(curSearch))
        {
            kbSearch.open = true;
            topLabel.text = curSearch;
            buttClearSearch.SetActive(true);
        }

        go_TableOrder.TimeToBackToTableView = 0; 
    }

    protected override void OnOnHide()
    {
        loadingIndicator.SetActive(true);
        kbSearch.open = false;
    }

    protected override void OnOnDoneTransition()
    {
        // Fires only once the hide transition is complete and MGUI has asked for the menu to open
        // afterwards, which chains this view into ViewMenu.
        if ((vState == ViewState.Hidden) && (MGUI.OpenMenuAndTableOrderAfter == true))
        {
            Debug.LogError("OpenMenuAndTableOrderAfter");
            viewMenu.Show();
        }
    }

    /// <summary>
    /// Does nothing when no staff member is signed in. Outside search mode it rebuilds
    /// CurrentRefsGroup from all tables and orders. In search mode it keeps the search results. In
    /// both cases it then fills three pages of slots and recomputes the page count.
    /// </summary>
    protected override void OnOnBindData()
    {
        Staff staff = Staff.CurrentStaff;
        if (staff == null)
            return;

        if (inSearch == false)
        {
            // Store order and table references for group order and table
            Order[] ordersList = BusinessData<Order, OrderData>.All;
            List<Table> lOrderWaitItemTables = new List<Table>();
            List<Table> lOrderWaitingTables = new List<Table>();
            List<Table> lTablesPrepared = new List<Table>();
            List<Table> lTablesReserved = new List<Table>();
            List<Table> lOrderPreparedTables = new List<Table>();
            Table[] tables = BusinessData<Table, TableData>.All;
            for (int t = 0; t < tables.Length; t++)
            {
                // Ungrouped tables count as group 0, so they pass the filter only when it is -1 or
                // 0.
                long tableGroupID = (tables[t].Group == null) ? 0 : (long)tables[t].Group.ID;
                // Online tables are collected only for staff who may create, view or process
                // orders.
                if (staff.IsAny(StaffPermissions.CreateOrder | StaffPermissions.ViewOrder | StaffPermissions.ProcessOrder) && tables[t].IsOnline) // Online
                    if ((curRefsGroupID < 0) || (curRefsGroupID == tableGroupID))
                        lTablesReserved.Add(tables[t]);

                // Offline tables are collected for staff with billing, create or view rights. The
                // table with ID 0 passes whatever group filter is set.
                if (staff.IsAny(StaffPermissions.Billing | StaffPermissions.CreateOrder | StaffPermissions.ViewOrder) && !tables[t].IsOnline) // Offline
                    if ((curRefsGroupID < 0) || (curRefsGroupID == tableGroupID) || tables[t].ID == 0)
                        lTablesPrepared.Add(tables[t]);
            }
            for (int i = 0; i < ordersList.Length; i++)
            {
                long tableGroupID = 0;
                // An order whose table or group is missing falls into group 0 for filtering.
                if ((ordersList[i] != null) && (ordersList[i].Table != null) && (ordersList[i].Table.Group != null))
                    tableGroupID = (long)ordersList[i].Table.Group.ID;
                if ((curRefsGroupID >= 0) && (curRefsGroupID != tableGroupID))
                    continue;

                // Waiting orders are split by acceptance, and only for staff who may process
                // orders. The else belongs to the inner IsAccepted test, so unaccepted waiting
                // orders go to lOrderWaitItemTables.
                if (staff.IsAny(StaffPermissions.ProcessOrder) && ordersList[i].IsWaiting)
                    if (ordersList[i].IsAccepted)
                        lOrderWaitingTables.Add(ordersList[i].Table);
                    else
                        lOrderWaitItemTables.Add(ordersList[i].Table);

                // Delivering orders put their table at the end of the sequence.
                if (staff.IsAny(StaffPermissions.CreateOrder | StaffPermissions.ViewOrder | StaffPermissions.ProcessOrder) && ordersList[i].IsDelivering)
                    lOrderPreparedTables.Add(ordersList[i].Table);
            }

            // Sequence: OnlineOrderWaitItem + OnlineOrderWaiting + OnlineTablesPrepared + Prepared + Delivering
            List<Table> lCurrentRefs = new List<Table>();
            // A table can be added by more than one pass, for example once from the table loop and
            // once from its order, and the combined list keeps every entry.
            lCurrentRefs.AddRange(lOrderWaitItemTables);
            lCurrentRefs.AddRange(lOrderWaitingTables);
            lCurrentRefs.AddRange(lTablesPrepared);
            lCurrentRefs.AddRange(lTablesReserved);
            lCurrentRefs.AddRange(lOrderPreparedTables);
            
            // Alert if have new coming order to table
            if (lOrderWaitItemTables.Count > lastOrderWaitCount)
            {
                // The count comparison runs for everyone, but only staff with process rights see
                // the alert.
                if (Staff.CurrentStaff.IsAny(StaffPermissions.ProcessOrder))
                {
                    Shop.Alert(Language.Get("alert-online-order"));
                }
            }
            // The baseline is stored after the comparison, so the next bind compares against this
            // bind's count.
            lastOrderWaitCount = lOrderWaitItemTables.Count;

            CurrentRefsGroup = lCurrentRefs.ToArray();
        }
        
        // Must be set before the slots below are bound, because EntityTable.OnBindDBRef reads it.
        CanCheckOrderState = true;
        // Starts one page before the first visible item. For example, with ItemsInAPage 6 and
        // firstVisibleDBRef 6, the previous page gets items 0–5, the current page 6–11 and the
        // next page 12–17. A negative index on the first page, or one past the end, binds null,
        // and EntityTable then deactivates that slot.
        int i2 = firstVisibleDBRef - ItemsInAPage;
        for (int p = firstObjPrevPage; p < firstObjPrevPage + ItemsInAPage; p++)
        {
            if ((i2 >= 0) && (i2 < CurrentRefsGroup.Length))
            {
                Entities[p].BindDBRef(CurrentRefsGroup[i2]);
                Entities[p].LoadIMG(false);
            }
            else
                Entities[p].BindDBRef(null);
            i2++;
        }
        for (int p = firstObjCurPage; p < firstObjCurPage + ItemsInAPage; p++)
        {
            if ((i2 >= 0) && (i2 < CurrentRefsGroup.Length))
            {
                Entities[p].BindDBRef(CurrentRefsGroup[i2]);
                Entities[p].LoadIMG(false);
            }
            else
                Entities[p].BindDBRef(null);
            i2++;
        }
        for (int p = firstObjNextPage; p < firstObjNextPage + ItemsInAPage; p++)
        {
            if ((i2 >= 0) && (i2 < CurrentRefsGroup.Length))
            {
                Entities[p].BindDBRef(CurrentRefsGroup[i2]);
                Entities[p].LoadIMG(false);
            }
            else
                Entities[p].BindDBRef(null);
            i2++;
        }

        // Formats the quotient in invariant culture and checks for a decimal point to tell a
        // partial last page from an exact fit. For example, 13 items at 6 per page gives 2.1666…,
        // which rounds up to 3 pages, while 12 items gives "2", which floors to 2. An empty list
        // gives 0 pages.
        if (((float)CurrentRefsGroup.Length / (float)ItemsInAPage).ToString(System.Globalization.CultureInfo.InvariantCulture).Contains("."))
        {
            pagesCount = Mathf.CeilToInt((float)CurrentRefsGroup.Length / (float)ItemsInAPage);
        }
        else
        {
            pagesCount = Mathf.FloorToInt((float)CurrentRefsGroup.Length / (float)ItemsInAPage);
        }

        pageIndicator.Count = pagesCount;
        ReArrange();
    }

    protected override void OnOnReArrange()
    {
        ShowData();
    }

    protected override void OnOnShowData()
    {
        // Switches to ViewT when leaving the Inited state. Update polls for data changes only in
        // ViewT, so this is what starts polling.
        if ((MGUI.UIStateEarlier == GUIState.Inited) || (MGUI.UIState == GUIState.Inited))
            MGUI.UIState = GUIState.ViewT;

        ChangeTopLabel();

        // Ensure page will be refresh if have cursor out of scope!
        if ((curPage + 1 > pagesCount) && (pagesCount > 0))
        {
            ResetDisplay();
        }
    }

    protected override void OnRePositionEntInPages()
    {

    }

    #region User Input Handle
    /// <summary>
    /// Acts only while a group is selected. Clearing curRefsGroupID to -1 makes the next non-search
    /// bind rebuild the list across all groups.
    /// </summary>
    public void ShowNonGroupedData()
    {
        if (string.IsNullOrEmpty(curRefsGroupName))
            return;

        curSearch = string.Empty;
        CurrentRefsGroup = BusinessData<Table, TableData>.All;
        curRefsGroupName = string.Empty;
        curRefsGroupID = -1;

        ChangeTopLabel();
        ResetDisplay();
    }
    /// <summary>
    /// Shows group.Tables directly until the next non-search bind rebuilds the list with the new
    /// curRefsGroupID filter.
    /// </summary>
    public void ShowGroupedData(TableGroup group)
    {
        CurrentRefsGroup = group.Tables;
        curRefsGroupName = group.Name;
        curRefsGroupID = (long)group.ID;

        curSearch = string.Empty;
        ResetDisplay();
    }
    /// <summary>
    /// Priority order: search text first, then the localized "all" label when no group is set,
    /// otherwise the group name.
    /// </summary>
    public void ChangeTopLabel()
    {
        if (!string.IsNullOrEmpty(curSearch))
        {
            topLabel.text = curSearch;
        }
        else if (string.IsNullOrEmpty(curRefsGroupName))
        {
            topLabel.text = Localization.Get("grTabl-bt-All");
        }
        else
        {
            topLabel.text = curRefsGroupName;
        }
    }

    public void OpenTable(EntityTable entTable)
    {
        // Publishes the chosen table and its order through MGUI before go_TableOrder is shown.
        MGUI.CurTable = entTable.dbRef;
        MGUI.CurOrder = entTable.dbRef.Order;

        TransTableOrderOrg = entTable.wg;

        go_TableOrder.trans.entTable = entTable;
        go_TableOrder.Show();
        kbSearch.Hide();
        kbSearch.Hide();
    }

    /// <summary>
    /// Setting inSearch stops OnOnBindData from replacing the results with the filtered table list.
    /// The list and display change only when there is at least one hit. With no hits, the previous
    /// list stays and kbInput is told the search came back empty.
    /// </summary>
    public void SearchInput(string val)
    {
        inSearch = true;
        GoTableGroups.curTableGroup = null;
        curSearch = val;
        var tables = BusinessData<Table, TableData>.Search(curSearch, true);
        if (tables.Length > 0)
        {
            CurrentRefsGroup = tables;
            ResetDisplay();
        }

        topLabel.text = val;
        kbInput.SearchIsEmpty(tables.Length == 0);
    }

    public void SearchReset(TableGroup groupToResetTo)
    {
        // Ignored unless the view is fully shown.
        if (vState == ViewState.Shown)
        {
            inSearch = false;
            buttClearSearch.SetActive(false);
            curSearch = string.Empty;
            if (groupToResetTo != null)
            {
                // A null list here is rebuilt by OnOnBindData, because inSearch is now false and
                // curRefsGroupID points at the group. Meanwhile OnOnShow falls back to all tables
                // if the view is shown again first.
                CurrentRefsGroup = null;
                topLabel.text = this.curRefsGroupName = groupToResetTo.Name;
                curRefsGroupID = (long)groupToResetTo.ID;
            }
            else
            {
                CurrentRefsGroup = BusinessData<Table, TableData>.All;
                topLabel.text = curRefsGroupName = Localization.Get("grTabl-bt-All");
                curRefsGroupID = -1;
            }
            ResetDisplay();  
            MGUI.UICloseKeyBoard();
        }
    }
    #endregion
    /// <summary>
    /// RealTime time before which QueryChangedData will not run again.
    /// </summary>
    float nextQuery;
    private void Update()
    {
        // Polling is gated on the view being shown and the UI being in table view.
        if (vState != ViewState.Shown)
        {
            return;
        }

        if (MGUI.UIState != GUIState.ViewT)
        {
            return;
        }

        if (RealTime.time > nextQuery) 
        {
            QueryChangedData();
        }
    }

    void QueryChangedData()
    {
        // The next deadline is set before the check, so polling runs at most every 0.5 seconds
        // whether or not anything changed.
        nextQuery = RealTime.time + 0.5f;
        // A change in any of orders, tables or ordered items triggers a full rebind.
        if ((BusinessData<Order, OrderData>.IsDataUpdated) || (BusinessData<Table, TableData>.IsDataUpdated) || (BusinessData<OrderedItem, OrderedItemData>.IsDataUpdated))
        {
            OnOnBindData();
        }
    }
}


/// <summary>
/// Implement callbacks to strongly-typed Entity
/// </summary>

[System.Serializable]
public class EntityMenu : MCEntity<MenuItem>
{
	/// <summary>
	/// Slot for one menu item or group header, bound from ViewMenu's list.
	/// </summary>
	public GO_MenuItemDetail go_MenuItemDetail;
	public ViewMenu viewMenu;
	public GO_TableOrder go_TableOrder;
	public GO_Weighting go_Weighting;

	public OrderState tState;
	public UITexture img;

	public Texture defaultImg;
	public Texture GroupImg;
	public GameObject imgObj;
	/// <summary>
	/// Timestamp of the image last decoded into img. A decode happens only when
	/// dbRef.LastImageUpdate is newer, unless forced.
	/// </summary>
	public System.DateTime imgLastUpdate = GlobalSettings.BeginOfTime;

	/// <summary>
	/// loadImage and force are set by OnLoadIMG and consumed in LateUpdate, so decoding waits until
	/// the end of the frame and runs at most once per frame.
	/// </summary>
	bool loadImage = false;
	bool force = false;
    public bool needReSize = false;
	bool pRepresentGroup = false;
	public UIFont fontBig, fontSmall;
    public bool locked = false;

    void Start() 
	{
		if (img == null) 
		{
			// If img is not assigned, it is taken from imgObj.
			img = imgObj.GetComponent<UITexture> ();
		}
	}
	void LateUpdate() 
	{
		// Image checks in order: a group header always shows GroupImg, and a missing item or an
		// item whose image has not loaded shows defaultImg. Otherwise the image is decoded only
		// when forced or newer.
		if (loadImage == false) 
			return;

		loadImage = false;

		if (representGroup) 
		{
			img.mainTexture = GroupImg;
		}
		else if (dbRef == null) 
		{
			img.mainTexture = defaultImg;
		} 
		else if (dbRef.ImageLoaded == false) 
		{
			img.mainTexture = defaultImg;
		} 
		else if (force == true || imgLastUpdate < dbRef.LastImageUpdate) 
		{
			// Texture2D.LoadImage replaces the initial 64×64 size with the size of the encoded
			// image.
			Texture2D tex = new Texture2D (64, 64, MGUI.TextureFormat, false, false);
			tex.LoadImage (dbRef.ImageData);
			img.mainTexture = tex;
			imgLastUpdate = dbRef.LastImageUpdate;
			// Clears the flag set by OnReSet, so later binds no longer request a forced load.
			hasNotLoadIMGAfterReset = false;
		}
	}

	public bool representGroup
	{
		get { return pRepresentGroup; }
		// Flags a relayout only when the slot switches between item and group header. OnBindDBRef
		// then applies it and clears the flag.
		set 
		{ 
			if (pRepresentGroup != value) 
            {
                needReSize = true; 
			}
			pRepresentGroup = value;
		}
	}


	protected override void OnBindDBRef()
	{
        // Resets to item mode first, so a rebound slot drops any earlier group-header state.
        representGroup = false;
        // Anything that is null, or whose ID MenuItem.Get does not find, is either a group header
        // (an MMenuItem) or hidden.
        if (this.dbRef == null || (MenuItem.Get(this.dbRef.ID) == null))
        {
            if (this.dbRef != null && this.dbRef.GetType() == typeof(MMenuItem))
            {
                representGroup = true;

                var itemMGroup = (MMenuItem)this.dbRef;
                // An empty group name returns before the resize step, leaving the slot as it was
                // and needReSize uncleared.
                if (string.IsNullOrEmpty(itemMGroup.GroupName))
                    return;

                gameObject.name = "_" + itemMGroup.GroupName;
                this.lb.text = itemMGroup.GroupName + ":";
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.name = "_NULL";
                this.gameObject.SetActive(false);
            }
        }
        else
        {
            gameObject.name = lb.text = this.dbRef.Name;
            this.gameObject.SetActive(true);
            lb.text = "[f5f5f5]" + this.dbRef.Name + "\n[";
            // Locked items show the price under the name, and unlocked items show the upper-cased
            // SKU.
            if (this.locked)
            {
                lb.text += "b0b0b0]" + MT.LbFormat("sup", this.dbRef.Price.ToShortString());
            }
            else
            {
                lb.text += "b0b0b0]" + MT.LbFormat("sup", this.dbRef.SKU.ToUpperInvariant());
            }

            // A slot rebound after OnReSet forces its image to load, even if the stored timestamp
            // would say it is current.
            if (hasNotLoadIMGAfterReset) { OnLoadIMG(true); }
        }

        if (needReSize)
        {
            // Uses ViewMenu's shared entity size so item and header tiles match the other slots.
            OnResize(viewMenu.entSize);
        }
        needReSize = false;
	}

    protected override void OnResize(Vector2 ns)
    {
        wg.width = (int)ns.x;
        wg.height = (int)ns.y;

        Vector2 bCorner = new Vector2(ns.x * 0.5f, ns.y * -0.5f);
        MT.VecPos(lb.transform, 1, bCorner.x);
        img.mainTexture = representGroup ? GroupImg : defaultImg;
        // With a known dpi, the image side is 0.7 × dpi × pixelSizeAdjustment; for example, dpi
        // 160 with adjustment 1 gives 112. Otherwise the inspector size is kept.
        if (MGUI.dpi > 0)
            img.width = img.height = Mathf.RoundToInt(0.7f * MGUI.dpi * MGUI.sUIRoot.pixelSizeAdjustment);
        // Places the image relative to the bottom of the tile, with a gap of 0.2 × dpi scaled, or
        // 50 when dpi is unknown.
        MT.VecPos(img.transform, 2, bCorner.y + img.height / 2f - ((MGUI.dpi > 0) ? 0.2f * MGUI.dpi * MGUI.sUIRoot.pixelSizeAdjustment : 50));
        MT.VecPos(img.transform, 1, bCorner.x);

        // Items get a small top-pivoted label placed below the image. Group headers get a large
        // centred label sized to the image less 20 on each side.
        if (!representGroup)
        {
            lb.bitmapFont = fontSmall;
            lb.fontSize = fontSmall.defaultSize;
            lb.pivot = UIWidget.Pivot.Top;
            lb.width = wg.width - 20;
            MT.VecPos(lb.transform, 2, img.transform.localPosition.y - img.height * 0.5f - (wg.height - ((img.transform.localPosition.y * -1) + (img.height * 0.5f))) * 0.2f);
        }
        else
        {
            lb.bitmapFont = fontBig;
            lb.fontSize = fontBig.defaultSize;
            lb.pivot = UIWidget.Pivot.Center;
            lb.width = img.width - 20;
            lb.height = img.height - 20;
            MT.VecPos(lb.transform, 2, img.transform.localPosition.y);
        }
    }


    protected override void OnReSet()
	{
		// Returns the slot to an empty, hidden state with the default image. The reset timestamp
		// lets the next real image decode.
		dbRef = null;
		lb.text = string.Empty;
		img.mainTexture = defaultImg;
		imgLastUpdate = GlobalSettings.BeginOfTime;
        hasNotLoadIMGAfterReset = true;

		gameObject.SetActive (false);
	}
	protected override void OnLoadIMG(bool force)
	{ 
		// Call this later in LateUpdate();
		this.force = force; 
		// Only records the request; LateUpdate does the work.
		loadImage = true; 
	}

	void OnClick()
	{
        MGUI.UICloseKeyBoard();

        // While unlocked, a tap adds to the order. While locked, it opens the item detail page
        // instead.
        if (!locked)
        {
            if (dbRef.Scalable)
            {
                // Sold-by-weight items require Billing permission and pass through the weighting
                // dialog. Weighted then adds the picked decimal amount.
                if (!MCheck.Permission(StaffPermissions.Billing))
                    return;

                Trans_Weighting.StartVector3 = transform.position;
                GO_Weighting.OnPicked_Decimal += Weighted;
                GO_Weighting.WeightingItem = dbRef;
                go_Weighting.Show();
            }
            else
            {
                // Other items are added with quantity 1, using the image's position and width.
                go_TableOrder.AddItem(dbRef, 1, this.img.transform.position, this.img.width);
            }
        }
        else
        {
            go_MenuItemDetail.entityMenu = this;
            go_MenuItemDetail.Show();
        }
	}

	private void Weighted(object s, OnPicked_Decimal_EventArgs a)
	{
		go_TableOrder.AddItem (dbRef, a.DecPicked, this.img.transform.position, this.img.width);
	}

    /// <summary>
    /// Rebuilds the label in the same price-or-SKU form used by OnBindDBRef. Items with ID 0 and
    /// empty slots are left untouched.
    /// </summary>
    public void LockItem(bool doLock)
    {
        locked = doLock;
        if (dbRef != null && dbRef.ID != 0)
        {
            lb.text = "[f5f5f5]" + dbRef.Name + "\n[";
            if (locked)
            {
                lb.text += "b0b0b0]" + MT.LbFormat("sub", dbRef.Price.ToShortString());
            }
            else
            {
                lb.text += "b0b0b0]" + MT.LbFormat("sub", dbRef.SKU.ToUpperInvariant());
            }
        }
    }

    /// <summary>
    /// use for move lager item page by page
    /// </summary>

    void OnDrag(Vector2 delta)
    {
        // Drags on a tile scroll the menu. LockMove stays true until a press or drag end clears
        // it.
        viewMenu.OnDraggedByEntity(delta);
        viewMenu.LockMove = true;
    }

    void OnDragEnd()
    {
        viewMenu.LockMove = false;
    }
    protected void OnPress(bool isPressed)
    {
        viewMenu.LockMove = false;
        // On release, the menu view re-checks its scroll position.
        if (!isPressed)
            viewMenu.CheckDraggedPos();
    }
}


[System.Serializable]
public class EntityTable : MCEntity<Table>
{
    public ViewTable viewTable;
    public DraftTray dTray;

    public OrderState tState;
    public UISprite bg;
    public UILabel lbIcon;

    /// <summary>
    /// Copied from the bound table, and used by OnClick to ignore online tables that have no order.
    /// </summary>
    public bool isOnlineTable;
    /// <summary>
    /// Set during binding. A press starts the drag timer only when it is true.
    /// </summary>
    bool canDrag = false;

    bool mPressed = false;
    bool mDragging = false;
    /// <summary>
    /// A press arms mDragStartTime at now plus dragDelay. Update starts the drag once that time
    /// passes while still pressed, so with the default 0.2 the table must be held for 0.2 seconds.
    /// </summary>
    float mDragStartTime = 0f;
    public float dragDelay = 0.2f;

    public TransitionTableOperations transOp;
    public bool isDummyTable;

    /// <summary>
    /// Last size passed to OnResize, used by OnBindDBRef to place the label.
    /// </summary>
    Vector2 newSize = new Vector2();
    protected override void OnBindDBRef()
	{
        // A null table hides the slot; this is how out-of-range page slots are cleared.
        if (dbRef == null || this.dbRef == null)
        {
            gameObject.name = "_NULL";
            this.gameObject.SetActive(false);
            return;
        }

        try
        {
            // The trash table shows a localized name instead of its display name.
            if (dbRef.ID == MGUI.TrashTableID)
            {
                gameObject.name = lb.text = Localization.Get("TrashTable");
            }
            else
            {
                gameObject.name = lb.text = this.dbRef.DisplayName;
            }
        }
        catch (System.IndexOutOfRangeException e)
        {
            Debug.Log(e.Source);
        }

		this.gameObject.SetActive (true);
        isOnlineTable = this.dbRef.IsOnline;
        // Online tables use a sliced sprite and are coloured by order: unaccepted waiting is red,
        // accepted waiting is a darker red with a check icon and draggable, accepted in progress
        // is orange, and delivering is green. Without an order the table is grey and not
        // draggable.
        if (isOnlineTable)
        {
            bg.spriteName = "PAD-Extrude-Deep";
            bg.type = UIBasicSprite.Type.Sliced;
            lb.color = Color.white;

            Order order = this.dbRef.Order;
            if (order != null)
            {
                Color c = bg.color;
                string otext = string.Empty;
                if (!order.IsAccepted && order.IsWaiting)
                {
                    c = MC.Red;
                }
                else if (order.IsAccepted && order.IsWaiting)
                {
                    c = MC.mRed(-2.0f);
                    otext = "[check]";
                    this.canDrag = true;
                }
                else if (order.IsAccepted && !order.IsWaiting && !order.IsDelivering)
                {
                    c = MC.JalmezaOrange;
                    otext = " [process]";
                }
                else if (order.IsAccepted && order.IsDelivering)
                {
                    c = MC.Green;
                    otext = "[out] ";
                }

                this.lbIcon.color = this.bg.color = c;
                this.lbIcon.text = otext;
                // The icon label is shown only when one of the branches gave it text.
                this.lbIcon.gameObject.SetActive(!string.IsNullOrEmpty(lbIcon.text));
            }
            else
            {
                this.bg.color = MC.Gray(0.9f);
                this.lb.color = MC.Gray(0.35f);
                this.canDrag = false;
                this.lbIcon.gameObject.SetActive(false);
            }
        }
        else
        {
            // Offline tables use a circle sprite and an OrderState. The rules apply in order, free
            // then serving then locked, so a later match overrides an earlier one. If none
            // applies, tState keeps its previous value.
            bg.spriteName = "PAD_Circle_Shadow";
            bg.type = UIBasicSprite.Type.Simple;

            if (lbIcon)
                lbIcon.gameObject.SetActive(false);

            if (dbRef.IsFree == true)
                tState = OrderState.Gray;

            if (dbRef.IsServing == true)
            {
                if (ViewTable.CanCheckOrderState == false)
                {
                    // dunno know why sometime almost not full refresh: ex. only 2 food order to table, left one still gray
                    tState = OrderState.Green;  
                }
                else
                {
                    tState = MT.CheckTableState(dbRef.Order);
                }
            }

            if (dbRef.IsLocked == true)
                tState = OrderState.Red;

            if (tState == OrderState.Orange)
            {
                this.bg.color = MC.JalmezaOrange;
                this.lb.color = Color.white;
                this.canDrag = true;
            }
            if (tState == OrderState.Yellow)
            {
                this.bg.color = MC.ColDarker(Color.yellow);
                this.lb.color = Color.white;
                this.canDrag = true;
            }

            if (tState == OrderState.Green)
            {
                this.bg.color = new Color(0.2f, 0.8f, 0.2f, 1);
                this.lb.color = Color.white;
                this.canDrag = true;
            }
            else if (tState == OrderState.Red)
            {
                this.bg.color = Color.red;
                this.lb.color = Color.white;
                this.canDrag = false;
            }
            else if (tState == OrderState.Gray)
            {
                this.bg.color = MC.Gray(0.9f);
                this.lb.color = MC.Gray(0.35f);
                this.canDrag = false;
            }
        }
        // The label sits 5 units up when shorter than 40, otherwise 3, measured from the
        // bottom-centre of the last size.
        if (lb.height < 40)
            MT.VecPos2(lb.transform, newSize.x * 0.5f, newSize.y * -0.5f + 5);
        else
            MT.VecPos2(lb.transform, newSize.x * 0.5f, newSize.y * -0.5f + 3);
    }

	/// <summary>
	/// With a known dpi, the background is a square of 0.6 × dpi scaled (96 at dpi 160). The icon
	/// sits 9 units inside its top-left corner, and the label is 10 narrower than it.
	/// </summary>
	protected override void OnResize(Vector2 gNewSize)
	{
        newSize = gNewSize;
		wg.width = (int)gNewSize.x;
		wg.height = (int)gNewSize.y;

		MT.VecPos2(bg.transform, gNewSize.x * 0.5f, gNewSize.y * -0.5f);

		if(MGUI.dpi > 0)
			bg.width = bg.height = Mathf.RoundToInt(0.6f * MGUI.dpi * MGUI.sUIRoot.pixelSizeAdjustment);

		MT.VecPos2 (lbIcon.transform, (bg.width * -0.5f) + 9, (bg.width * 0.5f) - 9);
        lb.width = bg.width - 10;
    }

	protected override void OnReSet ()
	{
		// Clears the table and greys the slot without deactivating it. OnBindDBRef decides
		// visibility on the next bind.
		dbRef = null;
		lb.text = string.Empty;
        this.bg.color = MC.Gray(0.9f);
        this.lb.color = MC.Gray(0.55f);
        this.canDrag = false;
	}

	private void OnClick()
	{
        MGUI.UICloseKeyBoard();

        // Any drag preview left from an earlier press is hidden first.
        transOp.gameObject.SetActive(false);
        // Online tables with no order, and the trash table with no order, do not open.
        if (isOnlineTable == true && this.dbRef.Order == null)
        {
            return;
        }
        if (dbRef.ID == MGUI.TrashTableID && this.dbRef.Order == null)
        {
            return;
        }
        viewTable.OpenTable(this);
        dTray.ReSetTray();
	}

    protected void OnPress(bool isPressed)
    {
        MGUI.UICloseKeyBoard();
        // Releases any scroll lock from an earlier drag.
        viewTable.LockMove = false;
        // Only draggable tables arm the long-press timer, and any other press cancels it.
        if (canDrag && isPressed)
        {
            mDragStartTime = RealTime.time + dragDelay;
            mPressed = true;
        }
        else
        {
            mPressed = false;
        }

        // On release, the table view re-checks its scroll position.
        if (!isPressed)
            viewTable.CheckDraggedPos();
    }

    void Update()
    {
        // Starts the drag once the delay has run out and the press is still held.
        if (mPressed && !mDragging && mDragStartTime < RealTime.time)
        {
            StartDragging();
        }
    }

    void StartDragging()
    {
        MGUI.UICloseKeyBoard();

        if (!mDragging)
        {
            // Tells GestureManager to ignore this swipe, then starts the tray drag and the transOp
            // preview with the table's position, colour and data.
            GestureManager.IgnoreThisSwipe = true;
            mDragging = true;
            dTray.StartDragging();

            transOp.gameObject.SetActive(true);
            transOp.StartDragging(transform.position, bg.transform.localPosition, dbRef, bg.color);
        }
    }

    void OnDrag(Vector2 delta)
    {
        // Before the long-press delay, a drag cancels the pending table drag and scrolls the view
        // instead.
        if (mDragging)
        {
            transOp.OnDragMove(delta);
            dTray.draggingDummyTable = isDummyTable;
        }
        else
        {
            mPressed = false;
            transOp.gameObject.SetActive(false);
            viewTable.OnDraggedByEntity(delta);
        }
        viewTable.LockMove = true;
    }

    /// <summary>
    /// Drop targets are checked in order: the trash table only resets, then a transOp operation on
    /// the hovered object, then a hovered DraftTray takes the table, otherwise the drag is
    /// cancelled.
    /// </summary>
    void OnDragEnd()
    {
        if (mDragging)
        {
            mDragging = false;
            mPressed = false;
            dTray.draggingDummyTable = false;
            
            if (dbRef.ID == MGUI.TrashTableID)
            {
                dTray.ReSetTray();
                transOp.gameObject.SetActive(false);
            }
            else if (transOp.StartOperationIfPossible(UICamera.hoveredObject, this.bg.transform.localPosition))
            {
                dTray.ReSetTray();
                
            }
            else if (UICamera.hoveredObject != null && UICamera.hoveredObject.GetComponent<DraftTray>() != null)
            {
                dTray.Drop(dbRef);
            }
            else
            {
                dTray.CancelDrag();
            }
        }

        viewTable.LockMove = false;
    }

    /// <summary>
    /// Table slots have no image, so image requests from the base class are ignored.
    /// </summary>
    protected override void OnLoadIMG (bool force)
	{
		// dont need to load anythings
	}
}




/// <summary>
/// Shows one SplitItem as a row with its quantity, name, discount and fee. isTableA mirrors the
/// layout and the move buttons.
/// </summary>
public class SplitObj : MonoBehaviour
{
    public TransitionTableOperations transTableOperations;

    /// <summary>
    /// ScrollView Group
    /// </summary>
    public UIWidget wg;
    public UIWidget bg;
    public UILabel lb;
    public UILabel lbDetail;

    [HideInInspector]
    public SplitItem data;
    /// <summary>
    /// Set by ReSet. When it is true, OnEnable repeats RefreshDisplay with the last width and side.
    /// </summary>
    public bool needRefresh = false;

    /// <summary>
    /// 0 means no width has been given yet; RefreshDisplay then hides the move buttons.
    /// </summary>
    int newSizeX = 0;
    bool isTableA = false;

    public Transform buttMoveAll;
    public Transform buttMoveOne;

    void OnEnable()
    {
        if (needRefresh == true)
            RefreshDisplay(newSizeX, isTableA);
    }

    /// <summary>
    /// A zero width keeps the current layout and hides the move buttons. Any other width is stored
    /// and used to relay out the row. For example, 400 gives a row of 380, a name label of 140 and
    /// a detail label of 20.
    /// </summary>
    public void RefreshDisplay(int gNewSizeX, bool gIsTableA)
    {
        if (data != null)
        {
            gameObject.SetActive(true);

            // Only perform this when want to reposition, ex. change sx
            string sPrice, sDisc;
            if (gNewSizeX != 0)
            {
                buttMoveAll.gameObject.SetActive(true);
                buttMoveOne.gameObject.SetActive(true);

                newSizeX = gNewSizeX;
                isTableA = gIsTableA;

                wg.width = bg.width = newSizeX - 20;
                lb.width = (int)(newSizeX * 0.65f - 120.0f);
                lbDetail.width = (int)(newSizeX * 0.35f - 120.0f);

                // On side A the name sits on the left and the detail on the right, with the
                // buttons turned 180 degrees. The other side mirrors this.
                if (isTableA)
                {
                    lb.pivot = UIWidget.Pivot.Left;
                    lbDetail.pivot = UIWidget.Pivot.Right;
                    lb.alignment = NGUIText.Alignment.Left;
                    lbDetail.alignment = NGUIText.Alignment.Right;

                    MT.VecPos(buttMoveAll, 1, (newSizeX * -0.5f) + 35);
                    MT.VecPos(buttMoveOne, 1, (newSizeX * 0.5f) - 35);
                    buttMoveOne.localEulerAngles = buttMoveAll.localEulerAngles = new Vector3(0, 0, 180);

                    MT.VecPos(lb.transform, 1, (newSizeX * -0.5f) + 60);
                    MT.VecPos(lbDetail.transform, 1, (newSizeX * 0.5f) - 60);
                }
                else if (!isTableA)
                {
                    lb.pivot = UIWidget.Pivot.Right;
                    lbDetail.pivot = UIWidget.Pivot.Left;
                    lb.alignment = NGUIText.Alignment.Right;
                    lbDetail.alignment = NGUIText.Alignment.Left;

                    MT.VecPos(buttMoveAll, 1, (newSizeX * 0.5f) - 35);
                    MT.VecPos(buttMoveOne, 1, (newSizeX * -0.5f) + 35);
                    buttMoveOne.localEulerAngles = buttMoveAll.localEulerAngles = Vector3.zero;

                    MT.VecPos(lb.transform, 1, (newSizeX * 0.5f) - 60);
                    MT.VecPos(lbDetail.transform, 1, (newSizeX * -0.5f) + 60);
                }
            }
            else
            {
                buttMoveAll.gameObject.SetActive(false);
                buttMoveOne.gameObject.SetActive(false);
            }



            // Quan is always recomputed from refs. A row left with no refs hides itself.
            data.Quan = data.refs.Count;
            if (data.Quan <= 0)
            {
                needRefresh = false;
                this.gameObject.SetActive(false);
                return;
            }

            this.gameObject.name = data.Quan + "x" + data.Name;

            // A colour-tagged "Nx" prefix is added only when the quantity is above 1; for example,
            // 3 refs gives "3x" before the name.
            if (data.Quan > 1)
            {
                lb.text = "[c][BDBDBD]" + data.Quan + "x[-][/c] " + data.Name;
            }
            else
            {
                lb.text = data.Name;
            }

            sPrice = "+";
            // The fee appears as "+" and a percentage only when its fixed value at this price is
            // non-zero. The discount follows the same rule with a three-space prefix. The detail
            // shows the discount first, then the fee.
            if ((data.Fee != null) && (data.Fee.ToFixed(data.Price).Value != 0))
            {
                sPrice += data.Fee.ToPercentage(data.Price).ToString();
            }
            else
                sPrice = string.Empty;

            sDisc = "   ";
            if ((data.Disc != null) && (data.Disc.ToFixed(data.Price).Value != 0))
            {
                sDisc += data.Disc.ToPercentage(data.Price).ToString();
            }
            else
                sDisc = string.Empty;

            lbDetail.text = sDisc + sPrice;
            needRefresh = false;
        }
        else
        {
            needRefresh = false;
            this.gameObject.SetActive(false);
        }
    }

    public void ReSet()
    {
        // With data cleared, RefreshDisplay takes its null branch, which hides the row and sets
        // needRefresh back to false.
        data = null;
        needRefresh = true;
        RefreshDisplay(newSizeX, isTableA);
    }
    /// <summary>
    /// MoveAll passes true, and a tap on the row passes false, to the same MoveObj call.
    /// </summary>
    public void MoveAll() { transTableOperations.MoveObj(this, true); }

    void OnClick()
    {
        transTableOperations.MoveObj(this, false);
    }
}
