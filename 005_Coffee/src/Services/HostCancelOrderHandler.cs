using Shark;
using Shark.Components;
using Shark.Networking;

using Coffee.Data;
using Coffee.Common;
using Coffee.Business;
using Coffee.Networking;

namespace Coffee.Services
{
	/// <summary>
	/// No override; the request is handled entirely by the base private LAN handler.
	/// </summary>
	public class HostCancelOrderHandler : CoffeePrivateLanServiceHandler<Order, OrderResultData>
	{}
}
