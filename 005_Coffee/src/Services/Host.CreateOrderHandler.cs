using Coffee.Business;
using Coffee.Data;
using Coffee.Networking;
using Shark.Components;

namespace Coffee.Services
{
  public class HostCreateOrderHandler : CoffeePrivateLanServiceHandler<OrderCreateData, OrderResultData>
  {
  }
}
