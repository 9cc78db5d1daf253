/*
 * Collects the fees of an order by scanning every cached ordered item for those whose OrderID
 * matches the order and handing them, with the order, to HostHelper.GetOrderFees.
 */
using System.Linq;
using System.Collections.Generic;
using Coffee.Common;
using Coffee.Data;
using Coffee.Business;
using Shark.Components;

namespace Coffee.Services
{
	public class OrderFeesHandler : ServiceHandler<OrderData, AppliedFee[]>
	{
		protected override AppliedFee[] Process(ServiceRequestInfo<OrderData> info)
		{
			var orderedItems	= Cache<ulong, OrderedItemData>.Values;
			var items			= new List<OrderedItemData>();

			for (int i = 0; i < orderedItems.Length; i++)
			{
				if (orderedItems[i].OrderID == info.Data.ID)
					items.Add(orderedItems[i]);
			}

			return HostHelper.GetOrderFees(info.Data, items.ToArray());
		}
	}
}
