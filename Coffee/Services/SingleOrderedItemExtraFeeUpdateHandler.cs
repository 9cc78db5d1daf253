/*
 * Single-item form of the extra-fee update. Data [0] to [2] must be OrderedItem, AppliedFee and
 * AppliedFee. They are sent as a one-element array to "Host.UpdateOrderedItemExtraFee", and the
 * reply is cached locally only when this process is not the host. A null reply gives false.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using Shark.Components;

namespace Coffee.Services
{
    public class SingleOrderedItemExtraFeeUpdateHandler : ServiceHandler<object[], bool>
    {
        protected override bool Process(ServiceRequestInfo<object[]> info)
        {
            var data = new[] { new OrderedItemExtraFeeUpdateData((OrderedItem)info.Data[0],
                (AppliedFee)info.Data[1], (AppliedFee)info.Data[2]) };

            var result = Client.Request<OrderedItemExtraFeeUpdateData[], OrderResultData>("Host.UpdateOrderedItemExtraFee", data);

            if (result == null)
            {
                return false;
            }

            if (!Networking.Host.Started)
            {
                DataHelper<OrderedItemData>.Update(result.Items);
                DataHelper<OrderData>.Update(result.Orders);
            }

            return true;
        }
    }
}
