/*
 * Returns an ordered item's state from the local lookup when the item is found. Otherwise it asks
 * the host through Host.GetOrderedItemState, with 0 as the default result.
 */
using System;

using Shark;
using Shark.Components;

using Coffee.Data;
using Coffee.Common;
using Coffee.Business;
using Coffee.Networking;

namespace Coffee.Services
{
	public class OrderedItemGetStateHandler : ServiceHandler<UInt64, Coffee.Data.OrderedItemStates>
	{
		protected override OrderedItemStates Process (ServiceRequestInfo<UInt64> info)
		{
			OrderedItem item = OrderedItem.Get (info.Data);

			if (item != null)
				return item.State;

			return Client.Request<UInt64, OrderedItemStates> ("Host.GetOrderedItemState", info.Data, 0);
		}
	}
}
