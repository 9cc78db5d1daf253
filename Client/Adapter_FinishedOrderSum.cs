/*
 * Groups the items of the chosen finished order by menu item ID into one child adapter per
 * distinct item, counting repeats in quan, and then tells the list layout how many cells it needs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Coffee.Data;

[Serializable]
public class Adapter_FinishedOrderSum : Adapter
{
	internal GO_FinishedOrderSum go;
	
	public List<Adapter_FinishedOrderSumsCell> curChildAdapters = new List<Adapter_FinishedOrderSumsCell> ();
	
	protected override void OnBindData ()
	{
		curChildAdapters.Clear ();
		
		var dicOSC = new Dictionary<ulong, Adapter_FinishedOrderSumsCell> ();
		
		var items = go.goFinishedDatesOrders.chosenFOCell.adapter.foData.Items;
		for (int n = 0; n < items.Length; n++)
		{
			// For example, items with IDs 5, 7, 5 give two cells in first-seen order, and the cell
			// for 5 has quan raised once for the repeat.
			if (dicOSC.ContainsKey (items [n].MenuItemID))
				dicOSC [items [n].MenuItemID].quan++;
			else
			{
				var osc = new Adapter_FinishedOrderSumsCell (items [n]);
				curChildAdapters.Add (osc);
				dicOSC [items [n].MenuItemID] = osc;
			}
		}
		
		go.layoutL.NeededCellCount = curChildAdapters.Count;
	}
	
    protected override void OnReSet()
	{
		curChildAdapters.Clear ();
	}
}
