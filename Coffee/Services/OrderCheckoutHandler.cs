/*
 * Checks out an order in two steps. On the client, OrderCheckoutHandler locks the order's table,
 * sends the request to the host and unlocks the table. On the host, HostCheckoutOrderHandler
 * checks permissions and locks, marks the non-canceled items and the order cashiered, saves the
 * order, queues the changes, prints if asked, and updates local data and stored states. A client
 * that is not itself the host applies the returned records locally.
 */
using System;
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
	public class OrderCheckoutHandler : ServiceHandler<object[], bool>
	{
		protected override bool Process(ServiceRequestInfo<object[]> info)
		{
			if(info.Data == null)
				return false;
			
			// info.Data[0] holds the order and info.Data[1] the print flag.
			Order order = (Order)info.Data[0];
			// Orders on table 0, such as the online orders OnlineOrder creates, are refused here.
			if(order == null || !order.Available || order.TableID == 0)
				return false;

			Table table = order.Table;
			// The table lock is taken before the request because the host checks that the caller
			// holds it; it is released asynchronously whatever the result.
			if(!table.Lock())
				return false;

			OrderCheckoutData data = new OrderCheckoutData(order, (bool)info.Data[1]);
			OrderResultData result = Client.Request<OrderCheckoutData, OrderResultData>("Host.CheckoutOrder", data);
			// When this device is the host, the host handler has already updated local data.
			if(result != null && !Host.Started)
			{
				DataHelper<OrderData>.Update(result.Orders);
				DataHelper<OrderedItemData>.Update(result.Items);
			}

			table.UnlockASync();

			return result != null;
		}
	}

	public class HostCheckoutOrderHandler : CoffeePrivateLanServiceHandler<OrderCheckoutData, OrderResultData>
	{
		protected override OrderResultData Process(Business.Staff staff, int client, OrderCheckoutData data)
		{
			if(!Synchronizer.Ready)
				return null;

			lock(DataHelper<TableData>.Locker)
			lock(DataHelper<OrderData>.Locker)
			lock(DataHelper<OrderedItemData>.Locker)
			lock(DataHelper<StaffData>.Locker)
			{
				if(!data.IsValid || data.Order.TableID == 0 || !client.HasLocks(data.Order.Table) || !staff.IsAny(StaffPermissions.CASHIERING))
					return null;

				OrderedItem[] items = data.Order.Items;
				// In bartender mode, a single item that is neither delivered nor canceled refuses
				// the whole checkout.
				if(Configuration.Data.UseBartenderMode)
				{
					for(int i = 0; i < items.Length; i++)
					{
						if(!items[i].HasAnyState(OrderedItemStates.DELIVERED | OrderedItemStates.CANCELED))
							return null;
					}
				}

				List<OrderedItemData> checkoutedItems = new List<OrderedItemData>();
				List<OrderedItemLog> checkoutedItemLogs = new List<OrderedItemLog>();
				DateTime now = Time.UtcNow;
				for(int i = 0; i < items.Length; i++)
				{
					// Canceled items are left out. Each log entry carries price + extra fee +
					// discount without the scale: 3.00 + 0.50 + 0 gives 3.50.
					if(!items[i].IsCanceled)
					{
						OrderedItemData itemData = IndexedCache<OrderedItemData>.GetClone(items[i].ID);
						itemData.State |= OrderedItemStates.CASHIERED;
						itemData.LastUpdate = now;
						itemData.LastStaffID = staff.ID;
						checkoutedItems.Add(itemData);

						checkoutedItemLogs.Add(OrderedItemLog.Create(itemData, OrderedItemActions.Cashiered, itemData.Price + itemData.ExtraFee + itemData.Discount));
					}
				}

				// If every item is canceled, there is nothing to cashier.
				if(checkoutedItems.Count == 0)
					return null;
				
				OrderData orderData = IndexedCache<OrderData>.GetClone(data.Order.ID);
				orderData.LastStaffID = staff.ID;
				orderData.LastUpdate = now;
				// The order gains CASHIERED and loses CASHIERABLE.
				orderData.State |= OrderStates.CASHIERED;
				orderData.State &= ~OrderStates.CASHIERABLE;

				// save the order; it is deleted again if synchronization fails
				string savedOrder = HostHelper.SaveOrder(orderData, checkoutedItems.ToArray());
				// When the save returns no name, the handler stops before anything is queued.
				if(savedOrder == null)
					return null;

				if(!Synchronizer.Queue
					(
						new UpdateOrdersInstruction(orderData),
						new AddOrderLogsInstruction(OrderLog.Create(orderData, OrderActions.Checkout, checkoutedItems.Count + "/" + data.ItemCount + " -> " + data.TotalPrice + "/" + data.CheckoutPrice)),
						new UpdateOrderedItemsInstruction(checkoutedItems.ToArray()),
						new AddOrderedItemLogsInstruction(checkoutedItemLogs)
					)
				)
				{
					HostHelper.DeleteOrder(savedOrder);
					return null;
				}

				// The saved name is printed with false, while a reprint passes true.
				if(data.Print)
					HostHelper.PrintOrder(savedOrder, false);
				
				OrderResultData result = OrderResultData.Create(orderData, checkoutedItems);
				DataHelper<OrderData>.Update(result.Orders);
				DataHelper<OrderedItemData>.Update(result.Items);
				// The states are stored only after local data has been updated.
				HostHelper.StoreStates(result.Orders);
				HostHelper.StoreStates(result.Items);

				// remove possible online order information from Cache
				OnlineOrder.RemoveInformation(orderData);

				return result;
			}
		}
	}
}
