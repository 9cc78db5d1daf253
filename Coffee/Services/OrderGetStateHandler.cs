/*
 * Returns an order's state from local business data when the order is found there; otherwise it
 * forwards the ID to the host's order-state request, passing OrderStates.None as the default.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using Shark.Components;
namespace Coffee.Services
{
    public class OrderGetStateHandler : ServiceHandler<ulong, OrderStates>
    {
        protected override OrderStates Process(ServiceRequestInfo<ulong> info)
        {
            var order = BusinessData<Order, OrderData>.Get(info.Data);
            //Equals host state
            if (order != null) return order.State;
            //Send to host
            return Client.Request<ulong, OrderStates>("Host.GetOrderState", info.Data, OrderStates.None);
        }

    }
}
