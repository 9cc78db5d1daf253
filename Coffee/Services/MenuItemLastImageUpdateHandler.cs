/*
 * Returns the stored image timestamp of a menu item from the DateTime cache, or BeginOfTime when
 * the item is null or has no entry.
 */
using System;
using Coffee.Common;
using Coffee.Data;
using Coffee.Business;
using Shark.Components;

namespace Coffee.Services
{
	public class MenuItemLastImageUpdateHandler : ServiceHandler<MenuItem, DateTime>
	{
		protected override DateTime Process(ServiceRequestInfo<MenuItem> info)
		{
			if (info.Data == null)
				return GlobalSettings.BeginOfTime;

			return Cache<string, DateTime>.Get("menu-item-image-ctime-" + info.Data.ID, GlobalSettings.BeginOfTime);
		}
	}
}
