/*
 * Fills one child cell adapter per grid slot (columns × rows) with either finished-order days or
 * the finished orders of the chosen day, depending on MGUI.UIState. It also stores the totals and
 * the last bound position that the layout uses for its page labels.
 */
using UnityEngine;
using System;
using Coffee.Business;
using Coffee.Data;

[Serializable]
public class Adapter_FinishedDatesOrders : Adapter {
    internal GO_FinishedDatesOrders go;
	public int offsetDA; // DA = DayorderArea
	public int offsetFO; // FO = FinishedOrders
	public int totalDA = 0; // DA = DayorderArea
	public int totalFO = 0; // FO = FinishedOrders

	public System.Collections.Generic.List<Adapter_FinishedDatesOrdersCell> curChildAdapters = new System.Collections.Generic.List<Adapter_FinishedDatesOrdersCell>();
	
	protected override void OnBindData() {
		// The child adapters are created only once. OnReSet clears them, so the next bind rebuilds
		// them.
		if (curChildAdapters.Count == 0) 
		{
			for (int i = 0; i < go.layoutGF.SplitCount.x * go.layoutGF.SplitCount.y; i++) 
			{
				curChildAdapters.Add (new Adapter_FinishedDatesOrdersCell ());
			}
		}
		if(MGUI.UIState == GUIState.ViewFODates)
		{
			// Zero means "not set yet". The first slot past the end of the day list records
			// offsetDA + i, and if every slot got a day, the end is offsetDA + slot count. For
			// example, offset 0 with 3 days and 4 slots gives 3.
			go.layoutGF.lastBoundAdapterDA = 0;
			var allDays = FinishedOrder.AllDays;
			totalDA = allDays.Length;
			for (int i = 0; i < curChildAdapters.Count; i++) 
			{
				if(offsetDA + i < allDays.Length)
					curChildAdapters[i].daData = MT.CorrectTime(allDays[offsetDA + i]);
				else if(go.layoutGF.lastBoundAdapterDA == 0)
					go.layoutGF.lastBoundAdapterDA = offsetDA + i;
			}
			if(go.layoutGF.lastBoundAdapterDA == 0)
				go.layoutGF.lastBoundAdapterDA = offsetDA + curChildAdapters.Count;
		}
		else if(MGUI.UIState == GUIState.ViewFO)
		{
			go.layoutGF.lastBoundAdapterFO = 0;
			int defFO = Mathf.RoundToInt(go.layoutGF.SplitCount.x * go.layoutGF.SplitCount.y);
			// Slots beyond the returned orders get a null foData. totalFO counts all orders of the
			// chosen day.
			var FOs = FinishedOrder.Get(go.chosenDACell.adapter.daData.Value, defFO, offsetFO);
			totalFO = FinishedOrder.Count(go.chosenDACell.adapter.daData.Value);
			for (int i = 0; i < curChildAdapters.Count; i++) 
			{
				if(i < FOs.Length)
					curChildAdapters[i].foData = FOs[i];
				else if(go.layoutGF.lastBoundAdapterFO == 0)
				{
					curChildAdapters[i].foData = null;
					go.layoutGF.lastBoundAdapterFO = offsetFO + i;
				}
				else
					curChildAdapters[i].foData = null;
			}
			if(go.layoutGF.lastBoundAdapterFO == 0)
				go.layoutGF.lastBoundAdapterFO = offsetFO + curChildAdapters.Count;
		}
	}
	
	protected override void OnReSet() 
	{
		curChildAdapters.Clear ();
	}
}
