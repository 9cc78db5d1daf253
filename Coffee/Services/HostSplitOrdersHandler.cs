/*
 * Moves selected items from a source table's order to a target table's order, creating the target
 * order when that table has none. Under locks on tables, orders, ordered items and staff it
 * validates the request, edits clones of the affected records, and queues every change and log in
 * one synchronizer call. Only when that call succeeds are the caches updated, the source states
 * stored and a move slip printed; any failed check returns null with nothing changed.
 */
using System;
using System.Collections.Generic;
using Coffee.Business;
using Coffee.Data;
using Coffee.Common;
using Coffee.Networking;
using Coffee.Synchronization;

namespace Coffee.Services
{
	public class HostSplitOrdersHandler : CoffeePrivateLanServiceHandler<OrderSplitData, OrderResultData>
	{
		protected override OrderResultData Process(Staff staff, int client, OrderSplitData data)
		{
			if (!Synchronizer.Ready)
				return null;

			lock (DataHelper<TableData>.Locker)
			lock (DataHelper<OrderData>.Locker)
			lock (DataHelper<OrderedItemData>.Locker)
			lock (DataHelper<StaffData>.Locker)
			{
				// The request must be valid, the client must hold locks on both tables, the staff
				// member needs Servicing, neither table may be in an online-only group, and the
				// source order must not be canceled.
				if (!(data.IsValid && client.HasLocks(data.Source, data.Target) && staff.IsAny(StaffPermissions.Servicing) && (data.Source.Group == null || !data.Source.Group.IsOnlineOnly) && (data.Target.Group == null || !data.Target.Group.IsOnlineOnly) && ((data.Source.Order.State & OrderStates.Canceled) == 0)))
					return null;

				var time			= Time.UtcNow;
				var order			= default(OrderData);

				if (data.Target.Order == null)
				{
					// A new order gets the table-based fees that apply at local time, meaning UTC
					// shifted by the configured time zone offset.
					order			= OrderData.Create(DataHelper<OrderData>.UniqueID, data.Target.ID, HostHelper.GetApplyingFeesAt(time.AddHours(Configuration.Data.TimeZoneOffset), FeeTypes.TableBased),
										null, null, staff.ID, null, time);
					if (order == null)
						return null;
				}
				else
				{
					if ((data.Target.Order.State & OrderStates.Canceled) != 0)
						return null;

					order			= IndexedCache<OrderData>.GetClone(data.Target.Order.ID);
				}

				var orderedItemList	= new List<OrderedItemData>();
				var logList			= new List<OrderedItemLog>();
				var origin			= data.Source.Order;
				var action			= data.Source.Name + " -> " + data.Target.Name;

				var movedOrder		= IndexedCache<OrderData>.GetClone(origin.ID);
				var movedPrice		= new Price();
				
				for (int i = 0; i < data.Items.Length; i++)
				{
					// Items that are null, unavailable, canceled or from another order are skipped
					// rather than failing the request.
					if (data.Items[i] != null && data.Items[i].Available && !data.Items[i].IsCanceled && (data.Items[i].Order.ID == origin.ID))
					{
						var orderedItem			= IndexedCache<OrderedItemData>.GetClone(data.Items[i].ID);
						orderedItem.OrderID		= order.ID;
						orderedItem.LastStaffID	= staff.ID;
						orderedItem.State		|= OrderedItemStates.Moved;
						orderedItem.LastUpdate	= time;

						// Each moved item adds Scale times Price plus its extra fee and discount;
						// for example, scale 2 at price 3.00 with no fee or discount adds 6.00.
						movedPrice				+= orderedItem.Scale * orderedItem.Price + (orderedItem.ExtraFee + orderedItem.Discount);
						
						orderedItemList.Add(orderedItem);
						logList.Add(OrderedItemLog.Create(orderedItem, OrderedItemActions.Move, action));
					}
				}

				movedPrice					^= Configuration.DefaultCurrency;
				
				if (orderedItemList.Count == 0)
					return null;

				movedOrder.State			|= OrderStates.CheckoutRequired | OrderStates.Printed;

				// When the number of moved items equals the source order's item count, the source
				// order is canceled and its Paid flag is cleared; moving 2 of 3 items leaves it
				// open.
				if (origin.Items.Length == orderedItemList.Count)
				{
					movedOrder.State		|= OrderStates.Canceled;
					movedOrder.State		&= ~OrderStates.Paid;
				}

				movedOrder.LastStaffID		= staff.ID;
				movedOrder.LastUpdate		= time;
				// Since ^ binds looser than + and -, the totals are computed first and the default
				// currency is applied to the result.
				movedOrder.TotalPrice		= movedOrder.TotalPrice - movedPrice ^ Configuration.DefaultCurrency;
				movedOrder.CheckoutPrice	= HostHelper.GetOrderCheckoutPriceWithout(movedOrder, orderedItemList.ToArray()) ^ Configuration.DefaultCurrency;
				
				order.State					|= OrderStates.CheckoutRequired | OrderStates.Transferred;
				order.LastUpdate			= time;
				order.LastStaffID			= staff.ID;
				order.TotalPrice			= order.TotalPrice + movedPrice ^ Configuration.DefaultCurrency;
				order.CheckoutPrice			= HostHelper.GetOrderCheckoutPriceWith(order, orderedItemList.ToArray()) ^ Configuration.DefaultCurrency;
				
				// All updates and logs go in one Queue call; if it fails, the clones are discarded
				// and the caches stay untouched.
				if (!Synchronizer.Queue(
					new UpdateOrdersInstruction(movedOrder, order),
					new AddOrderLogsInstruction(
						OrderLog.Create(movedOrder, OrderActions.Move, action),
						(movedOrder.State & OrderStates.Printed) == OrderStates.Printed ? OrderLog.Create(movedOrder, OrderActions.Printed) : null,
						(movedOrder.State & OrderStates.Printed) == OrderStates.Printed ? OrderLog.Create(movedOrder, OrderActions.PrintMoveRequest) : null,
						OrderLog.Create(order, OrderActions.Move, action),
						OrderLog.Create(movedOrder, OrderActions.BulkItemMove, orderedItemList.Count + " -> " + (string)movedPrice),
						OrderLog.Create(order, OrderActions.BulkItemMove, orderedItemList.Count + " -> " + (string)movedPrice),
						(movedOrder.State & OrderStates.Printed) == OrderStates.Printed ? OrderLog.Create(movedOrder, OrderActions.PrintMoveRequest) : null),
					new UpdateOrderedItemsInstruction(orderedItemList.ToArray()),
					new AddOrderedItemLogsInstruction(logList)))
					return null;

				var result				= OrderResultData.Create(movedOrder, order, orderedItemList);

				DataHelper<OrderData>.Update(result.Orders, true);
				DataHelper<OrderedItemData>.Update(result.Items, true);
				
				if ((movedOrder.State & OrderStates.Printed) == OrderStates.Printed)
					HostHelper.StoreStates(movedOrder);
				
				HostHelper.PrintMoveRequest(Cache<ulong, StaffData>.Get(staff.ID, null), time, Cache<ulong, TableData>.Get(movedOrder.TableID, null), Cache<ulong, TableData>.Get(order.TableID, null), result.Items);

				return result;
			}
		}
	}
}
