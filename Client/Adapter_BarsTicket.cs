/*
 * Gathers the ordered items that make up one bar ticket and turns them into the data its view
 * draws. A ticket starts from one item through either constructor, and more items arrive through
 * AddItem. FinalizeTicket then runs in a fixed order: it finalizes each item, merges identical
 * items into counted rows, and derives the ticket's overall state from the per-item states. It
 * then fills in the table name, note, staff name and relative time text. RegisterUpdate needs the
 * go link to be set; it hands the ticket to the bar adapter and resets the ticket's highlight and
 * send timer.
 */
using UnityEngine;
using System.Collections.Generic;
using S = Coffee.Business;
using Data = Coffee.Data;
using Coffee.Common;
using System;

[Serializable]
public class Adapter_BarsTicket : Adapter
{
	/// <summary>
	/// Identity of the ticket: the first constructor derives it from the item, and the second takes
	/// it from the caller as is.
	/// </summary>
	internal long key;
	internal GO_BarsTicket go;
	/// <summary>
	/// Starts at -1 and is printed after "# " in the ticket title by Layout_BarsTicket.
	/// </summary>
	public int number = -1;
	public List<Adapter_BarsItem> adapter_Items = new List<Adapter_BarsItem>();
	public string note;
	public string staffName;
	public string timeText;
	public BarState bState;
	public DateTime lastUpDateTime;
	public DateTime creationTime = GlobalSettings.BeginOfTime;
	/// <summary>
	/// Pending state chosen by clicks; while it is not None, the layout draws it in place of
	/// bState.
	/// </summary>
	public BarState waitBState = BarState.None;
	public bool isOnlineOrder;
	public ulong TableID;

	/// <summary>
	/// Per-state item counts, reset to zero and recounted on every FindBarState call.
	/// </summary>
	public int itemNew;
	public int itemCancelled;
	public int itemProcessed;
	public int itemServed;
	public int itemUnKnown;
	public int itemFinished;

	public Adapter_BarsTicket(S.OrderedItem orderedItem)
	{
		adapter_Items.Add( new Adapter_BarsItem(orderedItem));
		// Key is ticks since BeginOfTime plus the table ID, so items created at the same moment
		// for the same table land on one ticket. A null Order counts as table 0.
		key = (orderedItem.CreationTime-GlobalSettings.BeginOfTime).Ticks + (long)(orderedItem.Order == null ? 0 : orderedItem.Order.TableID);
		creationTime = orderedItem.CreationTime;
		lastUpDateTime = orderedItem.LastUpdate;
		TableID = orderedItem.Order == null ? 0 : orderedItem.Order.TableID;
	}
	/// <summary>
	/// Takes the ticket key from the caller; the table ID comes from the item's order, or is 0 when
	/// the item has no order.
	/// </summary>
	public Adapter_BarsTicket(Adapter_BarsItem adapterItem, long gKey)
	{
		adapter_Items.Add(adapterItem);
		key = gKey;
		creationTime = adapterItem.orderedItem.CreationTime;
		lastUpDateTime = adapterItem.orderedItem.LastUpdate;
		TableID = adapterItem.orderedItem.Order == null ? 0 : adapterItem.orderedItem.Order.TableID;
	}
	public void AddItem(S.OrderedItem orderedItem)
	{
		adapter_Items.Add(new Adapter_BarsItem(orderedItem));
	}

