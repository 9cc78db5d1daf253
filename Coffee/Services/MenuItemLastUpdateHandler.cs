/*
 * Returns DataHelper's last update time for menu item data; the MenuItem in the request is not
 * read.
 */
using System;
using Shark.Components;
using Coffee.Data;
using Coffee.Business;
using Coffee.Common;

namespace Coffee.Services
{
    public class MenuItemLastUpdateHandler : ServiceHandler<MenuItem, DateTime>
    {
        protected override DateTime Process(ServiceRequestInfo<MenuItem> info)
        {
            return DataHelper<MenuItemData>.LastUpdate;
        }
    }
}
