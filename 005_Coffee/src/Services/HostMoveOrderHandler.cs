using Coffee.Business;
using Coffee.Data;
using Coffee.Networking;
using Shark.Components;

namespace Coffee.Services
{
    /// <summary>
    /// Host-side endpoint for "Host.MoveOrder" requests.
    /// </summary>
    public class HostMoveOrderHandler : CoffeePrivateLanServiceHandler<OrderMoveData, OrderResultData>
    {
    }
}
