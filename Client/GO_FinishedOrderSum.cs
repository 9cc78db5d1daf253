/*
 * Shows the item summary of the finished order picked in GO_FinishedDatesOrders, wiring its
 * adapter, layout and transition to itself on init. Showing sets the UI state and starts faded
 * out. Hiding hands control back to the finished orders view. Content is deactivated only after
 * the hide transition ends.
 */
using UnityEngine;
using Coffee.Business;
using Coffee.Data;

public class GO_FinishedOrderSum : GraphicalObject
{
	// Reactive
	public GO_FinishedDatesOrders goFinishedDatesOrders;
	// GO_FinishedOrderSum specifics
	public Adapter_FinishedOrderSum adapter;
	public Layout_FinishedOrderSum layoutL;
	public Trans_FinishedOrderSum trans;
	
	protected override void OnInit ()
	{
		Adapter = adapter;
		adapter.GO = adapter.go = this;
		Layout = layoutL;
		layoutL.GO = layoutL.go = this;
		Trans = trans;
		trans.GO = trans.go = this;
		
		// Starts invisible and inactive; OnShow reactivates the content and OnTurnVisible restores
		// the alpha.
		Rect.alpha = 0f;
		Trans.GrTransObj.SetActive (false);
		ContentGr.SetActive (false);
	}
	
	protected override void OnShow ()
	{
		MGUI.UIState = GUIState.ViewFOSum;
		ContentGr.SetActive (true);
		Trans.FindTargetTransform ();
		Rect.alpha = 0f;
	}
	
	protected override void OnHide ()
	{
		goFinishedDatesOrders.BackToFOFromFOSum ();
	}
	
	protected override void OnDoneWaitTransition ()
	{
		if (vState == ViewState.Hidden)
		{
			Trans.GrTransObj.SetActive (false);
			ContentGr.SetActive (false);
		}
	}
    
	protected override void OnTurnVisible ()
	{
		Rect.alpha = 1f;
	}
	
	#region Button Exe
	public void RePrint ()
	{
		// Reprints the chosen order and toasts the outcome; a failure uses an overriding toast
		// lasting 2 rather than 1.
		if (goFinishedDatesOrders.chosenFOCell.adapter.foData.Reprint ())
			MGUI.Toast (ToastType.Normal, 1f, Localization.Get ("Tst-PrintDone"));
		else
			MGUI.Toast (ToastType.Overide, 2f, Localization.Get ("Tst-PrintFailed"));
	}
	#endregion
}
