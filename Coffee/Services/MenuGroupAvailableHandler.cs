/*
 * Treats a menu group as available only when at least one cached menu item belongs to it; a null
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
	public class MenuGroupAvailableHandler : ServiceHandler<MenuGroupData, bool>
	{
		protected override bool Process (ServiceRequestInfo<MenuGroupData> info)
		{
			if (info.Data == null)
				return false;

			MenuItemData[] all = Cache<UInt64, MenuItemData>.Values;

			// The scan stops at the first matching item.
			foreach (MenuItemData m in all)
			{
				if (m.MenuGroupID == info.Data.ID)
					return true;
			}

			return false;
		}
	}
}
