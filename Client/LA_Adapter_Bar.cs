/*
 * Builds the bar's tickets from every processible order. It collects ordered items (all of them,
 * or only one printing group's), groups them into tickets, counts identical items and gives each
 * ticket a reusable display number. Items at table 0 share one ticket, and those not updated since
 * a clean-up time kept in PlayerPrefs are left out. UI state changes reach RegisterUpdate, which
 * queues ordered items and sets go.timeToSendUpdate two seconds ahead; SendUpdate submits the
 * queues and resets that timer to 0.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;

[Serializable]
public class Adapter_Bar : Adapter
{
    internal GO_Bar go;

    /// <summary>
    /// Below zero means no printing-group filter. OnReSet restores -1.
    /// </summary>
    public long curPrintGroupID = -1;

    public List<Adapter_BarsTicket> adapter_Tickets = new List<Adapter_BarsTicket>();
    public List<Adapter_BarsItem> adapter_Items = new List<Adapter_BarsItem>();
	/// <summary>
	/// Raised by OnBindData to the newest creation time of any ticket that is neither Cancelled nor
	/// Served, and never lowered here.
	/// </summary>
	[HideInInspector]
	public DateTime newestCreationTime = Coffee.Common.GlobalSettings.BeginOfTime;
	public DateTime lastNewestCreationTime = Coffee.Common.GlobalSettings.BeginOfTime;
	/// <summary>
	/// A pool of display numbers. Used pairs each number with a ticket key, and Avail holds
	/// released numbers for TicketsNumbering to reuse.
	/// </summary>
	public List<TicketNumber> ticketNumbersAvail = new List<TicketNumber> ();
	public List<TicketNumber> ticketNumbersUsed = new List<TicketNumber> ();

    /// <summary>
    /// Filled by RegisterUpdate, then flushed and cleared by SendUpdate.
    /// </summary>
    List<OrderedItem> ItemsToMarkAsProcess = new List<OrderedItem>();
    List<OrderedItem> ItemsToMarkAsServed = new List<OrderedItem>();

	bool loadedSavedLastCleanTrashTicket = false;
	DateTime _lastCleanTrashTicket = default(DateTime);
	/// <summary>
	/// Read from PlayerPrefs once, as DateTime.ToBinary text, and default(DateTime) when the key is
	/// absent. Setting it writes through to PlayerPrefs immediately.
	/// </summary>
	public DateTime LastCleanTrashTicket
	{
		get
		{
			if(!loadedSavedLastCleanTrashTicket)
			{
				loadedSavedLastCleanTrashTicket = true;
				if( PlayerPrefs.HasKey("LastCleanTrashTicket"))
					_lastCleanTrashTicket = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("LastCleanTrashTicket")));
				else
					_lastCleanTrashTicket = default(DateTime);
			}
			return _lastCleanTrashTicket;
		}
		set
		{
			_lastCleanTrashTicket = value;
			PlayerPrefs.SetString("LastCleanTrashTicket", value.ToBinary().ToString());
		}
	}

	public int cancelledItemCount = 0;
	public int lastCancelledItemCount = 0;
    protected override void OnBindData()
    {
        // Items whose state includes Cancelled survive the rebind. The rest are rebuilt from the
        // orders, and AddItemIfNotKept skips any whose OIID matches a kept one.
        go.timeToForceReFresh = RealTime.time + 60;
        go.lastUpdateOrderredItem = go.lastCheckForNewItem;

        List<Adapter_BarsItem> newItems2 = new List<Adapter_BarsItem>();
        for (int i = 0; i < adapter_Items.Count; i++)
        {
            OrderedItemStates s = OrderedItem.TryGetState(adapter_Items[i].OIID);
            if ((s & OrderedItemStates.Cancelled) > 0)
            {
                newItems2.Add(adapter_Items[i]);
            }
        }
        adapter_Items.Clear();
        adapter_Items.AddRange(newItems2);

        Order[] orders = BusinessData<Order, OrderData>.All;
        for (int i = 0; i < orders.Length; i++)
        {
            if (!orders[i].IsProcessible)
                continue;
            if (curPrintGroupID < 0)
            {
                foreach (OrderedItem oi in orders[i].Items)
                {
                    // In the unfiltered view, table-0 items whose LastUpdate is not after
                    // LastCleanTrashTicket are left out.
                    if (oi.Order.TableID == 0 && oi.LastUpdate <= LastCleanTrashTicket)
                        continue;

                    AddItemIfNotKept(newItems2, oi);
                }
            }
            else
            {
                for (int j = 0; j < orders[i].Items.Length; j++)
                {
                    // Without a menu item or printing group, ulong.MaxValue is cast to long and
                    // becomes -1. That never equals the non-negative curPrintGroupID used in this
                    // branch.
                    long printGroupId = (long)(orders[i].Items[j].MenuItem != null && orders[i].Items[j].MenuItem.PrintingGroup != null ? orders[i].Items[j].MenuItem.PrintingGroup.ID : ulong.MaxValue);
                    if (printGroupId == curPrintGroupID)
                        AddItemIfNotKept(newItems2, orders[i].Items[j]);
                }
            }
        }
        // Sorted oldest first. The grouping below only merges an item into the ticket just before
        // it, so items sharing a key must sit next to each other.
        adapter_Items.Sort(CompareAdapterItem);

		// All table-0 items go into one ticket with key 0, kept in buffTrashTicketAdap for
		// SendUpdate.
		adapter_Tickets.Clear();
		Adapter_BarsTicket lastAdap = null;
		buffTrashTicketAdap = null;
		for (int i = 0; i < adapter_Items.Count; i++) {
			if( adapter_Items[i].orderedItem.Order != null && adapter_Items[i].orderedItem.Order.TableID == 0)
			{
				if(buffTrashTicketAdap == null)
				{
					buffTrashTicketAdap = new Adapter_BarsTicket(adapter_Items[i], 0);
					adapter_Tickets.Add(buffTrashTicketAdap);
				}
				else
				{
					buffTrashTicketAdap.adapter_Items.Add(adapter_Items[i]);
				}
			}
			else
			{
				// The key sums the creation ticks and last-update ticks since BeginOfTime plus the
				// table ID. For example, items created and updated at the same instants at table 5
				// share a key.
				long key = (adapter_Items[i].orderedItem.CreationTime - GlobalSettings.BeginOfTime).Ticks 
					+ (adapter_Items[i].orderedItem.LastUpdate - GlobalSettings.BeginOfTime).Ticks
					+ (long)(adapter_Items[i].orderedItem.Order != null ? adapter_Items[i].orderedItem.Order.TableID : 0);
				if (lastAdap == null || lastAdap.key != key)
				{
					lastAdap = new Adapter_BarsTicket(adapter_Items[i], key);

					adapter_Tickets.Add(lastAdap);
				}
				else if (lastAdap.key == key)
					lastAdap.adapter_Items.Add(adapter_Items[i]);
			}
		}

        // FinalizeTicket runs before bState and creationTime are read.
        cancelledItemCount = 0;
		for (int i = 0; i < adapter_Tickets.Count; i++)
        {
			adapter_Tickets[i].FinalizeTicket();
			var s = adapter_Tickets [i].bState;
			if (s != BarState.Cancelled && s != BarState.Served && adapter_Tickets [i].creationTime > newestCreationTime)
				newestCreationTime = adapter_Tickets [i].creationTime;

            for (int j = 0; j < adapter_Tickets[i].adapter_Items.Count; j++)
            {
                if (adapter_Tickets[i].adapter_Items[j].bState == BarState.Cancelled)
                {
                    cancelledItemCount++;
                }
            }
        }
        adapter_Tickets.Sort(CompareAdapterTicket);
		FindSameItemsInTickets();

		TicketsNumbering ();
    }

    /// <summary>
    /// Adds the item unless an item with the same OIID is in the kept list. Duplicates among newly
    /// added items are not checked.
    /// </summary>
    void AddItemIfNotKept(List<Adapter_BarsItem> kept, OrderedItem oi)
    {
        Adapter_BarsItem a = new Adapter_BarsItem(oi);
        if (!kept.Exists(x => x.OIID.Equals(a.OIID)))
            adapter_Items.Add(a);
    }

    /// <summary>
    /// Orders newest first, the reverse of the two comparers below.
    /// </summary>
    static int CompareItemCreateTime(OrderedItem l, OrderedItem r)
    {
        if (l.CreationTime > r.CreationTime) return -1;
        else if (l.CreationTime < r.CreationTime) return 1;
        return 0;
    }

    static int CompareAdapterTicket(Adapter_BarsTicket l, Adapter_BarsTicket r)
    {
        if (l.creationTime > r.creationTime) return 1;
        else if (l.creationTime < r.creationTime) return -1;
        return 0;
    }

    static int CompareAdapterItem(Adapter_BarsItem l, Adapter_BarsItem r)
    {
        if (l.orderedItem.CreationTime > r.orderedItem.CreationTime) return 1;
        else if (l.orderedItem.CreationTime < r.orderedItem.CreationTime) return -1;
        return 0;
    }


	/// <summary>
	/// Groups every ticket item by trash-table flag, MIID and four state flags, and stores the
	/// group size in same. For example, three unserved items of one menu item outside table 0 each
	/// get same = 3. count always ends equal to the group's Count.
	/// </summary>
	void FindSameItemsInTickets()
	{
		List<Adapter_BarsItem> items = new List<Adapter_BarsItem> ();
		for (int i = 0; i < adapter_Tickets.Count; i++) 
		{
			for (int j = 0; j < adapter_Tickets[i].adapter_Items.Count; j++) 
			{
				items.Add (adapter_Tickets[i].adapter_Items[j]);
			}
		}

		Dictionary<string, List<Adapter_BarsItem>> sames = new Dictionary<string, List<Adapter_BarsItem>> ();
		for (int i = 0; i < items.Count; i++) 
		{
			string k = (items[i].IsInTrashTable ? "F" : "T")
				+ items[i].MIID
				+ (items[i].bState == BarState.Served ? "1" : "0")
				+ (items[i].bState == BarState.Cancelled ? "1" : "0")
				+ (items[i].bState == BarState.Hidden ? "1" : "0")
				+ (items[i].bState == BarState.Finished ? "1" : "0");
			if (!sames.ContainsKey (k))
				sames [k] = new List<Adapter_BarsItem> ();
			sames [k].Add (items [i]);
		}



		foreach (KeyValuePair<string, List<Adapter_BarsItem>> keyVal in sames) 
		{
			int count = 0;
			for (int i = 0; i < keyVal.Value.Count; i++) 
				count ++;
			for (int i = 0; i < keyVal.Value.Count; i++) 
				keyVal.Value[i].same = count;
		}
	}
	/// <summary>
	/// A number of -1 means unnumbered. Such a ticket first reuses the number held for its key,
	/// then the first released number, and otherwise the smallest free number from 1 below twice
	/// the ticket count. For example, with 3 tickets and 1 and 2 in use, it gets 3; if nothing in
	/// range is free, it stays unnumbered.
	/// </summary>
	void TicketsNumbering()
	{
		foreach (var d in adapter_Tickets) 
		{
			if (d.number != -1)
				continue;

			bool found = false;
			foreach (var t in ticketNumbersUsed) 
			{
				if (t.key == d.key) 
				{
					d.number = t.number;
					found = true;
					break;
				}
			}
			if (!found) 
			{
				if (ticketNumbersAvail.Count > 0) 
				{
					ticketNumbersAvail [0].key = d.key;
					d.number = ticketNumbersAvail [0].number;
					ticketNumbersUsed.Add (ticketNumbersAvail [0]);
					ticketNumbersAvail.RemoveAt (0);
				} 
				else 
				{
					for (int i = adapter_Tickets.Count * 2, j = 1; j < i; j++) 
					{
						bool used = false;
						foreach (var n in ticketNumbersUsed) 
						{
							if (j == n.number) 
							{
								used = true;
								break;
							}
						}

						if (!used) 
						{
							var tn = new TicketNumber ();
							d.number = tn.number = j;
							tn.key = d.key;
							ticketNumbersUsed.Add (tn);
							break;
						}
					}
				}
			}
		}

		// Releases used numbers that no current ticket shows. k and usedCount step back after
		// RemoveAt so the shifted entry is still checked.
		int usedCount = ticketNumbersUsed.Count;
		for (int k = 0; k < usedCount; k++) 
		{
			bool out_found = false;
			for (int i = 0; i < adapter_Tickets.Count; i++) 
			{
				if (ticketNumbersUsed [k].number == adapter_Tickets [i].number) 
				{
					out_found = true;
					break;
				}
			}
			if (!out_found) 
			{
				ticketNumbersAvail.Add (ticketNumbersUsed [k]);
				ticketNumbersUsed.RemoveAt (k);
				k--;
				usedCount--;
			}
		}
	}

    /// <summary>
    /// A pending waitBState takes precedence over bState. Processed or Served queues the ticket's
    /// available ordered items, while Hidden only sets go.doCleanUp. The chosen state is stored,
    /// waitBState cleared and go.timeToSendUpdate set two seconds ahead.
    /// </summary>
    public void RegisterUpdate(Adapter_BarsTicket ticket)
    {
        BarState state = ticket.waitBState != BarState.None ? ticket.waitBState : ticket.bState;

        if (state == BarState.Processed || state == BarState.Served)
        {
			List<OrderedItem> oiToEditStt = new List<OrderedItem>();
			for (int i = 0; i < ticket.adapter_Items.Count; i++) {
				if (ticket.adapter_Items [i].orderedItem.Available) {
					oiToEditStt.Add (ticket.adapter_Items [i].orderedItem);
				}
			}
			if(state == BarState.Processed)
				ItemsToMarkAsProcess.AddRange(oiToEditStt);
			else if(state == BarState.Served)
				ItemsToMarkAsServed.AddRange(oiToEditStt);

        }
        else if (state == BarState.Hidden)
        {
            go.doCleanUp = true;
        }

        ticket.bState = state;

        ticket.waitBState = BarState.None;
        go.timeToSendUpdate = RealTime.time + 2;
    }

    /// <summary>
    /// Nothing is queued when the item itself is unavailable. Otherwise it queues the item plus
    /// every available item in the same ticket with equal MIID and same and with quan 0.
    /// </summary>
    public void RegisterUpdate(Adapter_BarsItem aBarItem)
    {
        BarState state = aBarItem.waitBState != BarState.None ? aBarItem.waitBState : aBarItem.bState;

		if (state == BarState.Processed || state == BarState.Served) 
		{
			if (aBarItem.orderedItem.Available) 
			{
				List<Adapter_BarsItem> items = aBarItem.go.goTicket.adapter.adapter_Items;
				List<OrderedItem> oiToEditStt = new List<OrderedItem>();
				for (int i = 0; i < items.Count; i++) {
					if (items [i].MIID == aBarItem.MIID && items[i].same == aBarItem.same && items [i].quan == 0 && items[i].orderedItem.Available) {
						oiToEditStt.Add (items [i].orderedItem);
					}
				}
                oiToEditStt.Add(aBarItem.orderedItem);
				if (state == BarState.Processed)
					ItemsToMarkAsProcess.AddRange(oiToEditStt);
				else if (state == BarState.Served)
					ItemsToMarkAsServed.AddRange(oiToEditStt);
			} 
        }
		else if (state == BarState.Hidden) 
		{
			go.doCleanUp = true;
		}

        aBarItem.bState = state;

        aBarItem.waitBState = BarState.None;
        go.timeToSendUpdate = RealTime.time + 2;
    }

	/// <summary>
	/// The shared table-0 ticket from the last bind, or null if there was none.
	/// </summary>
	Adapter_BarsTicket buffTrashTicketAdap;
    /// <summary>
    /// Every send moves LastCleanTrashTicket up to the newest lastUpDateTime among the shared
    /// ticket's items. The next unfiltered bind then leaves those items out.
    /// </summary>
    public void SendUpdate()
    {
		if(buffTrashTicketAdap != null)
		{
			for (int i = 0; i < buffTrashTicketAdap.adapter_Items.Count; i++) 
			{
				if(buffTrashTicketAdap.adapter_Items[i].lastUpDateTime > LastCleanTrashTicket)
					LastCleanTrashTicket = buffTrashTicketAdap.adapter_Items[i].lastUpDateTime;
			}
		}


        go.timeToSendUpdate = 0;
        go.timeToForceReFreshAfterSendCommand = RealTime.time + 2;

        // ToArray hands each call its own array, so clearing the queue right after does not change
        // what was passed.
        if (ItemsToMarkAsProcess.Count > 0)
        {
            OrderedItem.MarkAsProcessingASync(ItemsToMarkAsProcess.ToArray());
        }
        ItemsToMarkAsProcess.Clear();
        if (ItemsToMarkAsServed.Count > 0)
        {
            OrderedItem.MarkAsServedASync(ItemsToMarkAsServed.ToArray());
        }
        ItemsToMarkAsServed.Clear();
    }


    protected override void OnReSet()
    {
        curPrintGroupID = -1;
    }
}


/// <summary>
/// Pairs a display number with the key of the ticket holding it.
/// </summary>
[Serializable]
public class TicketNumber
{
	public int number;
	[HideInInspector]
	public long key;
}
