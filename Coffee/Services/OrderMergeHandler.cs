/*
 * A client-side service that locks both tables, asks the host to run "Host.MergeOrders", applies
 * the result to the local cache when this process is not the host, and then always releases both
 * tables asynchronously. It returns true only when the host sends back a result.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using Shark.Components;

namespace Coffee.Services
{
    public class OrderMergeHandler : ServiceHandler<object[], bool>
    {
        protected override bool Process(ServiceRequestInfo<object[]> info)
        {
            var data = new OrderMergeData((Order)info.Data[0], (Order)info.Data[1]);

            if (!data.IsValid)
            {
                return false;
            }

            // If locking fails, both tables are still released, so any lock taken during the
            // attempt is not left held.
            if (!Table.Lock(data.Source.Table, data.Target.Table))
            {
                Table.UnlockASync(data.Source.Table, data.Target.Table);

                return false;
            }

            // The tables are kept in locals so the same pair is released after the request.
            var sourceTable = data.Source.Table;
            var targetTable = data.Target.Table;
            var result = Client.Request<OrderMergeData, OrderResultData>("Host.MergeOrders", data);

            if (result != null && !Networking.Host.Started)
            {
                DataHelper<OrderData>.Update(result.Orders);
                DataHelper<OrderedItemData>.Update(result.Items);
            }

            Table.UnlockASync(sourceTable, targetTable);

            return result != null;
        }
    }
}
