/*
 * Returns DataHelper's last update time for menu group data; the MenuGroup in the request is not
 * read.
 */
using System;
using Shark.Components;
using Coffee.Data;
using Coffee.Business;
using Coffee.Common;

namespace Coffee.Services
{
    public class MenuGroupLastUpdateHandler : ServiceHandler<MenuGroup, DateTime>
    {
        protected override DateTime Process(ServiceRequestInfo<MenuGroup> info)
        {
            return DataHelper<MenuGroupData>.LastUpdate;
        }
    }
}
