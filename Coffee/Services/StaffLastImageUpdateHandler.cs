/*
 * Returns when a staff member's image was last stored, read from a cache key built from the staff
 * ID. It returns BeginOfTime for null input or when there is no entry.
 */
using Coffee.Business;
using Coffee.Common;
using System;
using Shark.Components;

namespace Coffee.Services
{
    public class StaffLastImageUpdateHandler : ServiceHandler<Staff, DateTime>
    {
        protected override System.DateTime Process(ServiceRequestInfo<Staff> info)
        {
            if (info.Data == null)
            {
                return GlobalSettings.BeginOfTime;
            }

            return Cache<String, DateTime>.Get("staff-image-ctime-" + info.Data.ID, GlobalSettings.BeginOfTime);
        }
    }
}
