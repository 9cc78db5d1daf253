/*
 * Reports whether staff data changed through DataHelper since the previous call, then clears the
 * flag so later calls see only newer updates.
 */
using Shark;
using Shark.Components;
using Shark.Networking;

using Coffee.Data;
using Coffee.Business;
using Coffee.Common;

namespace Coffee.Services
{
    public class StaffIsUpdatedHandler : ServiceHandler<Staff, bool>
    {
        protected override bool Process(ServiceRequestInfo<Staff> info)
        {
            var result = DataHelper<StaffData>.IsUpdated;
            DataHelper<StaffData>.IsUpdated = false;

            return result;
        }
    }
}
