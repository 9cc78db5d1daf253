/*
 * Returns DataHelper's last update time for order data; the Order in the request is not read.
 */
using System;
using Shark.Components;
using Coffee.Data;
using Coffee.Business;
using Coffee.Common;

namespace Coffee.Services
{
    public class OrderLastUpdateHandler : ServiceHandler<Order, DateTime>
    {
        protected override DateTime Process(ServiceRequestInfo<Order> info)
        {
            return DataHelper<OrderData>.LastUpdate;
        }
    }
}
