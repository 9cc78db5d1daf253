/*
 * Reports every menu item as available, even a null payload, by always returning true.
 */
using Shark;
using Shark.Components;

using Coffee.Data;
using Coffee.Networking;
using Coffee.Business;

namespace Coffee.Services
{
	public class MenuItemAvailableHandler : ServiceHandler<MenuItemData, bool>
	{
		protected override bool Process (ServiceRequestInfo<MenuItemData> info)
		{
			return true;
		}
	}
}
