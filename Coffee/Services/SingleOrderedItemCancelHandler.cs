/*
 * Wraps one item in an array for the host's cancel service, returning false for a null item. When
 * Host.Started is false, the returned items and orders are stored locally. True means the host
 * replied.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using Shark.Components;

namespace Coffee.Services
{
    public class SingleOrderedItemCancelHandler : ServiceHandler<OrderedItem, bool>
    {
        protected override bool Process(ServiceRequestInfo<OrderedItem> info)
        {
            if (info.Data == null)
                return false;

            var rsp = Client.Request<OrderedItem[], OrderResultData>("Host.CancelOrderedItem", new[] { info.Data }, null);

            if (rsp != null && !Host.Started)
            {
                DataHelper<OrderedItemData>.Update(rsp.Items);
                DataHelper<OrderData>.Update(rsp.Orders);
            }

            return rsp != null;
        }
    }
}
