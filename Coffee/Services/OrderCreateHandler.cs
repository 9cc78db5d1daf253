/*
 * Client side of order creation: wraps a table and its ordering items, sends them to
 * Host.CreateOrder, and caches the result locally when this node is not the host.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using Shark.Components;

namespace Coffee.Services
{
  public class OrderCreateHandler : ServiceHandler<object[], bool>
  {
    protected override bool Process(ServiceRequestInfo<object[]> info)
    {
      // info.Data must hold a Table at index 0 and an OrderingItem array at index 1.
      var data = new OrderCreateData((Table)info.Data[0], (OrderingItem[])info.Data[1]);

      if (!data.IsValid)
        return false;

      var result = Client.Request<OrderCreateData, OrderResultData>("Host.CreateOrder", data, null);

      // در صورتی که این گره سرور نباشد، اطلاعات جدید باید به حافظه محلی اضافه گردد
      if (result != null && !Host.Started)
      {
        DataHelper<OrderData>.Update(result.Orders, true);
        DataHelper<OrderedItemData>.Update(result.Items, true);
      }

      // Success means the host returned a result.
      return result != null;
    }
  }
}
