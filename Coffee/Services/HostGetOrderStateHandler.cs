/*
 * Answers a private LAN request with the stored state of the order whose ID it carries, read
 * through the host helper.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;

namespace Coffee.Services
{
	public class HostGetOrderStateHandler : CoffeePrivateLanServiceHandler<ulong, OrderStates>
	{
		protected override OrderStates Process(Staff staff, int client, ulong data)
		{
			return HostHelper.GetStoredOrderState(data);
		}
	}
}
