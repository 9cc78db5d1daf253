/*
 * Answers an Order request with the OrderData cached under that order's ID.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;

namespace Coffee.Services
{
  public class OrderGetHandler : ServiceHandler<Order, OrderData>
  {
    protected override OrderData Process(ServiceRequestInfo<Order> info)
    {
      return Cache<ulong, OrderData>.Get(info.Data.ID);
    }
  }
}
