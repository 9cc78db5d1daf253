/*
 * A list cell for finished orders that links itself with its layout and adapter on init. A click
 * asks the parent view to show the orders of a date in ViewFODates, or the sums of an order in
 * ViewFO; in any other UI state the click does nothing.
 */
using UnityEngine;

using S = Coffee.Business;
using System;

public class GO_FinishedDatesOrdersCell : GraphicalObject
{
	public GO_FinishedDatesOrders goFinishedDatesOrders;
	public Adapter_FinishedDatesOrdersCell adapter;
	public Layout_FinishedDatesOrdersCell layoutC;
	protected override void OnInit()
	{
		layoutC.GO = layoutC.go = this;
		this.Layout = layoutC;
		
		adapter.GO = adapter.go = this;
		this.Adapter = adapter;
	}
	
	public void OnClick()
	{
		if(MGUI.UIState == GUIState.ViewFODates)
			goFinishedDatesOrders.ShowFO(this); 
		else if(MGUI.UIState == GUIState.ViewFO)
			goFinishedDatesOrders.ShowFOSum(this); 
	}
}




[Serializable]
public class Adapter_FinishedDatesOrdersCell : Adapter
{
	internal GO_FinishedDatesOrdersCell go;
	/// <summary>
	/// The layout reads daData in date mode and foData in order mode, and hides the cell when the
	/// value for the current mode is null.
	/// </summary>
	internal DateTime? daData;
	internal S.FinishedOrder foData;
}
