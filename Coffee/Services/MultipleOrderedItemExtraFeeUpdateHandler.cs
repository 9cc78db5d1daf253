/*
 * A client-side service that turns each row of [OrderedItem, AppliedFee, AppliedFee] into an
 * extra-fee update and sends them all in one "Host.UpdateOrderedItemExtraFee" request. On
 * processes that are not the host, the returned items and orders are written to the local cache.
 * It returns false only when the reply is null.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using Shark.Components;

namespace Coffee.Services
{
    public class MultipleOrderedItemExtraFeeUpdateHandler : ServiceHandler<object[][], bool>
    {
        protected override bool Process(ServiceRequestInfo<object[][]> info)
        {
            var data = new OrderedItemExtraFeeUpdateData[info.Data.Length];

            // Every row must hold at least three elements of these types in this order, or the
            // casts throw.
            for (var i = 0; i < info.Data.Length; i++)
            {
                data[i] = new OrderedItemExtraFeeUpdateData((OrderedItem)info.Data[i][0],
                    (AppliedFee)info.Data[i][1], (AppliedFee)info.Data[i][2]);
            }

            var result = Client.Request<OrderedItemExtraFeeUpdateData[], OrderResultData>("Host.UpdateOrderedItemExtraFee", data);

            if (result == null)
            {
                return false;
            }

            // Only processes that are not the host apply the reply to their own cache.
            if (!Networking.Host.Started)
            {
                DataHelper<OrderedItemData>.Update(result.Items);
                DataHelper<OrderData>.Update(result.Orders);
            }

            return true;
        }
    }
}
