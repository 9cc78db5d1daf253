/*
 * Moves selected ordered items from a source table to a target table. It locks both tables and
 * asks the host to split the orders. When this machine is not the host, it applies the returned
 * orders and items locally. It then releases the table locks.
 */
using System;
using System.Linq.Expressions;
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;
using Coffee.Networking;
using Coffee.Synchronization;

namespace Coffee.Services
{
    public class OrderSplitHandler : ServiceHandler<Object[], Boolean>
    {
        protected override Boolean Process(ServiceRequestInfo<Object[]> info)
        {
            // Elements are the source table, the target table, then the ordered items.
            OrderSplitData data = new OrderSplitData((Business.Table)info.Data[0], (Business.Table)info.Data[1], (OrderedItem[])info.Data[2]);

            if (!data.IsValid)
            {
                return false;
            }

            // A failed lock attempt can leave one table held, so both are released before
            // returning.
            if (!Business.Table.Lock(data.Source, data.Target))
            {
                Business.Table.UnlockASync(data.Source, data.Target);
                return false;
            }

            OrderResultData result = Client.Request<OrderSplitData, OrderResultData>("Host.SplitOrders", data);

            if (result != null && !Host.Started)
            {
                DataHelper<OrderData>.Update(result.Orders);
                DataHelper<OrderedItemData>.Update(result.Items);
                
            }

            // Released whether or not the host request returned a result.
            Business.Table.UnlockASync(data.Source, data.Target);

            return result != null;
        }
    }
}
