/*
 * Treats a table group as available only when at least one cached table belongs to it; a null
 * group is unavailable.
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
	public class TableGroupAvailableHandler : ServiceHandler<TableGroupData, bool>
	{
		protected override bool Process (ServiceRequestInfo<TableGroupData> info)
		{
			if (info.Data == null)
				return false;

			TableData[] all = Cache<UInt64, TableData>.Values;

			foreach (TableData t in all)
			{
				if (t.GroupID == info.Data.ID)
					return true;
			}

			return  false;
		}
	}
}
