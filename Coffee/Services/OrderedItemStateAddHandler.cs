/*
 * Client side of adding a state to ordered items: info.Data[0] holds the items and info.Data[1]
 * the state. It sends them to the host as "Host.AddOrderedItemState" and applies the returned
 * items and orders when this device is not the host.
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
	public class OrderedItemStateAddHandler : ServiceHandler<object[], bool>
	{
		protected override bool Process (ServiceRequestInfo<object[]> info)
		{
			OrderedItemStateAddData data = new OrderedItemStateAddData((OrderedItemStates)info.Data[1], (OrderedItem[])info.Data[0]);
			if(!data.IsValid)
				return false;

			OrderResultData result = Client.Request<OrderedItemStateAddData, OrderResultData>("Host.AddOrderedItemState", data);
			if(result != null && !Host.Started)
			{
				if(result.Items != null)
					DataHelper<OrderedItemData>.Update(result.Items);
				if(result.Orders != null)
					DataHelper<OrderData>.Update(result.Orders);
			}

			// True only when at least one item changed; the host returns an empty Items array when
			// every item already had the state, which gives false here.
			return result != null && result.Items != null && result.Items.Length > 0;
		}
	}
}
