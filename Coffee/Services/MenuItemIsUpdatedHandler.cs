/*
 * Reports whether menu item data changed through DataHelper since the previous call, then clears
 * the flag so later calls see only newer updates.
 */
using Shark;
using Shark.Components;
using Shark.Networking;

using Coffee.Data;
using Coffee.Business;
using Coffee.Common;

namespace Coffee.Services
{
    public class MenuItemIsUpdatedHandler : ServiceHandler<MenuItem, bool>
    {
        protected override bool Process(ServiceRequestInfo<MenuItem> info)
        {
            var result = DataHelper<MenuItemData>.IsUpdated;
            DataHelper<MenuItemData>.IsUpdated = false;

            return result;
        }
    }
}
