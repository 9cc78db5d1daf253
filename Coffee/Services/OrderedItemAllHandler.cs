/*
 * Answers an ordered item listing request with the keys of the ordered item data cache and ignores
 * the request content.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;

namespace Coffee.Services
{
    public class OrderedItemAllHandler : ServiceHandler<OrderedItem, ulong[]>
    {
        protected override ulong[] Process(ServiceRequestInfo<OrderedItem> info)
        {
            return Cache<ulong, OrderedItemData>.Keys;
        }
    }
}
