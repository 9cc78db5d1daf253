/*
 * An order counts as available when it is present and has neither the Cancelled nor the Completed
 * flag set.
 */
using Shark;
using Shark.Components;

using Coffee.Data;
using Coffee.Networking;
using Coffee.Business;

namespace Coffee.Services
{
	public class OrderAvailableHandler : ServiceHandler<OrderData, bool>
	{
		protected override bool Process (ServiceRequestInfo<OrderData> info)
		{
			return (info.Data != null) && ((info.Data.State & (OrderStates.Cancelled | OrderStates.Completed)) == 0);
		}
	}
}
