/*
 * A cell for one summed line of a finished order: on init it links its layout to itself. Its
 * adapter holds the ordered-item data, takes its display name from that data, and carries a
 * quantity that starts at 1.
 */
using UnityEngine;

using S = Coffee.Business;
using Data = Coffee.Data;
using System;

public class GO_FinishedOrderSumsCell : GraphicalObject
{
	public Adapter_FinishedOrderSumsCell adapter;
	public Layout_FinishedOrderSumsCell layoutC;
	
	protected override void OnInit()
	{
		this.Layout = layoutC;
		layoutC.GO = layoutC.go = this;
	}
}

[Serializable]
public class Adapter_FinishedOrderSumsCell : Adapter
{
	internal GO_FinishedOrderSumsCell go;
	public Data.OrderedItemData orderedItemData;
	/// <summary>
	/// Multiplied by the item price to give the line total shown by the layout.
	/// </summary>
	public int quan = 1;

	public Adapter_FinishedOrderSumsCell(Data.OrderedItemData gOrderedItemData)
	{
		orderedItemData = gOrderedItemData;
		Name = orderedItemData.Name;
	}

}
