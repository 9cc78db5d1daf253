/*
 * An ordered item counts as available when it is present and has neither the Cancelled nor the
 * Completed flag set.
 */
using Shark;
using Shark.Components;

using Coffee.Data;
using Coffee.Networking;
using Coffee.Business;

namespace Coffee.Services
{
	public class OrderedItemAvailableHandler : ServiceHandler<OrderedItemData, bool>
	{
		protected override bool Process (ServiceRequestInfo<OrderedItemData> info)
		{
			return (info.Data != null) && ((info.Data.State & (OrderedItemStates.Cancelled | OrderedItemStates.Completed)) == 0);
		}
	}
}
