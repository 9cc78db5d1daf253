/*
 * A table is available when it is not locked, or when it is locked but some cached order refers to
 * it; a null table is unavailable.
 */
using System;

using Shark;
using Shark.Components;

using Coffee.Data;
using Coffee.Networking;
using Coffee.Common;
using Coffee.Business;

namespace Coffee.Services
{
	public class TableAvailableHandler : ServiceHandler<TableData, bool>
	{
		protected override bool Process (ServiceRequestInfo<TableData> info)
		{
			if (info.Data == null)
				return false;

			if ((info.Data.State & TableStates.Locked) == 0)
				return true;

			OrderData[] all = Cache<UInt64, OrderData>.Values;

			foreach (OrderData c in all)
			{
				if (c.TableID == info.Data.ID)
					return true;
			}

			return  false;
		}
	}
}
