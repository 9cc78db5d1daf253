/*
 * Drives the panel that shows and edits one table's order: it binds the current order into cells,
 * lets menu items be added, and saves edits by comparing each cell's quantity, fee, discount and
 * note with the items already ordered. Each save splits into async operations whose callbacks
 * count down the shared saveProgress counter. LateUpdate polls that counter; when it reaches zero
 * it shows result toasts, opens the summary or returns to the tables, calls any stored handler and
 * restores the panel. Saving, checkout and the summary first take the table lock, either
 * synchronously or by requesting it and polling in a coroutine. A stale-order check and an idle
 * deadline can also send the user back.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Shark;
using Coffee.Business;
using Coffee.Data;

/// <summary>
/// TimeToBackToTableViewInterval is added to RealTime.time by ExtendTimeToBackToTableView to set
/// the idle deadline.
/// </summary>
public class GO_TableOrder : GraphicalObject { public const float TimeToBackToTableViewInterval = 30;
	
	/// <summary>
	/// When true, the stt setter prints every state it is given.
	/// </summary>
	public bool PRINTALL = false;
	public bool TrashTable;
	
	public GO_OrderUnLock go_OrderUnLock;
	public GO_CheckOut go_CheckOut;
	public GO_EditorOrder go_EditorOrder;
	
	
	/// <summary>
	/// The setter copies the old value into laststt on every assignment, even when the value is
	/// unchanged, so assigning stt to itself stores the current state as laststt.
	/// </summary>
	private Stt pst;
	internal Stt laststt;
	public Stt stt {
		get{ return pst; }
		set{
			laststt = pst; pst = value;
			if(PRINTALL) print(("should be: "+value).ToUpperInvariant ());
		}
	}
	public bool hasMenu;
	public bool changed;
	public bool locked;
	public bool checkedOutToTable;
	public bool savingToShowSum;
	public bool refreshing;
	
	/// <summary>
	/// Zero turns the idle return off; any other value is the RealTime.time at which LateUpdate
	/// goes back to the tables.
	/// </summary>
	public float TimeToBackToTableView;///0 or endtime
	
	public ViewTable viewTable;
	public ViewMenu viewMenu;
	public GameObject loadingIndicator;
	public Adapter_TableOrder adapter;
	public Layout_TableOrder layoutL;
	public Trans_TableOrder trans;
	public Trans_MenuItemFly transMenuItem;
	public GO_MenuGroups go_MenuGroups;
	public GameObject buttBack;
	
	/// <summary>
	/// Set by DoSaveOrderItems or DoSaveOrderEdit, called once by LateUpdate with the overall
	/// result, then cleared.
	/// </summary>
	OnSimpleResponseHandler<bool> saveHandler;
	/// <summary>
	/// Each succeed_ field records one save operation: 0 means not attempted, 1 means pending or
	/// succeeded, and -1 means failed.
	/// </summary>
	int succeed_F;
	int succeed_N;
	int succeed_A;
	int succeed_D;
	int succeed_FO;
	int succeed_NO;
	/// <summary>
	/// -1 means no save is running; otherwise it counts the async callbacks still due, and
	/// LateUpdate finishes the save on the frame it reads 0.
	/// </summary>
	int saveProgress = -1;
	
	public void  ExtendTimeToBackToTableView(){ TimeToBackToTableView = RealTime.time + TimeToBackToTableViewInterval; }
	
	protected override void OnInit ()
	{
		// Gives the adapter, layout and transition objects their back-reference to this panel
		// before anything uses them; the panel then starts invisible and inactive.
		Adapter = adapter; adapter.GO = adapter.go = this;		
		Layout = layoutL;  layoutL.GO = layoutL.go = this;
		Trans = trans;	   trans.GO = trans.go = this;
		transMenuItem.GO = transMenuItem.go = this;
		transMenuItem.InitTrans();
		
		Rect.alpha = 0;
		Trans.GrTransObj.SetActive (false);
		ContentGr.SetActive (false);
		
	}
	protected override void OnShow ()
	{
		MGUI.UIState = GUIState.ViewOrder;
		layoutL.iconArrow.SetActive (false);
		// A freeze that no overlay undid (the kicked-out hiding) ends when an order opens.
		frozen = false;
				
		ContentGr.SetActive (true);
		adapter.BindData ();
		Trans.FindTargetTransform ();
		
		Rect.alpha = 0;
		
	}
	protected override void OnReSet ()
	{
		// Releases the current table's lock and clears MGUI.CurTable, so the next order must set a
		// table again before saving or checkout.
		hasMenu = changed = checkedOutToTable = savingToShowSum = false;
		stt = Stt.Float;
		
		TimeToBackToTableView = 0;
		if(MGUI.CurTable != null)
		{
			Coffee.Business.Table.UnlockASync (MGUI.CurTable); MGUI.CurTable = null;
		}
		
		go_EditorOrder.ReSet ();
	}
	protected override void OnDoneWaitTransition ()
	{
		// After hiding finishes, the table view comes back; after showing finishes, the menu (and,
		// on wide screens, the menu groups) appear if the menu was requested.
		if(vState == ViewState.Hidden){
			Trans.GrTransObj.SetActive (false);
			ContentGr.SetActive (false);
			
			viewTable.Show ();
			buttBack.SetActive (false);
			viewTable.loadingIndicator.SetActive (false);
				
		}
		else if(vState == ViewState.Shown) {
			if((hasMenu)&&(viewMenu.vState != ViewState.Shown))
			{
				viewMenu.Show ();
			}
			
			if(MGUI.WideScreen && hasMenu && MGUI.ShowMenuGroupsWithMenu && go_MenuGroups.vState != ViewState.Shown)
				go_MenuGroups.ResetAndShow ();
		
			viewTable.loadingIndicator.SetActive (false);
			loadingIndicator.SetActive (false);
		}
	}
	protected override void OnTurnVisible ()
	{
		Rect.alpha = 1;
		
		loadingIndicator.SetActive (false);
	}
	
	/// <summary>
	/// Replaces the back stack with table, menu and order states, then hides the table view. The
	/// hasMenu guard makes repeat calls do nothing.
	/// </summary>
	public void MakeMenuVisible(){
		if(hasMenu) return;
		viewTable.loadingIndicator.SetActive (true);
		MGUI.UIStatesList.Clear ();
		MGUI.UIStatesList.Add (GUIState.ViewT);
		MGUI.UIStatesList.Add (GUIState.ViewM);
		MGUI.UIStatesList.Add (GUIState.ViewOrder);
		
		
		hasMenu = true;
		
		viewTable.Hide ();
	}
	
	public void TryToHide(){
		// The condition reduces to: menu shown, not checked out, not returning to tables, not
		// docked on a wide screen, not minimized and not a trash table. Then the panel only moves
		// aside to reveal the menu. Otherwise it hides completely.
		if(hasMenu && !checkedOutToTable && !MGUI.BackUntilTable 
			&& (stt != Stt.Dock || (stt == Stt.Dock && !MGUI.WideScreen))
			&& (stt != Stt.Mini && !TrashTable))
		{
			UnFocusRevealMenu ();
		} else { // end it if check it out
			// Makes the hide tween start from the hidden pose, and cuts the back stack down to the
			// table state.
			MT.VecCopy (trans.posHid, out trans.twPos.from);
			trans.twW.from = Mathf.RoundToInt (trans.sizeHid.x);
			trans.twH.from = Mathf.RoundToInt (trans.sizeHid.y);
			
			trans.padBG.spriteName = "PAD-Round_Shadow"; trans.padBG.bottomType = UIBasicSprite.AdvancedType.Sliced;
			
			viewTable.loadingIndicator.SetActive (true);
			MGUI.UIStatesList.Clear ();
			MGUI.UIStatesList.Add (GUIState.ViewT);
			viewMenu.Hide ();
			trans.twAlpha.from = 0;
			
			go_MenuGroups.ResetAndHide ();
			
			Hide ();
		}
	}
	
	/// <summary>
	/// Wide screens dock the panel beside the menu; narrow screens minimize it.
	/// </summary>
	public void UnFocusRevealMenu(){
		if(!hasMenu) MakeMenuVisible ();
		if(MGUI.WideScreen) trans.FindTarget_DOCK ();
		else trans.FindTarget_MINIMIZED ();
		trans.StartOtherMovement ();
	}
	/// <summary>
	/// Only a minimized panel moves; in any other state the call does nothing.
	/// </summary>
	public void UnMinimized () {
		if(stt != Stt.Mini) return;
		trans.FindTarget_DOCK ();
		trans.StartOtherMovement ();
	}
	
	/// <summary>
	/// A prompt button calls this by name. The flag makes LateUpdate open the summary once the save
	/// succeeds.
	/// </summary>
	internal void SaveToShowSum(){ savingToShowSum = true; SaveOrderItems(); }
	/// <summary>
	/// The lock is taken synchronously. On failure the panel is made visible again and the user is
	/// told another client holds the table.
	/// </summary>
	public bool CanLockTable(){
		if(!Coffee.Business.Table.Lock(MGUI.CurTable)){
			Rect.alpha = 1;
			trans.grOtherBotList.SetActive (true);
			trans.grOtherTopList.SetActive (true);
			loadingIndicator.SetActive (false);
			MGUI.Prompt (Localization.Get ("CantDo"), Localization.Get ("str-TableLockedByOther"));
			return false;
		}
		return true;
	}
	
	public void SaveOrderItems (){
		// Repeat taps within the 0.2 s delay are dropped. The panel is hidden behind the loading
		// indicator meanwhile, and Invoke finds the method by its name string, which must stay in
		// step with it.
		if(IsInvoking ("StartSavingOrderItems")) return;
		Rect.alpha = 0;
		loadingIndicator.SetActive (true);
		trans.GrOtherObjTop.SetActive (false);
		trans.GrOtherObjBot.SetActive (false);
		Invoke ("StartSavingOrderItems", 0.2f);
	}	
	internal void StartSavingOrderItems(){
		// A changed order stops the save here; CheckOrderHasChangedSince restores the panel and
		// offers a refresh.
		if(MGUI.CurTable==null)
		{
			Debug.LogError ("CurTable==null");
			return;
		}
		if(CheckOrderHasChangedSince()) return;
		DoSaveOrderItems (null);
	}
	public void DoSaveOrderItems (OnSimpleResponseHandler<bool> handler){
		if(!CanLockTable()) { return;}
		// A save already in progress wins; this call then ends without storing its handler.
		if(saveProgress != -1) return; ///saving...N
		saveHandler = handler; 
		
		List<OrderingItem> orderingItems = new List<OrderingItem> ();
		List<Coffee.Business.OrderedItem> olditemsToCancel = new List<Coffee.Business.OrderedItem> ();
		List<OrderedItemUpdateData> olditemsUpdateFees = new List<OrderedItemUpdateData> ();
		List<OrderedItemUpdateData> olditemsUpdateNotes = new List<OrderedItemUpdateData> ();
		
		for(int i=0; i<adapter.curChildAdapters.Count; i++)
		{
			Adapter_TableOrdersCell ctoGroup = adapter.curChildAdapters[i];
			///cancel some olditems, update some olditems, add some orderingitems
			int oldCnt = ctoGroup.orderedItems.Count;
			// Example: Quan 5 with 3 old items gives min 3 and max 5, so the 3 old items get any
			// fee or note updates and two new items are created. Quan 1 with 3 old items gives min
			// 1 and max 3, so old items 1 and 2 are cancelled.
			int minCnt = Math.Min(ctoGroup.Quan, oldCnt);
			int maxCnt = Math.Max(ctoGroup.Quan, oldCnt);

			// The first old item stands for the whole cell, and fee and discount are compared by
			// their string forms. When oldCnt is 0, the flags short-circuit to true without
			// reading item 0, but minCnt is then 0, so no update is queued.
			bool updateFee = oldCnt<1 || (ctoGroup.orderedItems[0].ExtraFee.ToString() != ctoGroup.Fee.ToString()) || (ctoGroup.orderedItems[0].Discount.ToString() != ctoGroup.Disc.ToString());
			bool updateNote= oldCnt<1 || (ctoGroup.NoteText != ctoGroup.orderedItems[0].NoteText);
			
			for(int j = 0; j < minCnt; j++)
			{
				if(updateFee) {
					olditemsUpdateFees.Add(new OrderedItemUpdateData(ctoGroup.orderedItems[j], ctoGroup.Fee, ctoGroup.Disc));
				}
				if(updateNote) {
					olditemsUpdateNotes.Add(new OrderedItemUpdateData(ctoGroup.orderedItems[j], ctoGroup.NoteText));
				}
				
			}
			for(int j = minCnt; j < maxCnt; j++)
			{
				if(ctoGroup.Quan < oldCnt) {
					olditemsToCancel.Add(ctoGroup.orderedItems[j]);
				}
				else {
					// New items take the cell's menu item, fee, discount and scale, and the note
					// text is passed through MT.LinesToComas.
					orderingItems.Add (OrderingItem.Create (ctoGroup.MIID, ctoGroup.Fee, ctoGroup.Disc, ctoGroup.Scale, MT.LinesToComas(ctoGroup.NoteText)));
				}
			}
		}
		
		succeed_A = orderingItems.Count > 0 ? 1 : 0; succeed_D = olditemsToCancel.Count > 0 ? 1 : 0;
		succeed_F = olditemsUpdateFees.Count > 0 ? 1 : 0; succeed_N = olditemsUpdateNotes.Count > 0 ? 1 : 0;
		
		// Adding items is synchronous, so only cancel, fee and note are counted. Example: two new
		// items plus a changed note give A 1, N 1 and saveProgress 1. With nothing to save,
		// saveProgress is 0 and LateUpdate finishes on the next frame.
		saveProgress = succeed_D + succeed_F + succeed_N; // not : A !!
		
		// The synchronous add result goes straight into succeed_A as 1 or -1.
		if(succeed_A>0) succeed_A = MGUI.CurTable.AddItems (orderingItems.ToArray ()) ? 1 : -1;
		if(succeed_D>0) OrderedItem.CancelASync (olditemsToCancel.ToArray (), CancelItemsCB);
		if(succeed_F>0) OrderedItem.UpdateFeeASync (olditemsUpdateFees.ToArray (), UpdateFeeCB);
		if(succeed_N>0) OrderedItem.UpdateNoteASync (olditemsUpdateNotes.ToArray (), UpdateNoteCB);
	}
	/// <summary>
	/// Each callback records its result and releases one pending count for LateUpdate.
	/// </summary>
	void CancelItemsCB(bool result){
		succeed_D = result ? 1 : -1; saveProgress--;
	}
	void UpdateFeeCB(bool result){
		succeed_F = result ? 1 : -1; saveProgress--;
	}
	void UpdateNoteCB(bool result){
		succeed_N = result ? 1 : -1; saveProgress--;
	}

	
	//---------------------------
	//// Order Edit fee Label and Fee Info!!!
	//---------------------------
	public void SaveOrderEdit(){
		// Works like SaveOrderItems, but for the order-level fee, discount and note kept in the
		// editor's buffers.
		if(IsInvoking ("StartSavingOrderEdit")) return;
		Rect.alpha = 0;
		loadingIndicator.SetActive (true);
		trans.grOtherBotList.SetActive (false);
		trans.grOtherTopList.SetActive (false);
		Invoke ("StartSavingOrderEdit", 0.2f);
	}	
	internal void StartSavingOrderEdit(){ 
		if(MGUI.CurTable==null)
		{
			Debug.LogError ("CurTable==null");
			return;
		}
		if(CheckOrderHasChangedSince()) return;
		DoSaveOrderEdit (null);
	}
	public void DoSaveOrderEdit (OnSimpleResponseHandler<bool> handler){
		if(!CanLockTable()) { return;}
		if(saveProgress != -1) return; ///saving...N
		saveHandler = handler; 
		// If no current order is set, the table's order is used.
		if(MGUI.CurOrder == null) MGUI.CurOrder = MGUI.CurTable.Order;
		
		// The fee update runs when either a fee or a discount is buffered; the note update runs
		// when the buffered note differs from the order's.
		succeed_FO = MGUI.CurOrder!=null && (go_EditorOrder.adapter.bufFee != null || go_EditorOrder.adapter.bufDisc != null) ? 1:0;
		succeed_NO = MGUI.CurOrder!=null && MGUI.CurOrder.NoteText != go_EditorOrder.adapter.bufNote? 1:0;
		
		saveProgress = succeed_FO + succeed_NO;
		
		if(succeed_FO>0) MGUI.CurOrder.UpdateASync (go_EditorOrder.adapter.bufFee, go_EditorOrder.adapter.bufDisc, UpdateOrderFeeCB);
		if(succeed_NO>0) MGUI.CurOrder.UpdateASync (go_EditorOrder.adapter.bufNote, UpdateOrderNoteCB);
	}
	void UpdateOrderFeeCB(bool result){ succeed_FO = result ? 1 : -1; saveProgress--;  }
	void UpdateOrderNoteCB(bool result){ succeed_NO = result ? 1 : -1; saveProgress--; }
	
	
	public void LateUpdate(){
		// The idle return applies only while the panel is shown and the UI is on the order or its
		// summary.
		if(TimeToBackToTableView > 0 && vState == ViewState.Shown) {
			if((MGUI.UIState == GUIState.ViewOrder) || (MGUI.UIState == GUIState.ViewOrderSum)){
				if(RealTime.time > TimeToBackToTableView){
					// A locked order never closes from idleness; the deadline is just pushed back.
					if(locked){ ExtendTimeToBackToTableView(); return;}
					Debug.Log ("unlock from IDLE");
					TimeToBackToTableView = 0;
					MGUI.BackUntilTable = true;
					MGUI.UIGoBack ();
					return;
				}
			}
		}
		
		// This returns on every frame while idle (-1) or while callbacks are still due.
		if(saveProgress != 0) return;
		// done means no operation failed; operations not attempted (0) count as fine.
		bool done = succeed_F>=0 && succeed_N>=0 && succeed_A>=0 && succeed_D>=0 && succeed_FO>=0 && succeed_NO>=0;
		if (done)
		{
			MGUI.Toast (ToastType.Overide, 1, Localization.Get ("Tst-SavedOrder"));
		}
		else
		{
			if (succeed_F != 0)
				MGUI.Toast (ToastType.Overide, 1, Localization.Get (succeed_F > 0 ? "Tst-SavedFee" : "Tst-SaveFeeFailed"));
			if (succeed_N != 0)
				MGUI.Toast (ToastType.Overide, 1, Localization.Get (succeed_N > 0 ? "Tst-SavedNote" : "Tst-SaveNoteFailed"));
			if (succeed_A != 0)
				MGUI.Toast (ToastType.Overide, 1, Localization.Get (succeed_A > 0 ? "Tst-SavedNewItems" : "Tst-SaveNewItemsFailed"));
			if (succeed_D != 0)
				MGUI.Toast (ToastType.Overide, 1, Localization.Get (succeed_D > 0 ? "Tst-DeletedItem" : "Tst-DeleteItemFailed"));
				
			if (succeed_FO != 0)
				MGUI.Toast (ToastType.Overide, 1, Localization.Get (succeed_FO > 0 ? "Tst-SavedOrderFee" : "Tst-SaveOrderFeeFailed"));
			if (succeed_NO != 0)
				MGUI.Toast (ToastType.Overide, 1, Localization.Get (succeed_NO > 0 ? "Tst-SavedOrderNote" : "Tst-SaveOrderNoteFailed"));
			
			// After an order-level save, changed is cleared and the editor state leaves the back
			// stack, even if that save failed.
			if(succeed_FO != 0 || succeed_NO != 0) {
				changed = false;
				MGUI.UIStatesList.Remove (GUIState.EditorOrder);
			}
		}
		
		// A full success outside the summary and editor either rebuilds the bound data and opens
		// the summary (savingToShowSum) or goes back to the table view.
		if(done && MGUI.UIState != GUIState.ViewOrderSum && MGUI.UIState != GUIState.EditorOrder)
		{
			if(savingToShowSum) {
				changed = false;///now can show sum... just saved everything
				adapter.ReSet ();
				layoutL.ReSet ();
				if(adapter.order == null && MGUI.CurTable != null && MGUI.CurTable.Order != null)
					adapter.order = MGUI.CurOrder = MGUI.CurTable.Order;
				adapter.alreadyBoundData = false;
				adapter.BindData ();
				adapter.UpdateTotalPrice ();
				layoutL.DontSpawnNewCells = false;
				layoutL.CreateCellObjects ();
				ViewOrderSum ();
			} else {	
				MGUI.CurOrder = null;
				MGUI.UIStatesList.Remove (GUIState.EditorItem);
				MGUI.BackUntilTable = true;
				MGUI.UIGoBack ();
			}
		}
		else if(done)
		{
			if(MGUI.UIState == GUIState.ViewOrderSum || MGUI.UIState == GUIState.EditorOrder)
			{
				changed = false;
				MGUI.UIStatesList.Remove (GUIState.EditorOrder);
				adapter.curOrderLastUpdate = MGUI.CurOrder.LastUpdate;
				// Assigning stt to itself stores the current state in laststt.
				stt = stt;///set laststt
				trans.FindTarget_SUM ();
				trans.StartOtherMovement ();
			}
		}
		
		
		// The counter is reset before the handler runs, so the handler can start another save.
		saveProgress = -1;
		
		if(saveHandler != null) 
			saveHandler(done);
		saveHandler = null;

		trans.GrOtherObjBot.SetActive (true);
		trans.GrOtherObjTop.SetActive (true);
		loadingIndicator.SetActive (false);
		ContentGr.SetActive (true);
		Rect.alpha = 1;
	}
	public void CheckOutNormal(){ CheckOut (false); }
	public void CheckOutPrint () { CheckOut (true); }
	/// <summary>
	/// The lock is requested asynchronously; the coroutine then waits until it is held.
	/// </summary>
	void CheckOut(bool print){
		if(!MCheck.CanCheckOut) return;
		MGUI.Toast (ToastType.Overide, 1, Localization.Get ("Tst-CheckingOut"));
		TryLockingTable();
		StartCoroutine (IEnumCheckOut (print));
	}
	IEnumerator IEnumCheckOut(bool print){
		loadingIndicator.SetActive (true);
		ContentGr.SetActive (false);
		trans.GrOtherObjTop.SetActive (false);
		trans.GrOtherObjBot.SetActive (false);
		
		// The loop polls up to 99 times at 0.1 s, about 9.9 s, and stops early once this client
		// holds the lock.
		for(int i =0; i<99; i++){
			if(!MGUI.CurTable.IsLockedByCurrentClient)
				yield return new WaitForSeconds (0.1f);
			else break;
		}
		if(!MGUI.CurTable.IsLockedByCurrentClient) { 
			ReportCannotLockTable ();
		} else {
			// The checkout screen gets the price read before Checkout runs.
			go_CheckOut.adapter.curPrice = MGUI.CurOrder.CheckoutPrice;
			bool success = MGUI.CurOrder.Checkout (print);
			yield return new WaitForSeconds (0.32f);
		
			if(success){
				MGUI.Toast (ToastType.Normal, 1, Localization.Get ("Tst-CheckOutDone"));
				// checkedOutToTable makes TryToHide take its full-hide branch.
				checkedOutToTable = true;
				TryToHide ();
				
				go_CheckOut.Show ();
			}
			else {
				MGUI.Toast (ToastType.Overide, 2, Localization.Get ("Tst-CheckOutFailed"));
			}
		}
	}
	
	
	///Kicked when having 2 phone
	public void CheckAfterKicked(){
		// Missing orders count as ID 0, so the view returns to the tables only when the table's
		// order differs from the one being edited.
		if(MGUI.CurOrder == null) return;
		ulong tableOrderId = 0;
		if(MGUI.CurTable != null && MGUI.CurTable.Order != null) tableOrderId = MGUI.CurTable.Order.ID;
		
		ulong curOrderId = 0;
		if(MGUI.CurOrder != null) curOrderId = MGUI.CurOrder.ID;
		
		if(tableOrderId != curOrderId){
			Debug.LogError ("B");
			MGUI.BackUntilTable = true;
			MGUI.UIGoBack ();
			MGUI.Toast (ToastType.Normal, 3, Localization.Get ("Tst-OrderWasChanged"));
		}
	}
	
	public void ViewOrderSum(){
		// An empty order does nothing, and a stale order gets the refresh prompt. Unsaved changes
		// open a prompt whose button calls SaveToShowSum by name; otherwise the lock is requested
		// and the summary opens.
		if(adapter.curChildAdapters.Count == 0) {
			return; 
		}
		if(CheckOrderHasChangedSince()) { 
			return;
		}
			
		if(changed){
			MGUI.Prompt (true, "Lưu Order?", layoutL.lbTopPrice.text.Replace("    [pop]",String.Empty), new string[]{"Lưu"}, new MonoBehaviour[]{this}, new string[]{"SaveToShowSum"});
		} else {
			TryLockingTable ();
			StartCoroutine (IEnumViewOrderSum ());
		}
	}
	IEnumerator IEnumViewOrderSum(){ 
		loadingIndicator.SetActive (true);
		ContentGr.SetActive (false);
		trans.GrOtherObjTop.SetActive (false);
		trans.GrOtherObjBot.SetActive (false);
		
		for(int i =0; i<99; i++){
			if(!MGUI.CurTable.IsLockedByCurrentClient)
				yield return new WaitForSeconds (0.1f);
			else break;
		}
		if(!MGUI.CurTable.IsLockedByCurrentClient) { 
			ReportCannotLockTable ();
		} else {
			if(MGUI.CurOrder == null && MGUI.CurTable != null && MGUI.CurTable.Order != null) MGUI.CurOrder = MGUI.CurTable.Order;
			
			if(MGUI.CurOrder == null) { ReportCannotLockTable (); yield break; }
			
			MGUI.UIState = GUIState.ViewOrderSum;
			ExtendTimeToBackToTableView ();
			// A floating or docked panel moves to the matching summary state; laststt keeps that
			// choice when the panel is already in a summary state.
			if(stt == Stt.Float || laststt == Stt.SumFloat){
				stt = Stt.SumFloat;
			}
			else if (stt == Stt.Dock || laststt == Stt.SumDock){
				stt = Stt.SumDock;
			}
			trans.FindTarget_SUM ();
			trans.StartOtherMovement ();
		}
	}
	/// <summary>
	/// A locked order keeps its summary open. Closing releases the table lock and returns the panel
	/// to dock or float.
	/// </summary>
	public void CloseOrderSum () {
		if(locked) return;
		ExtendTimeToBackToTableView ();
		if(MGUI.CurTable != null) { Coffee.Business.Table.UnlockASync (MGUI.CurTable); }		
		MGUI.UIStatesList.Remove (GUIState.ViewOrderSum);
		if(hasMenu || laststt == Stt.Dock){
			stt = Stt.Dock;
			trans.FindTarget_DOCK ();
		}
		else {
			trans.FindTarget_FLOAT (true);
		}
		trans.StartOtherMovement ();
	}
	
	/// <summary>
	/// When delay is true, the source position and size are stored and the fly animation starts.
	/// </summary>
	public void AddItem(MenuItem gMenuItem, decimal weight,
					Vector3 posOrg, int sizeOrg, bool delay = true)
	{
		if(!MCheck.Permission (StaffPermissions.AddOrderedItems)) return;
		if(delay){
			menuItemPos = posOrg;
			menuItemSize = sizeOrg;
			transMenuItem.FindTargetTransform ();
			transMenuItem.StartShowing();
		}
		
		bool added = true;

		ulong miId = gMenuItem.ID;
		
		for(int i=0; i<layoutL.Cells.Count; i++)
		{
			Adapter_TableOrdersCell ct = (Adapter_TableOrdersCell)layoutL.Cells[i].Adapter;
			// A tap merges into an existing cell only if it is weight 1, the same menu item, and a
			// plain unsaved cell with no note, fee or discount. Example: two taps on the same item
			// at weight 1 give one cell with Quan 2.
			if(weight == 1 && ct.MIID == miId 
				&& ct.orderedItems.Count == 0 && string.IsNullOrEmpty(ct.NoteText)
				&& (ct.Disc == null || ct.Disc.IsEmpty) 
				&& (ct.Fee == null || ct.Fee.IsEmpty)
				)	
			{
				added = false;
				ct.Quan ++;
				GO_TableOrdersCell ctG = (GO_TableOrdersCell)layoutL.Cells[i];
				ctG.unSaved = true;
				ctG.layoutC.UpdateText ();
				ToastAddItem (ct.Quan, ct.Name, delay);
				break;
			}
		}
		if(added)
		{
			changed = true;
			Adapter_TableOrdersCell newCt = new Adapter_TableOrdersCell(gMenuItem);
			newCt.Scale = weight;
			GO_TableOrdersCell cto = NGUITools.AddChild (layoutL.CellParent, layoutL.CellPrefab)
															.GetComponent<GO_TableOrdersCell>();
			cto.Init ();
			cto.Adapter = cto.adapter = newCt;
			adapter.curChildAdapters.Add (newCt);
			// The cell goes at the front of the layout's cells but at the end of the adapter list.
			layoutL.Cells.Insert (0,cto);
			cto.unSaved = true; ToastAddItem (newCt.Quan, newCt.Name, delay);
			
			// Without the fly animation, the new cell is revealed at once.
			if(!delay)
			MakeNewlyAddedItemVisible ();
		}
		MarkChanged (true);
	}
	public GO_TableOrdersCell AddAdapter(Adapter_TableOrdersCell gAdapterTOCell)
	{
		GO_TableOrdersCell cto = NGUITools.AddChild (layoutL.CellParent, layoutL.CellPrefab)
															.GetComponent<GO_TableOrdersCell>();
		cto.Init ();
		cto.Adapter = cto.adapter = gAdapterTOCell;
		cto.unSaved = true;
		adapter.curChildAdapters.Add (gAdapterTOCell);
		layoutL.Cells.Insert (0,cto);
		// Several quick additions schedule one reveal, delayed by the transition duration.
		if(!IsInvoking ("MakeNewlyAddedItemVisible"))
			Invoke ("MakeNewlyAddedItemVisible", SettingExe_AnimSpeed.TransDuration);
		return cto;
	}
	
	public void MakeNewlyAddedItemVisible(){
		// A floating panel shorter than 890 expands to show the new cell; a taller one re-runs the
		// shown transition without spawning extra cells.
		if(stt == Stt.Float)
		{
			MakeMenuVisible ();
			layoutL.NeededCellCount = adapter.curChildAdapters.Count;
			if(trans.Size.y < 890f) {
				trans.FindTarget_EXPAND ();
				trans.StartOtherMovement ();
				return;
			} else {
				layoutL.DontSpawnNewCells = true;
				vState = ViewState.Showing; DoneWaitTransition ();
			}
		}
		else
		{
			layoutL.DontSpawnNewCells = true;
			if(stt != Stt.Mini)
				LayOuting ();
		}
	}
	
	void ToastAddItem(int quan, string name, bool delay){
		// The toast appears only for animated additions on narrow screens.
		if(!delay || MGUI.WideScreen) return;
		MGUI.Toast (ToastType.Overide, 1, quan+"x "+name);
	}
	
	internal void MarkChanged(bool gChanged){
		changed = gChanged;
		// While an item editor is open, one re-layout is scheduled after the transition duration
		// instead of one per change.
		if(MGUI.UIState == GUIState.EditorItem)
			if(!IsInvoking ("DoneWaitTransition")){
			vState = ViewState.Showing;
			layoutL.DontSpawnNewCells = true;
			Invoke ("DoneWaitTransition", SettingExe_AnimSpeed.TransDuration);
		}
		MakeMenuVisible ();
		if(stt != Stt.Mini)
		layoutL.UpdateVisual ();
	}
	
	//------------
	void TryLockingTable(){ if(MGUI.CurTable != null) Table.LockASync (MGUI.CurTable); }
	void ReportCannotLockTable(){
		ContentGr.SetActive (true);
		trans.GrOtherObjTop.SetActive (true);
		trans.GrOtherObjBot.SetActive (true);
		loadingIndicator.SetActive (false);
		MGUI.Prompt (Localization.Get ("CantDo"), Localization.Get ("str-TableLockedByOther"));
	}
	
	
	/// <summary>
	/// CheckOrderHasChangedSince reads MGUI.CurTable.Order, so a table must be set. The codes are:
	/// 1 an order appeared, 2 it vanished, 3 or 4 the bound timestamp and the table's order
	/// disagree, 5 the current order was updated after binding.
	/// </summary>
	bool CheckOrderHasChangedSince(){
		int da = 0;
		
		if(MGUI.CurOrder == null && MGUI.CurTable.Order != null) da = 1;
		else if(MGUI.CurOrder != null && MGUI.CurTable.Order == null) da = 2;
		else  
		{
			if(MGUI.CurTable.Order != null && adapter.curOrderLastUpdate == null) {da=3;}
			else if(MGUI.CurTable.Order == null && adapter.curOrderLastUpdate != null) {da=4;}
			else if(MGUI.CurOrder != null && adapter.curOrderLastUpdate != null){ 
				if(adapter.curOrderLastUpdate < MGUI.CurOrder.LastUpdate) da = 5;
			}
		}
		if(da > 0) {
			Debug.LogWarning ("OrderHasChangedSince "+da);
			
			ContentGr.SetActive (true);
			trans.GrOtherObjTop.SetActive (true);
			trans.GrOtherObjBot.SetActive (true);
			loadingIndicator.SetActive (false);
			// The OK button calls ReFreshOrder by name.
			MGUI.Prompt (false, Localization.Get ("str-Warning"), Localization.Get ("str-OrderHasChanged"), new string[]{"OK"}, new MonoBehaviour[]{this}, new string[]{"ReFreshOrder"});
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Discards local edits and rebinds. If the table no longer has an order, the panel acts as if
	/// checked out and hides completely.
	/// </summary>
	public void ReFreshOrder() {
		refreshing = true;
		changed = false;///Resetting
		adapter.ReSet ();
		layoutL.ReSet ();
		
		if(adapter.order == null && MGUI.CurTable != null && MGUI.CurTable.Order != null)
			adapter.order = MGUI.CurOrder = MGUI.CurTable.Order;
		
		if(MGUI.CurTable == null || MGUI.CurTable.Order == null){
			checkedOutToTable = true;
			TryToHide ();
		}
		else { 
			adapter.alreadyBoundData = false;
			adapter.BindData ();
			adapter.UpdateTotalPrice ();
			layoutL.DontSpawnNewCells = false;
			Trans.FindTargetTransform ();
			vState = ViewState.Showing;
			trans.StartShowing ();
		}
	}
	
	public void LockUnLockOrder(){
		// Unlocking goes through the go_OrderUnLock dialog; locking happens immediately.
		if(locked) go_OrderUnLock.Show ();
		else {
			ExtendTimeToBackToTableView ();
			locked = !locked;
			layoutL.UpdateVisual_LockOrder ();
		}
	}

	bool frozen, transWasActive, contentWasActive;
	/// <summary>
	/// Freezes the panel under an overlay such as the staff picker: its transition group and
	/// content are set to visible or not, and UnFreze puts back what they were before the first
	/// Freze since the order opened. The idle timer restarts on UnFreze, so the order does not
	/// close the moment the overlay goes.
	/// </summary>
	public void Freze(bool visible){
		if(Trans == null) return;
		// Only the first Freze saves the active states, so repeated calls cannot overwrite the
		// originals.
		if(!frozen){ frozen = true; transWasActive = Trans.GrTransObj.activeSelf; contentWasActive = ContentGr.activeSelf; }
		Trans.GrTransObj.SetActive(visible); ContentGr.SetActive(visible);
	}
	public void UnFreze(){
		if(!frozen) return;
		frozen = false;
		Trans.GrTransObj.SetActive(transWasActive); ContentGr.SetActive(contentWasActive);
		if(TimeToBackToTableView > 0) ExtendTimeToBackToTableView();
	}

	public void CallNumber(){
		// The adapter's olPhone is appended to a tel: URL and opened through the platform.
		Application.OpenURL("tel:" + adapter.olPhone);
	}
	
	public void OnlineAccept(){
		MGUI.Toast (ToastType.Overide, 1, Localization.Get ("OnlineAccepting"));
		StartCoroutine (IEnumOnlineAccept());
	}
	/// <summary>
	/// The wait runs before the blocking Accept call. On success the view returns to the tables; on
	/// failure the panel is restored for another try.
	/// </summary>
	IEnumerator IEnumOnlineAccept(){
		loadingIndicator.SetActive (true);
		ContentGr.SetActive (false);
		trans.GrOtherObjTop.SetActive (false);
		trans.GrOtherObjBot.SetActive (false);
		yield return new WaitForSeconds (0.32f);
		bool success = MGUI.CurOrder.Accept ();
		if(success){
			MGUI.Toast (ToastType.Normal, 1, Localization.Get ("OnlineAcceptSuccess"));
			MGUI.BackUntilTable = true;
			MGUI.UIGoBack ();
		}
		else {
			MGUI.Toast (ToastType.Overide, 2, Localization.Get ("OnlineAcceptFailed"));
			loadingIndicator.SetActive (false);
			ContentGr.SetActive (true);
			trans.GrOtherObjTop.SetActive (true);
			trans.GrOtherObjBot.SetActive (true);
		}
	}
	public void OnlineCancel(){
		MGUI.Toast (ToastType.Overide, 1, Localization.Get ("OnlineCanceling"));
		StartCoroutine (IEnumOnlineCancel ());
	}
	/// <summary>
	/// Same pattern as accepting, with Cancel on the current order.
	/// </summary>
	IEnumerator IEnumOnlineCancel(){ 
		loadingIndicator.SetActive (true);
		ContentGr.SetActive (false);
		trans.GrOtherObjTop.SetActive (false);
		trans.GrOtherObjBot.SetActive (false);
		yield return new WaitForSeconds (0.32f);
		bool success = MGUI.CurOrder.Cancel ();
		if(success){
			MGUI.Toast (ToastType.Normal, 1, Localization.Get ("OnlineCancelSuccess"));
			MGUI.BackUntilTable = true;
			MGUI.UIGoBack ();
		}
		else {
			MGUI.Toast (ToastType.Overide, 2, Localization.Get ("OnlineCancelFailed"));
			loadingIndicator.SetActive (false);
			ContentGr.SetActive (true);
			trans.GrOtherObjTop.SetActive (true);
			trans.GrOtherObjBot.SetActive (true);
		}
	}
	public void OnlineDeliver(){
		MGUI.Toast (ToastType.Overide, 1, Localization.Get ("OnlineDelivering"));
		StartCoroutine (IEnumOnlineDeliver());
	}
	/// <summary>
	/// Same pattern as accepting, with Delivery on the current order.
	/// </summary>
	IEnumerator IEnumOnlineDeliver(){
		loadingIndicator.SetActive (true);
		ContentGr.SetActive (false);
		trans.GrOtherObjTop.SetActive (false);
		trans.GrOtherObjBot.SetActive (false);
		yield return new WaitForSeconds (0.32f);
		bool success = MGUI.CurOrder.Delivery ();
		if(success){
			MGUI.Toast (ToastType.Normal, 1, Localization.Get ("OnlineDeliverSuccess"));
			MGUI.BackUntilTable = true;
			MGUI.UIGoBack ();
		}
		else {
			MGUI.Toast (ToastType.Overide, 2, Localization.Get ("OnlineDeliverFailed"));
			loadingIndicator.SetActive (false);
			ContentGr.SetActive (true);
			trans.GrOtherObjTop.SetActive (true);
			trans.GrOtherObjBot.SetActive (true);
		}
	}
	
	/// <summary>
	/// AddItem records these before transMenuItem finds its target and starts showing.
	/// </summary>
	internal Vector3 menuItemPos;
	internal int menuItemSize;
}
