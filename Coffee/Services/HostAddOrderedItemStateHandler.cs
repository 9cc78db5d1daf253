/*
 * Host handler that adds state flags to ordered items. It works on clones under the order, item
 * and staff locks, queues the changed items and their logs for synchronization, and then writes
 * them to local data. Client requests reach it through OrderedItemStateAddHandler.
 */
using System.Collections.Generic;
using Shark;
using Shark.Networking;
using Shark.Common;
using Shark.Components;
using ProtoBuf;
using Coffee.Printing;
using Coffee.Business;
using Coffee.Data;
using Coffee.Printing;
using Coffee.Common;
using Coffee.Networking;
using Coffee.Synchronization;
using Coffee.Automations;

namespace Coffee.Services
{
	/// <summary>
	/// Host side of "Host.AddOrderedItemState": the bar marks items processing or served. Only the
	/// items whose state changes are updated and returned.
	/// </summary>
	public class HostAddOrderedItemStateHandler : CoffeePrivateLanServiceHandler<OrderedItemStateAddData, OrderResultData>
	{
		protected override OrderResultData Process(Staff staff, int client, OrderedItemStateAddData data)
		{
			if (!Synchronizer.Ready)
				return null;

			// Same lock nesting as the other host handlers.
			lock (DataHelper<OrderData>.Locker)
			lock (DataHelper<OrderedItemData>.Locker)
			lock (DataHelper<StaffData>.Locker)
			{
				// Validity and the UpdateOrderedItemStates permission are checked inside the
				// locks.
				if (!data.IsValid || !staff.IsAny(StaffPermissions.UpdateOrderedItemStates))
					return null;

				var time = Time.UtcNow;
				var items = new List<OrderedItemData>();
				var itemLogs = new List<OrderedItemLog>();
				foreach (var orderedItem in data.Items)
				{
					// Changes are made on a clone, so the cached record stays as it is until the
					// update below.
					var item = IndexedCache<OrderedItemData>.GetClone(orderedItem.ID);
					// An item that already has every requested flag is skipped, and so is a repeat
					// of an item already taken: with Ordered|Processing, a request for Processing
					// skips the item, while Processing|Served adds it.
					if ((item.State & data.State) == data.State || items.Exists(i => i.ID == item.ID))
						continue;

					item.State |= data.State;
					item.LastStaffID = staff.ID;
					item.LastUpdate = time;
					items.Add(item);
					itemLogs.Add(OrderedItemLog.Create(item, OrderedItemActions.AddStates, data.State.ToString()));
				}

				// With no changes, nothing is queued and the result has an empty Items array
				// rather than null.
				if (items.Count > 0 && !Synchronizer.Queue(
					new UpdateOrderedItemsInstruction(items.ToArray()),
					new AddOrderedItemLogsInstruction(itemLogs)))
					return null;

				DataHelper<OrderedItemData>.Update(items.ToArray());
				// The cast chooses the array-and-list overload, so Orders stays null.
				return OrderResultData.Create((OrderData[])null, items);
			}
		}
	}
}
