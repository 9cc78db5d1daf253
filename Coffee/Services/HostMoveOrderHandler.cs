/*
 * Moves an order to another table on the host. Under the table, order, item and staff locks, it
 * checks the request and builds an updated clone of the order. It then queues the update and a
 * move log for synchronization, writes the order to the local cache and prints a move slip. Any
 * failed check or failed queueing returns null.
 */
using System.Collections.Generic;
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using Coffee.Synchronization;
using Shark.Components;

namespace Coffee.Services
{
    /// <summary>
    /// Host-side endpoint for "Host.MoveOrder" requests: the whole order moves to a free table.
    /// </summary>
    public class HostMoveOrderHandler : CoffeePrivateLanServiceHandler<OrderMoveData, OrderResultData>
    {
        protected override OrderResultData Process(Staff staff, int client, OrderMoveData data)
        {
            // Nothing is changed until the synchronizer is ready, and callers read null as a
            // failed move.
            if (!Synchronizer.Ready)
                return null;

            // All four locks stay held for the whole move, so the checks, the clone and the cache
            // update all see the same data.
            lock (DataHelper<TableData>.Locker)
            lock (DataHelper<OrderData>.Locker)
            lock (DataHelper<OrderedItemData>.Locker)
            lock (DataHelper<StaffData>.Locker)
            {
                // The client must hold both table locks, the staff may service, and an order being
                // delivered or canceled stays where it is.
                if (!data.IsValid || !client.HasLocks(data.From, data.To) || !staff.IsAny(StaffPermissions.Servicing)
                    || data.Order.IsDelivering || (data.Order.State & OrderStates.Canceled) != 0)
                    return null;

                var time = Time.UtcNow;
                var action = data.From.Name + " -> " + data.To.Name;
                // The order is cloned so that the cached order stays unchanged until the
                // synchronizer has accepted the queued update.
                var order = IndexedCache<OrderData>.GetClone(data.Order.ID);
                order.TableID = data.To.ID;
                // The Moved flag is added with OR, so any state flags already set are kept.
                order.State |= OrderStates.Moved;
                order.LastStaffID = staff.ID;
                order.LastUpdate = time;

                var items = new List<OrderedItemData>();
                foreach (var item in data.Order.Items)
                    items.Add(Cache<ulong, OrderedItemData>.Get(item.ID));

                // If queueing fails, the clone is dropped and neither the cache nor the printer is
                // touched.
                if (!Synchronizer.Queue(
                    new UpdateOrdersInstruction(order),
                    new AddOrderLogsInstruction(OrderLog.Create(order, OrderActions.Move, action))))
                    return null;

                var result = OrderResultData.Create(order, items);
                DataHelper<OrderData>.Update(result.Orders, true);
                HostHelper.PrintMoveRequest(Cache<ulong, StaffData>.Get(staff.ID, null), time, Cache<ulong, TableData>.Get(data.From.ID, null), Cache<ulong, TableData>.Get(data.To.ID, null), result.Items);

                return result;
            }
        }
    }
}
