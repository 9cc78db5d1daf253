/*
 * Returns whether fee data was updated through DataHelper since the last call, and resets the flag
 * so it reports only later updates.
 */
using Shark;
using Shark.Components;
using Shark.Networking;

using Coffee.Data;
using Coffee.Business;
using Coffee.Common;

namespace Coffee.Services
{
    public class FeeIsUpdatedHandler : ServiceHandler<Fee, bool>
    {
        protected override bool Process(ServiceRequestInfo<Fee> info)
        {
            var result = DataHelper<FeeData>.IsUpdated;
            DataHelper<FeeData>.IsUpdated = false;

            return result;
        }
    }
}
