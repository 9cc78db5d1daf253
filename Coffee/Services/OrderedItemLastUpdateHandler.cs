/*
 * Returns DataHelper's last update time for ordered item data; the OrderedItem in the request is
 * not read.
 */
using System;
using Shark.Components;
using Coffee.Data;
using Coffee.Business;
using Coffee.Common;

namespace Coffee.Services
{
    public class OrderedItemLastUpdateHandler : ServiceHandler<OrderedItem, DateTime>
    {
        protected override DateTime Process(ServiceRequestInfo<OrderedItem> info)
        {
            return DataHelper<OrderedItemData>.LastUpdate;
        }
    }
}
