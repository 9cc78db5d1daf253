/*
 * Answers a private LAN request for an ordered item's state by returning the host's stored state
 * for the given item ID.
 */
using System;

using Shark;
using Shark.Components;
using Shark.Networking;

using Coffee.Data;
using Coffee.Common;
using Coffee.Business;
using Coffee.Networking;

namespace Coffee.Services
{
	public class HostGetOrderedItemStateHandler : CoffeePrivateLanServiceHandler<UInt64, OrderedItemStates>
	{
		protected override OrderedItemStates Process (Staff staff, Int32 client, ulong data)
		{
			return HostHelper.GetStoredItemState (data);
		}
	}
}
