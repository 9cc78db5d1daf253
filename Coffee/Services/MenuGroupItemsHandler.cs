/*
 * Returns the business objects for all cached menu items in the requested group, or an empty array
 * when no group is given.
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
	public class MenuGroupItemsHandler : ServiceHandler<MenuGroup, MenuItem[]>
	{
		protected override MenuItem [] Process (ServiceRequestInfo<MenuGroup> info)
		{
			if (info.Data == null)
				return new MenuItem [0];

			MenuItemData[] all = Cache<UInt64, MenuItemData>.Values;

			System.Collections.Generic.List<MenuItem> items = new System.Collections.Generic.List<MenuItem> ();

			for (int i = 0; i < all.Length; i++)
			{
				if (all [i].MenuGroupID == info.Data.ID)
				{
					// IDs for which MenuItem.Get returns null are skipped, so the result can be
					// shorter than the number of matching data rows.
					MenuItem t = MenuItem.Get (all [i].ID);

					if (t != null)
						items.Add (t);
				}
			}

			return items.ToArray ();
		}
	}
}
