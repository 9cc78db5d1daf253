/*
 * Turns the current table and order from MGUI.CurTable and MGUI.CurOrder into view state: status
 * flags, title and detail strings, and one Adapter_TableOrdersCell per displayed row. OnBindData
 * fills all of this once, and only OnReSet clears the guard so it can run again. Online orders are
 * read from a newline-separated note; other orders take the table name and group. UpdateTotalPrice
 * runs the cells back the other way, building update and add lists so the order can be priced
 * while it is being edited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Coffee.Business;
using Coffee.Data;

[System.Serializable]
public class Adapter_TableOrder : Adapter
{
	internal GO_TableOrder go;

	public Table table;
	public Order order;
	public Price curPrice;
	public bool IsOnline;
	public bool IsAccepted;
	public bool IsDelivering;
	public bool IsWaiting;

	internal bool alreadyBoundData;
	internal DateTime? curOrderLastUpdate;
	internal string Detail = string.Empty;
	internal string Title = string.Empty;
	internal string OLDetail = string.Empty;
	internal string OLTitle = string.Empty;
	internal string olPatron = string.Empty;
	internal string olPhone = string.Empty;
	internal string olAddress = string.Empty;
	internal string olTime = string.Empty;
	internal string olDist = string.Empty;
	
	public List<Adapter_TableOrdersCell> curChildAdapters = new List<Adapter_TableOrdersCell>();
	
	public Adapter_TableOrder() { }

	
	protected override void OnBindData()
	{
		// A second bind is skipped until OnReSet clears this flag, so the cell list is not rebuilt
		// on every layout pass.
		if (alreadyBoundData)
		{
			return;
		}
		alreadyBoundData = true;
		
		curChildAdapters.Clear();
		table = MGUI.CurTable;
		order = MGUI.CurOrder;

		if (table == null)
		{
			return;
		}
			
		IsOnline = table.IsOnline;

		// The layout later reads this flag to choose between grouped and ungrouped cells.
		go.TrashTable = table.ID == MGUI.TrashTableID;

		if (IsOnline && order != null)
		{
			// The branch is already chosen from the table's online flag, so the order's own flags
			// only change what the layout shows afterwards.
			IsOnline = order.IsOnline;
			IsAccepted = order.IsAccepted;
			IsDelivering = order.IsDelivering;
			IsWaiting = order.IsWaiting;

			var temp = order.NoteText.Split(new char[] { '\n' });
			// A note with fewer than five lines leaves the ol fields as they were.
			if (temp.Length >= 5)
			{
				olPatron = temp[0];
				olPhone = MT.PhoneNumberSplit(temp[1]);
				olAddress = temp[2];
				// Drops the last 11 characters and the first 11 characters of the fourth line,
				// joined by a space. A 21-character line gives its first 10 characters, a space,
				// then its last 10. The line must be at least 11 characters long.
				olTime = temp[3].Substring(0, temp[3].Length - 11) + " " + temp[3].Substring(11);
				olDist = temp[4];
			}
			var tempAdd = olAddress.Split(new char[] { ',' });
			olAddress = (tempAdd.Length > 0) ? tempAdd[0] : string.Empty;
			// Keeps the first comma part and the middle parts, dropping the last two. "a,b,c,d,e"
			// becomes "a,b,c", and three or fewer parts leave only the first.
			for (int i = 1; i < tempAdd.Length - 2; i++)
			{
				olAddress += "," + tempAdd[i];
			}
			OLTitle = olPhone.LbColor(MC.JalmezaOrange) + "\n[sup]" + olTime;
			OLDetail = olPatron.LbColor(MC.JalmezaOrange) + "\n" + olAddress;
		}
		else if (!IsOnline && order != null)
		{
			Title = (table.ID != MGUI.TrashTableID) ? table.DisplayName : Localization.Get("TrashTable") + "\n";
			Detail = (table.ID != MGUI.TrashTableID) ? ((table.Group != null) ? go.adapter.table.Group.Name : string.Empty) + "\n" + order.ID : "\n\n";
		}

		if (order == null)
		{
			return;
		}

		curOrderLastUpdate = order.LastUpdate;

		if (!go.TrashTable)
		{
			Dictionary<string, Adapter_TableOrdersCell> newCells = new Dictionary<string, Adapter_TableOrdersCell>();
			foreach (var item in table.Order.Items)
			{
				// Items with the same menu item, fee, discount and note share one cell. Quan
				// counts them and orderedItems keeps each one.
				string sameItemKey = item.MenuItemID + "_" + item.ExtraFee + "_" + item.Discount + "_" + item.NoteText;
				if (newCells.ContainsKey(sameItemKey))
				{
					newCells[sameItemKey].Quan++;
					newCells[sameItemKey].orderedItems.Add(item);
				}
				else
				{
					var ctc = new Adapter_TableOrdersCell(item, false);
					curChildAdapters.Add(ctc);
					newCells[sameItemKey] = ctc;
				}
			}
		}
		else
		{
			// On the trash table every item gets its own cell, sorted by CompareItemLastUpdate.
			foreach (var item in table.Order.Items)
			{
				curChildAdapters.Add(new Adapter_TableOrdersCell(item, true));
			}

			if (curChildAdapters.Count > 0)
			{
				curChildAdapters.Sort(CompareItemLastUpdate);
			}
		}

		// The layout builds this many cell objects and binds them by index to curChildAdapters.
		go.layoutL.NeededCellCount = curChildAdapters.Count;
	}

	/// <summary>
	/// Sorts newest first by the first ordered item's LastUpdate, so each cell must hold at least
	/// one item.
	/// </summary>
	private static int CompareItemLastUpdate(Adapter_TableOrdersCell l, Adapter_TableOrdersCell r)
	{
		if (l.orderedItems[0].LastUpdate > r.orderedItems[0].LastUpdate)
		{
			return -1;
		}
		if (l.orderedItems[0].LastUpdate < r.orderedItems[0].LastUpdate)
		{
			return 1;
		}
		return 0;
	}

	protected override void OnReSet()
	{
		alreadyBoundData = IsOnline = IsAccepted = IsDelivering = IsWaiting = false;

		curChildAdapters.Clear();
		table = null;
		order = null;
		curPrice = null;
		curOrderLastUpdate = null;
		Title = Detail = OLTitle = OLDetail = string.Empty;
	}


	public void UpdateTotalPrice()
	{
		if (go.changed)
		{
			var updates = new List<OrderedItemUpdateData>();
			var adds = new List<OrderingItem>();
			for (int i = 0; i < curChildAdapters.Count; i++)
			{
				// The first orderedItems.Count units of a cell are sent as updates to existing
				// items, and the rest as new items. Quan 3 with 2 items gives 2 updates and 1 add.
				// Items beyond Quan go into neither list.
				for (int j = 0; j < curChildAdapters[i].Quan; j++)
				{
					if (j < curChildAdapters[i].orderedItems.Count)
					{
						updates.Add(new OrderedItemUpdateData(curChildAdapters[i].orderedItems[j], curChildAdapters[i].Fee, curChildAdapters[i].Disc));
					}
					else
					{
						adds.Add(OrderingItem.Create(curChildAdapters[i].MIID, curChildAdapters[i].Fee, curChildAdapters[i].Disc, curChildAdapters[i].Scale, string.Empty));
					}
				}
			}
			
			curPrice = Order.GetEstimatedCheckoutPrice(MGUI.CurOrder, updates.ToArray(), adds.ToArray());
		}
		else if (MGUI.CurOrder != null)
		{
			// With no edits, the stored checkout price is used. With no current order, curPrice
			// keeps its value.
			curPrice = MGUI.CurOrder.CheckoutPrice;
		}
	}
}
