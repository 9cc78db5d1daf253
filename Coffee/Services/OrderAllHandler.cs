/*
 * Answers an order listing request with the keys of the order data cache and ignores the request
 * content.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;

namespace Coffee.Services
{
    public class OrderAllHandler : ServiceHandler<Order, ulong[]>
    {
        protected override ulong[] Process(ServiceRequestInfo<Order> info)
        {
            return Cache<ulong, OrderData>.Keys;
        }
    }
}
