/*
 * Returns the OrderedItemData held in the ulong-keyed cache under the requested ordered item's ID.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;

namespace Coffee.Services
{
  public class OrderedItemGetHandler : ServiceHandler<OrderedItem, OrderedItemData>
  {
    protected override OrderedItemData Process(ServiceRequestInfo<OrderedItem> info)
    {
      return Cache<ulong, OrderedItemData>.Get(info.Data.ID);
    }
  }
}
