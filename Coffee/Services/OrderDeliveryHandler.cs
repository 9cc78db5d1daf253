/*
 * Marks an online order as being delivered. The client handler returns true at once if the order
 * already has DELIVERING; otherwise it asks the host and, when this device is not the host,
 * applies the returned record. The host handler, under the order and staff locks, sets the flag,
 * queues the change with a log, updates local data and prints the online slip with the order's
 * current items.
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

namespace Coffee.Services
{
	public class OrderDeliveryHandler : ServiceHandler<Order, bool>
	{
		protected override bool Process(ServiceRequestInfo<Order> info)
		{
			if(info.Data == null)
				return false;

			// An order that already has the flag needs no host round trip.
			if((info.Data.State & OrderStates.DELIVERING) > 0)
				return true;

			OrderData result = Client.Request<Order, OrderData>("Host.DeliveryOrder", info.Data);
			if(result != null && !Host.Started)
				DataHelper<OrderData>.Update(result);

			return result != null;
		}
	}

	public class HostDeliveryOrderHandler : CoffeePrivateLanServiceHandler<Order, OrderData>
	{
		protected override OrderData Process(Business.Staff staff, int client, Order data)
		{
			if(!Synchronizer.Ready)
				return null;

			lock(DataHelper<OrderData>.Locker)
			lock(DataHelper<StaffData>.Locker)
			{
				// Only online orders can be delivered.
				if(data == null || !data.IsOnline)
					return null;
				// A repeated request returns the cached record, with no permission check and no
				// second print.
				if((data.State & OrderStates.DELIVERING) > 0)
					return Cache<ulong, OrderData>.Get(data.ID);
				if(!staff.IsAny(StaffPermissions.DELIVERING))
					return null;

				DateTime now = Time.UtcNow;
				OrderData orderData = IndexedCache<OrderData>.GetClone(data.ID);
				orderData.State |= OrderStates.DELIVERING;
				orderData.LastStaffID = staff.ID;
				orderData.LastUpdate = now;

				if(!Synchronizer.Queue
					(
						new UpdateOrdersInstruction(orderData),
						new AddOrderLogsInstruction(OrderLog.Create(orderData, OrderActions.StateChanged, OrderStates.DELIVERING.ToString()))
					)
				)
					return null;

				DataHelper<OrderData>.Update(orderData);

				Order order = Order.Get(orderData.ID);
				// The items are read from the cache in the order's item order, the same form of
				// input OnlineOrder passes to PrintOnlineOrder.
				OrderedItemData[] orderedItemsData = new OrderedItemData[order.Items.Length];
				for(int i = 0; i < orderedItemsData.Length; i++)
					orderedItemsData[i] = Cache<ulong, OrderedItemData>.Get(order.Items[i].ID);
				HostHelper.PrintOnlineOrder(orderData, orderedItemsData);

				return orderData;
			}
		}
	}
}
