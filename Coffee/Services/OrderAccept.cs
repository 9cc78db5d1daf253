/*
 * Accepts an online order in two steps. The client handler skips orders already accepted and
 * otherwise asks the host. The host handler checks permission, sets the Accepted state, queues the
 * change and its log for synchronization, and updates its own data. A client that is not itself
 * running the host applies the returned order locally.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using Coffee.Synchronization;
using Shark.Components;
using System;

namespace Coffee.Services
{
    public class OrderAcceptHandler : ServiceHandler<Order, Boolean>
    {
        protected override Boolean Process(ServiceRequestInfo<Order> info)
        {
            if (info.Data == null)
            {
                return false;
            }

            // State is a bit set, and any Accepted bit means no request is needed.
            if ((info.Data.State & OrderStates.Accepted) > 0)
            {
                return true;
            }

            OrderData order = Client.Request<Order, OrderData>("Host.AcceptOrder", info.Data);

            // When this machine runs the host, the host handler has already updated the data.
            if (order != null && !Host.Started)
            {
                DataHelper<OrderData>.Update(order);
            }

            return order != null;
        }
    }

    public class HostAcceptOrderHandler : CoffeePrivateLanServiceHandler<Order, OrderData>
    {
        protected override OrderData Process(Staff staff, Int32 client, Order data)
        {
            if (!Synchronizer.Ready)
            {
                return null;
            }

            // Takes the order lock before the staff lock, the same relative order the extra-fee
            // host handler uses.
            lock (DataHelper<OrderData>.Locker)
            {
                lock (DataHelper<StaffData>.Locker)
                {
                    if (data == null || !data.IsOnline)
                    {
                        return null;
                    }

                    if (!staff.IsAny(StaffPermissions.AcceptOnlineOrderViaPad))
                    {
                        return null;
                    }

                    OrderData stored = Cache<UInt64, OrderData>.Get(data.ID);

                    if (stored == null)
                    {
                        return null;
                    }

                    // A repeated accept gets the stored order back without a second log entry.
                    if ((stored.State & OrderStates.Accepted) > 0)
                    {
                        return stored;
                    }

                    DateTime now = Time.UtcNow;
                    OrderData newOrder = IndexedCache<OrderData>.GetClone(data.ID);
                    
                    newOrder.State |= OrderStates.Accepted;
                    newOrder.LastStaffID = staff.ID;
                    newOrder.LastUpdate = now;
            
                    OrderLog newLog = OrderLog.Create(newOrder, OrderActions.StateChanged, OrderStates.Accepted.ToString());

                    // If queuing fails, nothing is written locally and the caller gets null. Local
                    // data changes only once the update and its log are queued together.
                    if (!Synchronizer.Queue(new UpdateOrdersInstruction(newOrder), new AddOrderLogsInstruction(newLog)))
                    {
                        return null;
                    }

                    DataHelper<OrderData>.Update(newOrder);

                    return newOrder;
                }
            }
        }
    }
}
