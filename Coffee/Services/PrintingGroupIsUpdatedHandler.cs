/*
 * Returns whether printing group data was updated through DataHelper since the last call, and
 * resets the flag so it reports only later updates.
 */
using Shark;
using Shark.Components;
using Shark.Networking;

using Coffee.Data;
using Coffee.Business;
using Coffee.Common;

namespace Coffee.Services
{
    public class PrintingGroupIsUpdatedHandler : ServiceHandler<PrintingGroup, bool>
    {
        protected override bool Process(ServiceRequestInfo<PrintingGroup> info)
        {
            var result = DataHelper<PrintingGroupData>.IsUpdated;
            DataHelper<PrintingGroupData>.IsUpdated = false;

            return result;
        }
    }
}
