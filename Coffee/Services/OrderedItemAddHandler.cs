/*
 * On the client, builds an OrderedItemAddData from the order and items in the request array and
 * returns false if it is invalid. Otherwise it sends the data to "Host.AddOrderedItems". When not
 * running as the host, it merges the returned orders and items locally, and it reports whether a
 * reply arrived.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using Shark;
using Shark.Common;
using Shark.Components;

namespace Coffee.Services
{
    public class OrderedItemAddHandler : ServiceHandler<object[], bool>
    {
        protected override bool Process(ServiceRequestInfo<object[]> info)
        {
            // Data[0] must be an Order and Data[1] an OrderingItem array, because other types
            // throw InvalidCastException here.
            var data = new OrderedItemAddData((Order)info.Data[0], (OrderingItem[])info.Data[1]);

            if (!data.IsValid)
                return false;

            var response = Client.Request<OrderedItemAddData, OrderResultData>("Host.AddOrderedItems", data, null);

            if (response != null && !Host.Started)
            {
                DataHelper<OrderData>.Update(response.Orders, true);
                DataHelper<OrderedItemData>.Update(response.Items, true);
            }

            return response != null;
        }
    }
}
