/*
 * Reprints a saved order. The client handler forwards the saved name to the host, and the host
 * handler prints it for staff with cashiering or delivering permission.
 */
using Shark;
using Shark.Networking;
using Shark.Common;
using Shark.Components;
using ProtoBuf;
using Coffee.Printing;
using Coffee.Business;
using Coffee.Data;
using Coffee.Printing;
using Coffee.Common;
using Coffee.Networking;
using Coffee.Synchronization;

namespace Coffee.Services
{
	public class OrderReprintHandler : ServiceHandler<string, bool>
	{
		protected override bool Process(ServiceRequestInfo<string> info)
		{
			if(info.Data == null)
				return false;

			return Client.Request<string, bool>("Host.ReprintOrder", info.Data);
		}
	}

	public class HostReprintOrderHandler : CoffeePrivateLanServiceHandler<string, bool>
	{
		protected override bool Process(Business.Staff staff, int client, string data)
		{
			if(data == null || !staff.IsAny(StaffPermissions.CASHIERING | StaffPermissions.DELIVERING))
				return false;

			// ".o" is appended to the name, and true is passed where the checkout print passes
			// false; true is returned once the call comes back.
			HostHelper.PrintOrder(data + ".o", true);

			return true;
		}
	}
}
