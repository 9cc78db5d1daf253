using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;
using System.Collections.Generic;

namespace Coffee.Services
{
  /// <summary>
    /// زمانی کاربرد دارد که یک کلاینت در شبکه اگر بخواهد لیست آیتم های سفارش (فاکتور) را با استفاده از <see cref="Order"/> دریافت نماید
    /// </summary>
  public class OrderItemsHandler : ServiceHandler<Order, OrderedItem[]>
  {
    protected override OrderedItem[] Process(ServiceRequestInfo<Order> info)
    {
      // The object cast makes this a reference null check, skipping any overloaded == on Order.
      if ((object)info.Data == null)
        return new OrderedItem[0];

      var result = new List<OrderedItem>();

      // Scans every cached ordered item; matches whose business object does not load are left out.
      foreach (var i in Cache<ulong, OrderedItemData>.Values)
        if (i.OrderID == info.Data.ID && BusinessData<OrderedItem, OrderedItemData>.Get(i.ID) is OrderedItem k)
          result.Add(k);

      return result.ToArray();
    }
  }
}
