/*
 * Drives a two-level view: a grid of finished-order days and, once a day is picked, a grid of that
 * day's finished orders, plus a summary panel for a single order. OnInit points the adapter,
 * layout and both transitions back at this object, and MGUI.UIState records which level is showing
 * so the adapter and layout pick the matching branch. Order pages turn with a flip run from Update
 * in two halves around the bgFO sprite. StartFlipping starts the growing half, ReDrawAndFlipBack
 * moves offsetFO by one page, rebinds and relays out, and the shrinking half ends in DoneFlipping.
 */
using UnityEngine;
using Coffee.Business;
using Coffee.Data;

public class GO_FinishedDatesOrders : GraphicalObject {
	public GO_FinishedOrderSum goFinishedOrderSum;
	public GO_Action goAction;
	public Adapter_FinishedDatesOrders adapter;
	public Layout_FinishedDatesOrders layoutGF;
	public Trans_FinishedDatesOrders transDA;
	public Trans_FinishedDatesOrders transFO;
	public GameObject loadingObj;
	internal GO_FinishedDatesOrdersCell chosenDACell;
	internal GO_FinishedDatesOrdersCell chosenFOCell;

	/// <summary>
	/// transDA becomes the base Trans, while transFO is kept apart and driven directly by ShowFO
	/// and HideFO.
	/// </summary>
	protected override void OnInit() {
		adapter.GO = adapter.go = this;
		Adapter = adapter;
		layoutGF.GO = layoutGF.go = this;
		Layout = layoutGF;
		transDA.GO = transDA.go = this;
		Trans = transDA;
		transFO.GO = transFO.go = this;
		Rect.alpha = 0;
		Trans.GrTransObj.SetActive(false);
		transFO.GrTransObj.SetActive(false);
		ContentGr.SetActive(false);
	}
	/// <summary>
	/// Sets day view as the UI state for binding and UpdateVisual. The content stays at alpha 0
	/// with the loading object shown until OnTurnVisible.
	/// </summary>
	protected override void OnShow() {
		MGUI.UIState = GUIState.ViewFODates;
		goAction.ContentGr.SetActive(false);
		ContentGr.SetActive(true);
		Trans.FindTargetTransform();
		layoutGF.FindSplitCount();
		Rect.alpha = 0f;
		loadingObj.SetActive(true);
	}
	protected override void OnHide() {
		Rect.alpha = 0;
	}
	/// <summary>
	/// Ignored while a flip runs. It resets order paging to the first page and stores the chosen
	/// day cell, which the adapter's order branch and UpdateVisual read. It then starts transFO's
	/// show transition.
	/// </summary>
	public void ShowFO(GO_FinishedDatesOrdersCell gChosenDACell) {
		if (flipping)
			return;
		adapter.offsetFO = 0;
		chosenDACell = gChosenDACell;
		MGUI.UIState = GUIState.ViewFO;
		Rect.alpha = 0f;
		loadingObj.SetActive(true);
		transFO.FindTargetTransform();
		MT.VecScale(layoutGF.bgFO.transform, 1, 1f);
		layoutGF.bgFO.pivot = UIWidget.Pivot.Center;
		transFO.twPosFO.gameObject.SetActive(true);
		vState = ViewState.Showing;
		transFO.StartShowing();
	}
	/// <summary>
	/// Restores bgDA to white, because UpdateVisual copies bgFO's color into it in order view. It
	/// then runs transFO's hide transition from the Shown state.
	/// </summary>
	public void HideFO() {
		if (flipping)
			return;
		layoutGF.bgDA.color = Color.white;
		chosenDACell = null;
		Rect.alpha = 0;
		MT.VecScale(layoutGF.bgFO.transform, 1, 1f);
		layoutGF.bgFO.pivot = UIWidget.Pivot.Center;
		transFO.twPosFO.gameObject.SetActive(true);
		vState = ViewState.Shown;
		transFO.StartHiding();
	}
	/// <summary>
	/// BackToFOFromFOSum turns this content back on afterwards.
	/// </summary>
	public void ShowFOSum(GO_FinishedDatesOrdersCell gChosenFOCell)
	{
		if (flipping)
			return;
		chosenFOCell = gChosenFOCell;
		goFinishedOrderSum.Show();
		layoutGF.bgFO.gameObject.SetActive(false);
		ContentGr.SetActive(false);
	}
	/// <summary>
	/// Only when a hide transition ends are these graphics switched off and the action panel's
	/// content shown again, undoing OnShow.
	/// </summary>
	protected override void OnDoneWaitTransition() {
		if(vState == ViewState.Hidden)
		{
			Trans.GrTransObj.SetActive(false);
			ContentGr.SetActive(false);
			goAction.ContentGr.SetActive(true);
		}
	}
	protected override void OnTurnVisible() {
		Rect.alpha = 1f;
		loadingObj.SetActive(false);
	}
	/// <summary>
	/// There is no bounds check here. UpdateVisual hides the buttons at the first and last page.
	/// </summary>
	public void NextPage()
	{
		nextPage = true;
		StartFlipping ();
	}
	public void PrevPage()
	{
		nextPage = false;
		StartFlipping ();
	}
	/// <summary>
	/// flipping and flippingBack split the flip into a growing half and a shrinking half.
	/// redrawNextFrame and flipBackNextFrame each delay work by one Update call, so the rebind and
	/// relayout fall between the halves.
	/// </summary>
	internal bool flipping = false;
	internal bool flippingBack = false;
	internal bool redrawNextFrame = false;
	internal bool flipBackNextFrame = false;
	bool nextPage = true;
	public float flipSpeed = 0.01f;
	/// <summary>
	/// Runs only while Shown. The growing half calls MT.VecScaleAdd with deltaTime × flipSpeed
	/// until local x scale reaches 0.9, then queues the redraw. The shrinking half uses the
	/// negative step until x drops to 0.1.
	/// </summary>
	void Update()
	{
		if (vState != ViewState.Shown)
			return;
		if (flipBackNextFrame) {
			flipBackNextFrame = false;
			return;
		}
		if (redrawNextFrame) {
			ReDrawAndFlipBack ();
			return;
		}
		
		if (flipping) {
			if (!flippingBack)
			{
				if (layoutGF.bgFO.transform.localScale.x < 0.9f) {
					MT.VecScaleAdd (layoutGF.bgFO.transform, 1, Time.deltaTime * flipSpeed);
				} else {
					MT.VecScale (layoutGF.bgFO.transform, 1, 1f);
					flipping = false;
					redrawNextFrame = true;
				}
			} else {
				if (layoutGF.bgFO.transform.localScale.x > 0.1f) {
					MT.VecScaleAdd (layoutGF.bgFO.transform, 1, Time.deltaTime * -flipSpeed);
				} else {
					DoneFlipping ();
				}
			}
		}
	}
	/// <summary>
	/// Moves offsetFO by one page. For example, a 3 × 4 grid moves 12. The pivot is set opposite to
	/// StartFlipping's, and after rebinding, flippingBack makes Update run the shrinking half after
	/// skipping one frame.
	/// </summary>
	void ReDrawAndFlipBack()
	{
		redrawNextFrame = false;
		if (nextPage) {
			adapter.offsetFO += Mathf.RoundToInt (layoutGF.SplitCount.x * layoutGF.SplitCount.y);
		} else {
			adapter.offsetFO -= Mathf.RoundToInt (layoutGF.SplitCount.x * layoutGF.SplitCount.y);
		}
		layoutGF.bgFO.pivot = (nextPage ? UIWidget.Pivot.Left : UIWidget.Pivot.Right);
		flipping = true;
		adapter.BindData ();
		LayOuting ();
		flippingBack = true;
		flipBackNextFrame = true;
		MT.VecScale(layoutGF.bgFO.transform, 1, 1f);
	}
	/// <summary>
	/// The pivot and the ± half GridRect.width passed to MT.VecPos both follow the direction of the
	/// turn. Both pending flags are cleared, so a repeated call restarts the growing half.
	/// </summary>
	void StartFlipping() {
		layoutGF.bgFO.gameObject.SetActive (true);
		layoutGF.bgFO.pivot = (nextPage ? UIWidget.Pivot.Right : UIWidget.Pivot.Left);
		MT.VecPos(layoutGF.bgFO.transform, 1, nextPage ? layoutGF.GridRect.width * 0.5f : layoutGF.GridRect.width * -0.5f);
		
		MT.VecScale(layoutGF.bgFO.transform, 1, 0f);
		redrawNextFrame = false;
		flippingBack = false;
		flipping = true;
		loadingObj.SetActive (true);
	}
	/// <summary>
	/// UpdateVisual also hides bgFO whenever flipping is false.
	/// </summary>
	void DoneFlipping() {
		MT.VecScale(layoutGF.bgFO.transform, 1, 0f);
		flipping = false;
		layoutGF.bgFO.gameObject.SetActive (false);
	}
	/// <summary>
	/// Re-runs each cell's layout and the header labels, then shows the grid at full alpha.
	/// </summary>
	public void BackToDAFromFO() {
		chosenDACell = null;
		for (int i = 0; i < layoutGF.Cells.Count; i++) {
			layoutGF.Cells[i].Layout.DoLayout ();
		}
		layoutGF.UpdateVisual();
		Rect.alpha = 1f;
	}
	public void BackToFOFromFOSum() {
		chosenFOCell = null;
		ContentGr.SetActive(true);
	}
}
