/*
 * Returns the cached time of the most recent staff image update, or BeginOfTime when none has been
 * recorded.
 */
using Coffee.Common;
using System;
using Shark.Components;

namespace Coffee.Services
{
    public class StaffLastestImageUpdateHandler : ServiceHandler<object, DateTime>
    {
        protected override System.DateTime Process(ServiceRequestInfo<object> info)
        {
            return Cache<String, DateTime>.Get("staff-image-lastest-ctime", GlobalSettings.BeginOfTime);
        }
    }
}
