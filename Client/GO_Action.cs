/*
 * Runs the staff login and action panel. GO_Action links its adapter, layout and transistor back
 * to itself on init. It then lists one cell per staff record, leaving out the logged-in staff.
 * While the panel is visible, Update fetches the current staff's gross amount asynchronously and
 * adds it to the name label after the callback arrives, and it reloads cell images when the staff
 * image timestamp moves forward. Picking a cell opens the PIN pad. After that, LoginSuccess sends
 * the user to the bar view or the table view, based on permissions and on whether the session was
 * kicked out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Shark;
using Coffee.Common;
using Coffee.Business;
using Coffee.Data;

public class GO_Action : GraphicalObject  {
	/// <summary>
	/// None means a fetch is due on the next Update, Trying waits for the callback, and Got means
	/// the label still needs the amount. NoNeed means there is nothing to do; the field starts
	/// there and OnTurnVisible resets it to None.
	/// </summary>
	public enum GrossAmountState { None, Trying, Got, NoNeed };
	internal GrossAmountState grossAmountState = GrossAmountState.NoNeed;
	/// <summary>
	/// Time of the last cell image reload. Adapter_Action.OnReSet puts it back to the start of
	/// time, so the next Update reloads images for the rebuilt cells.
	/// </summary>
	internal DateTime lastUpdateStaffIMG = GlobalSettings.BeginOfTime;
	internal string curStaffGrossAmount = string.Empty;

	/// <summary>
	/// Set by LogOutCurrentStaff. LoginSuccess reads it to choose between a fresh table view and
	/// restoring a kicked-out session, and clears it together with WasKickedOut in the table
	/// branch.
	/// </summary>
	public static bool ManualLogOut = false;

	public MGUI mgui;
	public ViewTable viewTable;
	public GO_Bar go_Bar;
	public GO_StaffPinPad go_StaffPinPad;
	public GO_TableOrder go_TableOrder;
	
	public bool isLoggedIn;

	public Adapter_Action adapter;
	public Layout_Action layoutL;
	public Trans_Action trans;

	private bool tableOrderTransWasActive;
	private bool tableOrderContentWasActive;

	#region Override Method
	/// <summary>
	/// Each helper gets both the base GO reference and the typed go reference. The panel starts
	/// transparent, with its transition and content objects inactive.
	/// </summary>
	protected override void OnInit() {
		this.Adapter = adapter;
		adapter.GO = adapter.go = this;
		this.Layout = layoutL;
		layoutL.GO = layoutL.go = this;
		this.Trans = trans;
		trans.GO = trans.go = this;

		this.Rect.alpha = 0f;
		this.Trans.GrTransObj.SetActive(false);
		this.ContentGr.SetActive(false);
	}
	
	protected override void OnShow() {
		// Opening over an order view freezes the table order. OnDoneWaitTransition unfreezes it
		// once this panel is hidden, if the UI state is an order view again by then.
		if (MGUI.UIState == GUIState.ViewOrder || 
		    MGUI.UIState == GUIState.ViewOrderSum) {
			go_TableOrder.Freze(false);
		}

		MGUI.UIState = GUIState.ViewA;
		// isLoggedIn controls the layout branch, the adapter's filter and the cell count set in
		// Trans_Action.
		this.isLoggedIn = (Staff.CurrentStaff != null);

		this.ContentGr.SetActive(true);
		this.Trans.FindTargetTransform();
		// Alpha stays at 0 until OnTurnVisible sets it to 1.
		this.Rect.alpha = 0f;
	}
	protected override void OnDoneWaitTransition() {
		if (this.vState == ViewState.Hidden) {
			this.Trans.GrTransObj.SetActive(false);
			this.ContentGr.SetActive(false);

			if (MGUI.UIState == GUIState.ViewOrder || 
			    MGUI.UIState == GUIState.ViewOrderSum) {
				go_TableOrder.UnFreze();
			}
		}
	}
	protected override void OnTurnVisible() {
		this.Rect.alpha = 1f;
		// Clearing the amount and returning to None makes Update fetch the gross amount again each
		// time the panel turns visible.
		this.curStaffGrossAmount = string.Empty;
		grossAmountState = GrossAmountState.None;
	}
	#endregion

	void Update() {
		if (this.vState != ViewState.Showing && this.vState != ViewState.Shown) { return; }

		// Start Calcurate Gross Amount
		if(grossAmountState == GrossAmountState.None && Staff.CurrentStaff != null) {
			this.layoutL.lbStaffCurrent.text = Staff.CurrentStaff.Name;

			// Only staff with EditOrderForAll get the amount. The states then go None, Trying, Got
			// (set by the callback), and finally NoNeed inside UpdateGrossAmount, so the amount is
			// added once per visibility.
			if(Staff.CurrentStaff.IsAny(StaffPermissions.EditOrderForAll)) {
				Staff.CurrentStaff.GetTodayGrossAmountASync(GetTodayGrossAmountASyncCBk);
				grossAmountState = GrossAmountState.Trying;
			} else {
				grossAmountState = GrossAmountState.NoNeed;
			}
		}

		if(grossAmountState == GrossAmountState.Got) {
			this.layoutL.UpdateGrossAmount();
		}

		// Staff Image Update.
		if(layoutL.cellsHaveAdapters && layoutL.Cells.Count > 0 && Staff.LastestImageUpdate > lastUpdateStaffIMG) {
			this.lastUpdateStaffIMG = Staff.LastestImageUpdate;		
			layoutL.UpdateStaffIMG();
		}
	}

	void GetTodayGrossAmountASyncCBk(Price price) {
		// The callback may arrive after any number of frames, so it only stores the text and flags
		// the state. The label changes on the next Update.
		this.curStaffGrossAmount = (string)price;
		this.grossAmountState = GrossAmountState.Got;
	}

	/// <summary>
	/// The PIN pad keeps the chosen cell, and LoginSuccess later copies that cell's image from it.
	/// This panel's content stays hidden while the pad is up.
	/// </summary>
	public void LoginThis(GO_ActionCell gChosenCell) {
		go_StaffPinPad.chosenCell = gChosenCell;
		go_StaffPinPad.Show();
		this.ContentGr.SetActive(false);
	}
	public void LogOutCurrentStaff() {
		Staff t_Staff = Staff.CurrentStaff;
		if (t_Staff != null) {
			// Runs only when Logout reports success. FindTargetTransform must run before BindData
			// and LayOuting so the cell count already covers every staff record.
			if(t_Staff.Logout() == true) {
				ManualLogOut = true;
				isLoggedIn = false;
				ReSet();
				trans.FindTargetTransform();
				adapter.BindData();
				this.LayOuting();
			}
		}
	}
	/// <summary>
	/// Coroutine: yielding null pushes the rest of the work to the next frame.
	/// </summary>
	public IEnumerator LoginSuccess() {
		yield return null;

		MGUI.InTransition = false;
		go_StaffPinPad.Hide();
		ReSet();
		
		isLoggedIn = true;
		// Every current-staff image slot gets the chosen cell's texture.
		for (int i = 0; i < layoutL.UITextureCurStaffIMGS.Length; i++) {
			layoutL.UITextureCurStaffIMGS[i].mainTexture = go_StaffPinPad.chosenCell.layoutC.img.mainTexture;
		}
		Hide();
		
		// After a kick-out, only this panel's states leave the history, so the earlier states
		// remain for KickedOutRestore. Otherwise the whole history is cleared.
		if (MGUI.WasKickedOut) {
			MGUI.UIStatesList.Remove(GUIState.ViewAPinPad);
			MGUI.UIStatesList.Remove(GUIState.ViewA);
		} else {
			MGUI.UIStatesList.Clear();
		}
		
		Staff t_Staff = Staff.CurrentStaff;
		// Staff who can edit only their own orders, and have neither EditOrderForAll nor
		// CreateTable, go straight to the bar view.
		if (t_Staff.IsAll(StaffPermissions.EditOrderForSelf) && 
		    		!t_Staff.IsAny(StaffPermissions.EditOrderForAll) && 
		    !t_Staff.IsAny(StaffPermissions.CreateTable)) {
			viewTable.Hide();
			viewTable.loadingIndicator.SetActive(false);
			go_Bar.ReSet();
			go_Bar.vState = ViewState.Initialized;
			go_Bar.Show();
			
			// The previous session is restored only after a kick-out, not after a manual logout.
			if (MGUI.WasKickedOut && !ManualLogOut) {
				mgui.KickedOutRestore(true);
			}
		} else {
			// On a fresh login or after a manual logout, every non-hidden view in allViews is
			// hidden, both flags are cleared and the table view opens.
			if (MGUI.WasKickedOut == false || ManualLogOut) {
				for (int i = 0; i < mgui.allViews.Count; i++) {
					MCView t_mcView = mgui.allViews[i].GetComponent<MCView>();
					if (t_mcView != null && 
					    t_mcView.vState != ViewState.Hidden) {
						t_mcView.Hide();
					}
				}
				MGUI.WasKickedOut = ManualLogOut = false;
				go_Bar.Hide();
				go_TableOrder.Hide();
				viewTable.Show();
				MGUI.UIState = GUIState.ViewT;
			} else if (MGUI.WasKickedOut && !ManualLogOut) {
				mgui.KickedOutRestore(false);
			}
		}
	}
}

[System.Serializable]
public class Adapter_Action : Adapter {
	internal GO_Action go;
	
	public List<Adapter_ActionCell> curChildAdapters = new List<Adapter_ActionCell>();
	
	#region Override Methods
	/// <summary>
	/// Adds one child adapter per staff record, in the order of All. When logged in, the current
	/// staff's ID is skipped, which matches the All.Length - 1 cells that Trans_Action asks for.
	/// </summary>
	protected override void OnBindData() {
		curChildAdapters.Clear();
		ulong t_CurStfID;
		if (Staff.CurrentStaff != null) {
			t_CurStfID = Staff.CurrentStaff.ID;
		} else {
			t_CurStfID = 0;
		}
		
		Staff[] t_Staffs = BusinessData<Staff, StaffData>.All;
		for (int i = 0; i < t_Staffs.Length; i++) {
			if (go.isLoggedIn && (t_Staffs[i].ID == t_CurStfID)) { continue; }
			curChildAdapters.Add(new Adapter_ActionCell(t_Staffs[i]));
		}
	}
	protected override void OnReSet() {
		curChildAdapters.Clear();
		go.lastUpdateStaffIMG = GlobalSettings.BeginOfTime;
	}
	#endregion
}

[System.Serializable]
public class Layout_Action : LayoutList {
	internal GO_Action go;

	public UILabel lbStaffCurrent;
	public UILabel lbHostIndicator;
	public UITexture[] UITextureCurStaffIMGS;
	
	public GameObject buttFinishedOrders;
	public GameObject buttStaffLogOut;

	public GameObject buttSetting;
	public GameObject solidDimBG;

	public Transform space;

	internal bool cellsHaveAdapters = false;
	
	#region Override Methods
	/// <summary>
	/// Starts in the logged-out layout with a clip height of 830. The clip offset is minus half the
	/// height, so the region extends downward from the panel origin (830 gives -415).
	/// </summary>
	protected override void OnOnInitLayout() {
		this.lbStaffCurrent.text = Localization.Get("slg-bt-Login");
		MT.VecPos2(this.lbStaffCurrent.transform, -380, -35);
		MT.VecPos(space, 2, -65);

		this.UITextureCurStaffIMGS[0].gameObject.SetActive(false);
		this.buttFinishedOrders.SetActive(false);
		this.buttStaffLogOut.SetActive(false);
		this.buttSetting.SetActive(false);
		this.solidDimBG.SetActive(true);

		UIPanel t_Panel = go.ContentGr.GetComponent<UIPanel>();
		t_Panel.baseClipRegion = new Vector4(t_Panel.baseClipRegion.x, t_Panel.baseClipRegion.y, t_Panel.baseClipRegion.z, 830);
		MT.VecPos2(t_Panel.transform, MGUI.whl.width * .5f - 200, MGUI.whl.height*.5f - 70);
		t_Panel.clipOffset = new Vector2(0, t_Panel.baseClipRegion.w * -.5f);
	}
	/// <summary>
	/// Cells are created and arranged first. The header label and spacer then move to the logged-in
	/// or logged-out position.
	/// </summary>
	protected override void OnOnDoLayout() {
		CreateCellObjects();
		ReArrange();

		if (go.isLoggedIn) {
			lbStaffCurrent.text = Staff.CurrentStaff.Name;
			MT.VecPos2(lbStaffCurrent.transform, -280, -55);
			MT.VecPos(space, 2, -115);
		} else {
			this.lbStaffCurrent.text = Localization.Get("slg-bt-Login");
			MT.VecPos2(this.lbStaffCurrent.transform, -380, -35);
			MT.VecPos(space, 2, -65);
		}
	
		this.UITextureCurStaffIMGS[0].gameObject.SetActive(go.isLoggedIn);
		this.buttFinishedOrders.SetActive(go.isLoggedIn);
		this.buttStaffLogOut.SetActive(go.isLoggedIn);
		this.buttSetting.SetActive(go.isLoggedIn);
		solidDimBG.SetActive(!go.isLoggedIn);
		this.lbHostIndicator.gameObject.SetActive(!go.isLoggedIn);
		this.lbHostIndicator.text = Localization.Get(Shop.HostStarted ? "str-Host" : "str-Client").ToUpperInvariant();
	}
	/// <summary>
	/// Cell i is paired with curChildAdapters[i] by index, so there must be at least as many child
	/// adapters as cells. cellsHaveAdapters lets Update start image reloads.
	/// </summary>
	protected override void OnCreateCellObjects() {
		for (int i = 0; i < this.Cells.Count; i++) {
			this.Cells[i].Init();
			this.Cells[i].Adapter = ((GO_ActionCell)this.Cells[i]).adapter = go.adapter.curChildAdapters[i];
			this.Cells[i].LayOuting(); 
		}

		this.cellsHaveAdapters = true;
	}
	/// <summary>
	/// When logged in, the clip height is 690 and the panel sits 120 below centre, giving an offset
	/// of -345. When logged out, the height is 760 at 70 below centre, giving -380.
	/// </summary>
	protected override void OnReArrange() {
		UIPanel t_Panel = go.ContentGr.GetComponent<UIPanel>();
		if (go.isLoggedIn) {
			t_Panel.baseClipRegion = new Vector4(t_Panel.baseClipRegion.x, t_Panel.baseClipRegion.y, t_Panel.baseClipRegion.z, 690);
			MT.VecPos2(t_Panel.transform, MGUI.whl.width * .5f - 200, MGUI.whl.height*.5f - 120);
		} else {
			t_Panel.baseClipRegion = new Vector4(t_Panel.baseClipRegion.x, t_Panel.baseClipRegion.y, t_Panel.baseClipRegion.z, 760);
			MT.VecPos2(t_Panel.transform, MGUI.whl.width * .5f - 200, MGUI.whl.height*.5f - 70);
		}
		t_Panel.clipOffset = new Vector2(0, t_Panel.baseClipRegion.w * -.5f);
	}
	protected override void OnOnReSet() {
		this.cellsHaveAdapters = false;
	}
	#endregion

	/// <summary>
	/// Stops at the first cell that has no layout.
	/// </summary>
	public void UpdateStaffIMG() {
		for(int i = 0; i < Cells.Count; i++) {
			Layout_ActionCell t_Layout = (Layout_ActionCell)Cells[i].Layout;
			if(t_Layout != null) {
				t_Layout.LoadIMG();
			} else {
				break;
			}
		}
	}
	/// <summary>
	/// Adds the amount as a new subscript line under the name, then sets NoNeed so it is added only
	/// once. With no current staff, only the state changes.
	/// </summary>
	public void UpdateGrossAmount() {
		if (Staff.CurrentStaff == null) {
			go.grossAmountState = GO_Action.GrossAmountState.NoNeed;
			return;
		}
		lbStaffCurrent.text += "\n" + "[sub]" + MT.LbColor(go.curStaffGrossAmount, MC.JalmezaOrange);
		go.grossAmountState = GO_Action.GrossAmountState.NoNeed;
	}
}

[System.Serializable]
public class Trans_Action : Transistor {
	internal GO_Action go;

	#region OverrideMethods
	/// <summary>
	/// One cell fewer when logged in, because the current staff is not listed.
	/// </summary>
	protected override void OnFindTargetTransform() {
		go.layoutL.NeededCellCount = (go.isLoggedIn) ? BusinessData<Staff, StaffData>.All.Length - 1 : BusinessData<Staff, StaffData>.All.Length;
	}
	#endregion
}
