/*
 * Shows menu items in the paged grid: all items, one group's items, search results, or, in locked
 * mode, every group's items each under a header cell. Each way of changing the display assigns
 * CurrentRefsGroup, adjusts curRefsGroupName and curSearch, and calls ResetDisplay, which rebinds
 * through OnOnBindData. Update rebinds when menu data or images change. LockMenu and UnLockMenu
 * toggle locked, change padding and rerun the whole layout through ResolutionChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Coffee.Business;
using Coffee.Common;

public class ViewMenu : MCPage<MenuItem> {
	public GO_TableOrder go_TableOrder;
	public GO_MenuGroups go_MenuGroups;
	public UIWidget parentsAnchor;
	
	public UIWidget topBar;
	public UIWidget botBar;
	bool			showButtCategories = false;

	public string	curRefsGroupName;
	public string	curSearch;
	public KBInput	kbInput;
	public UILabel	topLabel;
	public GameObject buttClearSearch;
	
	public bool		inSearch;
	public bool		needSearchAgain;
	
	/// <summary>
	/// If locked, the navigation buttons are hidden and all items are listed grouped by menu group.
	/// </summary>
	public bool		locked;
	
	public GameObject buttOpenTableOrder;
	public GameObject buttOpenAction;
	public GameObject buttBack;
	
	public UISprite[]	barBGs;
	public UI2DSprite[]	icons;
	
	public Color[]		barBGColors;
	public Color[]		iconColors;

	public GameObject buttHelp;
	
	
	DateTime			lastUpdateMenu		= GlobalSettings.BeginOfTime;		
	DateTime			lastUpdateMenuIMG	= GlobalSettings.BeginOfTime;		
	
	/// <summary>
	/// On widescreen the right padding is subtracted. An unlocked widescreen menu with groups shown
	/// beside it gives up 260 more units, and the grid anchors shift to match.
	/// </summary>
	protected override void OnOnPreInit () {
		if(MGUI.WideScreen) {
			wide = whl.width - padRight;
		} else {
			wide = whl.width;
		}
		
		if(!locked && MGUI.ShowMenuGroupsWithMenu && MGUI.WideScreen) {
			wide -= 260;
			parentsAnchor.leftAnchor.absolute = parentsAnchor.rightAnchor.absolute = 260;
		} else {
			parentsAnchor.leftAnchor.absolute = parentsAnchor.rightAnchor.absolute = 0;
		}

	}
	
	protected override void OnOnInit()
	{
	}

	protected override void OnOnShow()
	{
		// The categories button is hidden only on widescreen when groups are shown beside the
		// menu.
		showButtCategories = MGUI.WideScreen ? !MGUI.ShowMenuGroupsWithMenu : true;
		buttOpenListGroup.SetActive(false);
		topLabel.text = Localization.Get("grMe-bt-All");
		curRefsGroupName = string.Empty;
		// Defaults to all items only when no list has been set yet.
		if(CurrentRefsGroup == null) {
			CurrentRefsGroup  = BusinessData<MenuItem, Coffee.Data.MenuItemData>.All;
		}
		if(MGUI.WideScreen && !locked) {
			botBar.rightAnchor.absolute = -410;
			topBar.rightAnchor.absolute = -330;
			botBar.UpdateAnchors();
			topBar.UpdateAnchors();
			
			buttClearSearch.GetComponent<UIWidget>().UpdateAnchors();
			buttBack.GetComponent<UIWidget>().UpdateAnchors();
		} else {
			botBar.rightAnchor.absolute = topBar.rightAnchor.absolute = 0;
			botBar.UpdateAnchors();
			topBar.UpdateAnchors();
			
			buttClearSearch.GetComponent<UIWidget>().UpdateAnchors();
			buttBack.GetComponent<UIWidget>().UpdateAnchors();
		}		
	}
	protected override void OnOnHide()
	{
		if(MGUI.WideScreen) {
			botBar.rightAnchor.absolute = topBar.rightAnchor.absolute = 0;
			botBar.UpdateAnchors();
			topBar.UpdateAnchors();
		}
	}
	protected override void OnOnDoneTransition()
	{
		// A search requested while the view was not Shown is retried here. After a hide completes,
		// the list, group and search are reset to all items.
		buttOpenListGroup.SetActive(showButtCategories);		
		inSearch = false;		
		if(needSearchAgain)
			SearchInput(curSearch);
		
		if(vState != ViewState.Hidden) {
			return;
		}		
		CurrentRefsGroup = BusinessData<MenuItem, Coffee.Data.MenuItemData>.All;
		curRefsGroupName = string.Empty;
		curSearch = string.Empty;
		
		ResetDisplay();
	}
	
	protected override void OnOnBindData()
	{				
		// With no group or search, a locked menu gets a flat list: each group adds a header
		// MMenuItem and its items, padded with one shared blank MenuItem so the group fills whole
		// rows. With 4 columns, 5 items end with itemCol 2, adding 2 blanks: 1 + 5 + 2 = 8 cells.
		if(!inSearch && locked && string.IsNullOrEmpty(curRefsGroupName)) {
			List<MenuItem> refs = new List<MenuItem>();
			MenuGroup[] menuGroups = BusinessData<MenuGroup, Coffee.Data.MenuGroupData>.All;
			
			int colCount = col;
			for(int i = 0; i < menuGroups.Length; i++) {
				refs.Add(new MMenuItem() { GroupName = menuGroups[i].Name });
				int itemCol = 1;
				for(int j = 0; j < menuGroups[i].Items.Length; j++) {
					refs.Add(menuGroups[i].Items[j]);
					if(itemCol == colCount)
						itemCol = 1;
					else
						itemCol++;
				}
				MenuItem mi = new MenuItem();
				for(int j = itemCol; j < colCount; j++)
					refs.Add(mi);
			}			
			
			CurrentRefsGroup = refs.ToArray();
		}
		
		// An empty list returns before pagesCount and the indicator are updated, so they keep
		// their previous values.
		if(CurrentRefsGroup == null || CurrentRefsGroup.Length == 0) {
			return;
		}
		
		// Only the current and next blocks are bound here; the previous block is filled by
		// RePositionEntInPages when paging back.
		int refsPos = firstVisibleDBRef;

		for (int i = firstObjCurPage; i < firstObjCurPage + ItemsInAPage; i++) {
			if(refsPos < CurrentRefsGroup.Length) {
				Entities[i].BindDBRef(CurrentRefsGroup[refsPos]);
				Entities[i].LoadIMG(true);
			} else {
				Entities[i].BindDBRef(null);
			}
			refsPos++;
		}
		
		for (int i = firstObjNextPage; i < firstObjNextPage + ItemsInAPage; i++) {
			if(refsPos < CurrentRefsGroup.Length) {
				Entities[i].BindDBRef(CurrentRefsGroup[refsPos]);
				Entities[i].LoadIMG(true);
			} else {
				Entities[i].BindDBRef(null);
			}
			refsPos++;
		}
		
		// pagesCount is the length over ItemsInAPage rounded up: with 24 per page, 25 items give 2
		// and 48 give 2.
		float pagesCountMaybe = (float)CurrentRefsGroup.Length / (float) ItemsInAPage;
		if(Mathf.Floor(pagesCountMaybe) != pagesCountMaybe) {
			pagesCount = Mathf.CeilToInt((float)CurrentRefsGroup.Length / (float)ItemsInAPage);
		} else {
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
		ChangeTopLabel();
	}
	
	protected override void OnRePositionEntInPages() { }	


	public void ShowNonGroupedData() {
		if(string.IsNullOrEmpty(curRefsGroupName)) {
			return;
		}
		curSearch = string.Empty;

		CurrentRefsGroup  = BusinessData<MenuItem, Coffee.Data.MenuItemData>.All;
		curRefsGroupName = string.Empty;
		
		ChangeTopLabel();
		ResetDisplay();
	}
	
	public void ShowGroupedData(MenuGroup group) {
		CurrentRefsGroup = group.Items;
		curRefsGroupName = group.Name;
		curSearch = string.Empty;

		ResetDisplay();
	}
	
	void Update() {
		if(vState == ViewState.Shown) {							
			// Rebinds only when either timestamp is newer than the last one seen; both are stored
			// first, so the next frame compares against them.
			if(BusinessData<MenuItem, Coffee.Data.MenuItemData>.LastDataUpdate > lastUpdateMenu || MenuItem.LastestImageUpdate > lastUpdateMenuIMG) {
				lastUpdateMenu = BusinessData<MenuItem, Coffee.Data.MenuItemData>.LastDataUpdate;
				lastUpdateMenuIMG = MenuItem.LastestImageUpdate;
				OnOnBindData();
				UpdateMenuIMG(true);
			}
		}
	}

	public void UpdateMenuIMG(bool force) {
		for(int i = 0; i < Entities.Count; i++) {
			// Only entities with a bound item reload, with the flag set before loading.
			if(Entities[i].dbRef != null) {
				Entities[i].hasNotLoadIMGAfterReset = true;
				Entities[i].LoadIMG(force);
			}
		}
	}
	
	public void ChangeTopLabel() {
		// A search text takes precedence over the group name.
		if(!string.IsNullOrEmpty(curSearch)) {
			topLabel.text = curSearch;
		} else if(string.IsNullOrEmpty(curRefsGroupName)) {
			topLabel.text = Localization.Get("grMe-bt-All");
		} else {
			topLabel.text = curRefsGroupName;
		}
	}
	
	public void SearchInput(string val) {
		// inSearch blocks re-entry, and a search while not Shown is dropped. An empty result keeps
		// the current list but still shows the text and tells kbInput the search is empty.
		if(inSearch || vState != ViewState.Shown)
			return;
		inSearch = true;
		go_MenuGroups.curMenuGroup = null;
		curSearch = val;
		MenuItem[] results = BusinessData<MenuItem, Coffee.Data.MenuItemData>.Search(curSearch, true);
		if(results.Length > 0) {
			CurrentRefsGroup = results;
			ResetDisplay();
		}
		topLabel.text = val;
		kbInput.SearchIsEmpty(results.Length == 0);
		inSearch = false;
	}
	
	public void SearchReset(MenuGroup groupToResetTo) {
		if(vState == ViewState.Shown) {
			buttClearSearch.SetActive(false);
			curSearch = string.Empty;
			if(groupToResetTo != null) {
				// Resetting to a group shows that group's items; on a locked menu OnOnBindData
				// rebuilds the grouped list only when curRefsGroupName is empty.
				CurrentRefsGroup = groupToResetTo.Items;
				topLabel.text = curRefsGroupName = groupToResetTo.Name;
			} else {
				CurrentRefsGroup = BusinessData<MenuItem, Coffee.Data.MenuItemData>.All;
				topLabel.text = Localization.Get("grMe-bt-All");
				curRefsGroupName = string.Empty;
			}
			ResetDisplay();
			MGUI.UICloseKeyBoard();
		}
	}
	
	public void LockMenu() {
		MGUI.UICloseKeyBoard();
		// Acts only from the two menu states and while Shown; if the search panel is open, this
		// call only closes it and the menu stays unlocked.
		if(MGUI.UIState != GUIState.ViewM && MGUI.UIState != GUIState.ViewOrder)
			return;

		if(vState != ViewState.Shown) {
			return;
		}
		
		if(MGUI.SearchVisible) {
			MGUI.UICloseSearch();
			return;
		}
		
		if(go_MenuGroups.vState == ViewState.Shown) {
			go_MenuGroups.ContentGr.SetActive(false);
			go_MenuGroups.trans.GrTransObj.SetActive(false);
		}
		
		
		buttOpenAction.SetActive(false);
		buttBack.SetActive(false);
		buttHelp.SetActive(false);

		// Clearing padRight, search and group before ResolutionChanged makes the rerun OnOnPreInit
		// use full width and OnOnBindData build the grouped list.
		padRight = 0;		
		locked = true;
		curSearch = string.Empty;
		curRefsGroupName = string.Empty;
		ChangeTopLabel();
		ResetDisplay();
		
		for(int i = 0; i < Entities.Count; i++) {
			EntityMenu z = Entities[i].GetComponent<EntityMenu>();
			z.locked = locked;
			z.LockItem(locked);
		}
		
		ResolutionChanged();
		
		// Colour index 1 marks the locked look.
		barBGs[0].color = barBGs[1].color = barBGColors[1];
		icons[0].color = icons[2].color = icons[1].color = iconColors[1];
		
		go_TableOrder.trans.GrTransObj.SetActive(false);
		go_TableOrder.ContentGr.SetActive(false);
	}
    
    public void UnLockMenu() {
		MGUI.UICloseKeyBoard();
		if(MGUI.UIState != GUIState.ViewM && MGUI.UIState != GUIState.ViewOrder)
			return;
		
		if(vState != ViewState.Shown) {
			return;
		}

		if(MGUI.SearchVisible) {
			MGUI.UICloseSearch();
			return;
		}
		
		if(MGUI.ShowMenuGroupsWithMenu && MGUI.WideScreen && go_MenuGroups.vState == ViewState.Shown) {
			go_MenuGroups.ContentGr.SetActive(true);
			go_MenuGroups.trans.GrTransObj.SetActive(true);
		}
		
		buttOpenAction.SetActive(true);
		buttBack.SetActive(true);
		buttHelp.SetActive(true);
		
		// padRight is restored before ResolutionChanged so the rerun layout leaves room again;
		// SearchReset(null) then returns to all items.
		padRight = 400;
		locked = false;
		
		for(int i = 0; i < Entities.Count; i++) {
			EntityMenu z = Entities[i].GetComponent<EntityMenu>();
			z.locked = locked;
			z.LockItem(locked);
		}
		
		ResolutionChanged();

		// Colour index 0 restores the unlocked look.
		barBGs[0].color = barBGs[1].color = barBGColors[0];
		icons[0].color = icons[2].color = icons[1].color = iconColors[0];
		
		go_TableOrder.trans.GrTransObj.SetActive(true);
		// The table order content is shown unless its stt is Stt.Mini.
		if(go_TableOrder.stt != Stt.Mini)
			go_TableOrder.ContentGr.SetActive(true);
		SearchReset(null);
	}
}

/// <summary>
/// A MenuItem carrying a group name, used as the header cell of each group in the locked list.
/// </summary>
public class MMenuItem : MenuItem {
	public string GroupName = string.Empty;
}
