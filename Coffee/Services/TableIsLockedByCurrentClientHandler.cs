/*
 * Tells whether this client holds the lock on one table by passing a one-element array to
 * ClientHelper.HasAllLocks; a null request or table gives false.
 */
using Shark.Common;
using Shark.Components;
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;

namespace Coffee.Services
{
    public class TableIsLockedByCurrentClientHandler : ServiceHandler<Table, bool>
    {
        protected override bool Process(ServiceRequestInfo<Table> info)
        {
            if (info == null || info.Data == null)
                return false;

            return ClientHelper.HasAllLocks(new[] { info.Data });
        }
    }
}
