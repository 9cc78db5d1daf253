/*
 * Returns DataHelper's last update time for staff data; the Staff in the request is not read.
 */
using System;
using Shark.Components;
using Coffee.Data;
using Coffee.Business;
using Coffee.Common;

namespace Coffee.Services
{
    public class StaffLastUpdateHandler : ServiceHandler<Staff, DateTime>
    {
        protected override DateTime Process(ServiceRequestInfo<Staff> info)
        {
            return DataHelper<StaffData>.LastUpdate;
        }
    }
}