	/// <summary>
	/// Each item is classified in priority order: TID 0 or the Deleted flag gives Cancelled, the
	/// Finished flag gives Finished, then IsServed gives Served and IsProccessing gives Processed.
	/// Any other item is only counted as new, and its own bState is left as it was.
	/// </summary>
	public BarState FindBarState()
	{
		itemNew = itemCancelled = itemProcessed = itemServed = itemUnKnown = itemFinished = 0;

		for(int i = 0; i < adapter_Items.Count; i++)
		{
			Data.OrderedItemStates state = S.OrderedItem.TryGetState(adapter_Items[i].OIID);
			// The state is a flag set, so Deleted is tested with a bitwise AND and can coexist
			// with other flags.
			if(adapter_Items[i].TID == 0 || ((int)state & (int)Data.OrderedItemStates.Deleted) > 0)
			{
				adapter_Items[i].bState = BarState.Cancelled;
				itemCancelled++;
			}
			else if(((int)state & (int)Data.OrderedItemStates.Finished) >  0)
			{
				adapter_Items[i].bState = BarState.Finished;
				itemFinished++;
			}
			else if(adapter_Items[i].orderedItem.IsServed)
			{
				adapter_Items[i].bState = BarState.Served;
				itemServed++;
			}
			else if(adapter_Items[i].orderedItem.IsProccessing)
			{
				adapter_Items[i].bState = BarState.Processed;
				itemProcessed++;
			}
			else
			{
				itemNew++;
			}
		}
		
		// The ticket takes the first state with a non-zero count in this order: Finished, New,
		// Processed, Served, UnKnown, otherwise Cancelled. For example, one new item and two
		// served items give New. An empty ticket ends up Cancelled.
		if(itemFinished > 0)
		{
			bState = BarState.Finished;
		}
		else if(itemNew > 0)
		{
			bState = BarState.New;
		}
		else if(itemProcessed > 0)
		{
			bState = BarState.Processed;
		}
		else if(itemServed > 0)
		{
			bState = BarState.Served;
		}
		else if(itemUnKnown > 0)
		{
			bState = BarState.UnKnown;
		}
		else // cancell is all
		{
			bState = BarState.Cancelled;
		}

		return bState;
	}
	/// <summary>
	/// CombineItems runs before FindBarState, so items are grouped by the bState each item already
	/// had when this call began.
	/// </summary>
	public void FinalizeTicket()
	{
		for(int i = 0; i < adapter_Items.Count; i++)
		{
			adapter_Items[i].FinalizeItem();
		}
		
		CombineItems();
		FindBarState();

		if(adapter_Items.Count > 0)
		{
			// The first item that has a non-null order supplies the table, note and staff; if no
			// item has an order, these fields keep their previous values.
			S.Order order = null;
			for(int i = 0; i < adapter_Items.Count; i++)
			{
				if(adapter_Items[i] != null && adapter_Items[i].orderedItem.Order != null)
				{
					order = adapter_Items[i].orderedItem.Order;
					break;
				}
			}
			if(order != null)
			{
				// Table ID 0 gets the localized trash-table label and is never treated as online.
				if(order.TableID == 0)
				{
					Name = Localization.Get("TrashTable");
					isOnlineOrder = false;
				}
				else
				{
					S.Table table = S.BusinessData<S.Table, Data.TableData>.Get(order.TableID);
					// When the table lookup fails, the name falls back to "#" plus the ID, for
					// example "#12".
					Name = table == null ? "#"+ order.TableID : table.Name;
					isOnlineOrder = table != null && table.IsOnline;
				}

				note = order.NoteText;
				if(isOnlineOrder && order.NoteText != null)
				{
					// Online notes are read as at least four newline-separated parts, with the
					// fourth shown as a distance in km; with fewer parts the note is shown as is.
					string[] notes = order.NoteText.Split(new char[]{'\n'});
					if(notes.Length >= 4)
						note = notes[0] + "\n" + notes[1] + "\n" + notes[2] + "\n(" + notes[3] + "km)";
				}
				
				S.Staff staff = order.LastStaff;
				staffName = staff == null ? "???" : staff.Name;
			}
		}

		// Age of the ticket from its corrected creation time. At 1 minute or less it reads "just
		// now". Under 60 minutes it shows rounded minutes, so 37.6 gives 38. Between 60 and 120 it
		// shows one hour. Over 120 it shows rounded hours, so 200 minutes gives 3. At exactly 60
		// or 120 no branch matches, and timeText keeps its previous value.
		TimeSpan deltaTime = DateTime.Now - MT.CorrectTime(creationTime);
		if(deltaTime.TotalMinutes <= 1)
		{
			timeText = Localization.Get("str-JustNow");	
		}
		else if(deltaTime.TotalMinutes < 60)
		{
			timeText = Mathf.RoundToInt((float)deltaTime.TotalMinutes) +  Localization.Get("str-MinutesAgo");	
		}
		else if(deltaTime.TotalMinutes > 60 && deltaTime.TotalMinutes < 120)
		{
			timeText = Localization.Get("str-1HourAgo");	
		}
		else if(deltaTime.TotalMinutes > 120)
		{
			timeText = Mathf.RoundToInt((float)deltaTime.TotalHours) + Localization.Get("str-HoursAgo");
		}
	}
	/// <summary>
	/// Groups items by a string key of MIID, note and bState. The first item in each group gets
	/// quan equal to the group size, and the rest get 0. For example, three Processed items with
	/// the same MIID and note give quans 3, 0, 0. The layout only creates rows where quan is at
	/// least 1.
	/// </summary>
	void CombineItems()
	{
		Dictionary<string, List<Adapter_BarsItem>> ItemsWithSameMIIDNote = new Dictionary<string, List<Adapter_BarsItem>>();
		
		for(int i = 0; i < adapter_Items.Count; i++)
		{
			Adapter_BarsItem item = adapter_Items[i];
			// The quantity is cleared first, so every item is given a fresh count in the pass
			// below.
			item.quan = 0;
			string key = ""+ item.MIID + "_" + item.note + "_" + item.bState;

			if(!ItemsWithSameMIIDNote.ContainsKey(key))
			{
				ItemsWithSameMIIDNote[key] = new List<Adapter_BarsItem>();
			}

			ItemsWithSameMIIDNote[key].Add(item);
		}
		
		foreach(KeyValuePair<string, List<Adapter_BarsItem>> keyNValue in ItemsWithSameMIIDNote)
		{
			keyNValue.Value[0].quan = keyNValue.Value.Count;

			for(int i = 1; i < keyNValue.Value.Count; i++)
			{
				keyNValue.Value[i].quan = 0;
			}
		}
	}
	/// <summary>
	/// Registers this ticket with the bar adapter, clears the highlight, redraws, and zeroes
	/// timeToSend so no pending send stays armed.
	/// </summary>
	public void RegisterUpdate()
	{
		go.go_Bar.adapter.RegisterUpdate(this);
		go.layoutT.HighLight(false);
		go.layoutT.UpdateVisual();
		go.timeToSend = 0f;
	}
}
