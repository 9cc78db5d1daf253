using System;

using Shark;
using Shark.Components;

using Coffee.Data;
using Coffee.Common;
using Coffee.Networking;
using Coffee.Business;

namespace Coffee.Services
{
	/// <summary>
	/// Returns the ID of the first cached available order on the table that is not prebilled, or 0
	/// when none.
	/// </summary>
	public class TableOrderHandler : ServiceHandler<Table, UInt64>
	{
		protected override UInt64
		Process (ServiceRequestInfo<Table> info)
		{
			if (info.Data == null)
				return 0;

			var allOrderData = Cache<UInt64, OrderData>.Values;

			for (int i = 0; i < allOrderData.Length; i++)
			{
				// Cache order decides which order wins when several match.
				if (allOrderData[i].TableID == info.Data.ID && DataHelper<OrderData>.Available (allOrderData[i]) &&
					(allOrderData[i].State & OrderStates.Prebilled) == 0)
						return allOrderData [i].ID;
			}

			return 0;
		}
	}
}
