/*
 * Forwards a batch of items to the host's cancel service, returning false for an empty or null
 * batch. When Host.Started is false, the returned items and orders are copied into local data. The
 * result is true whenever the host answered.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using Shark.Components;

namespace Coffee.Services
{
    public class MultipleOrderedItemCancelHandler : ServiceHandler<OrderedItem[], bool>
    {
        protected override bool Process(ServiceRequestInfo<OrderedItem[]> info)
        {
            if (info.Data == null || info.Data.Length == 0)
                return false;

            var rsp = Client.Request<OrderedItem[], OrderResultData>("Host.CancelOrderedItem", info.Data, null);

            if (rsp != null && !Host.Started)
            {
                DataHelper<OrderedItemData>.Update(rsp.Items);
                DataHelper<OrderData>.Update(rsp.Orders);
            }

            return rsp != null;
        }
    }
}
