/*
 * Runs on the host to cancel an order. After state and permission checks under four data locks, it
 * marks the order and each of its items cancelled. It then queues them with log entries for
 * synchronization, and only then updates local data, stored states and online order information.
 * Null signals any refusal or queue failure; otherwise the caller gets the updated order and
 * items.
 */
using System.Collections.Generic;

using Shark;
using Shark.Components;
using Shark.Networking;

using Coffee.Data;
using Coffee.Common;
using Coffee.Business;
using Coffee.Networking;
using Coffee.Automations;
using Coffee.Synchronization;

namespace Coffee.Services
{
	/// <summary>
	/// Host side of "Host.CancelOrder": cancels the order and all its items. An online order can
	/// be canceled only within its cancelable period.
	/// </summary>
	public class HostCancelOrderHandler : CoffeePrivateLanServiceHandler<Order, OrderResultData>
	{
		protected override OrderResultData Process(Staff staff, int client, Order data)
		{
			if (!Synchronizer.Ready)
				return null;

			// Locks are taken in the order table, order, ordered item, staff; code taking the same
			// locks in another order risks deadlock.
			lock (DataHelper<TableData>.Locker)
			lock (DataHelper<OrderData>.Locker)
			lock (DataHelper<OrderedItemData>.Locker)
			lock (DataHelper<StaffData>.Locker)
			{
				// The calling client must hold the lock on the order's table, and an order being
				// delivered is refused.
				if (data == null || !data.Available || !client.HasLocks(data.Table) || data.IsDelivering)
					return null;

				// Online orders must also be within their cancelable period; other orders need a
				// table (TableID 0 is refused) and the Staff permission.
				if (data.IsOnline)
				{
					// As for online items: Online permission while someone with it works, else
					// Modifying.
					if (!staff.IsAny(Host.HasWorkingStaffWithAnyPermissions(StaffPermissions.Online) ? StaffPermissions.Online : StaffPermissions.Modifying)
						|| !OnlineOrder.IsCancelable(data))
						return null;
				}
				else if (data.TableID == 0UL || !staff.IsAny(StaffPermissions.Staff))
					return null;

				var time = Time.UtcNow;
				var items = new List<OrderedItemData>();
				var itemLogs = new List<OrderedItemLog>();
				foreach (var orderedItem in data.Items)
				{
					var item = IndexedCache<OrderedItemData>.GetClone(orderedItem.ID);
					item.State |= OrderedItemStates.Cancelled;
					item.LastStaffID = staff.ID;
					item.LastUpdate = time;
					items.Add(item);
					itemLogs.Add(OrderedItemLog.Create(item, OrderedItemActions.Cancel, null));
				}

				var order = IndexedCache<OrderData>.GetClone(data.ID);
				order.State |= OrderStates.Cancelled;
				order.State &= ~OrderStates.Open;
				order.TotalPrice = Price.Create(0, Configuration.DefaultCurrency);
				order.CheckoutPrice = Price.Create(0, Configuration.DefaultCurrency);
				order.LastStaffID = staff.ID;
				order.LastUpdate = time;

				// The order log records the item count as text, for example "3" for three items;
				// if queueing fails, null is returned before any local update.
				if (!Synchronizer.Queue(
					new UpdateOrdersInstruction(order),
					new AddOrderLogsInstruction(OrderLog.Create(order, OrderActions.Cancel, items.Count.ToString())),
					new UpdateOrderedItemsInstruction(items.ToArray()),
					new AddOrderedItemLogsInstruction(itemLogs)))
					return null;

				var result = OrderResultData.Create(order, items);
				DataHelper<OrderedItemData>.Update(result.Items);
				DataHelper<OrderData>.Update(result.Orders);
				HostHelper.StoreStates(result.Items);
				HostHelper.StoreStates(order);
				OnlineOrder.RemoveInformation(order);
				// Printing is skipped for orders without a table or without items.
				if (order.TableID > 0 && result.Items.Length > 0)
					HostHelper.PrintRequest(order, result.Items, true);

				return result;
			}
		}
	}
}
