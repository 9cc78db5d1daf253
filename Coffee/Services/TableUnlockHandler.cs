using Shark.Components;

using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;

namespace Coffee.Services
{
    /// <summary>
    /// Releases the tables locked by this till. Returns false when it holds a lock on none of the
    /// given tables.
    /// </summary>
    public class TableUnlockHandler : ServiceHandler<Table[], bool>
    {
        protected override bool Process(ServiceRequestInfo<Table[]> info)
        {
            if (!ClientHelper.HasLockOnAny(info.Data))
                return false;
            lock (DataHelper<TableData>.Locker)
            {
                // The given tables' local locks are released before the host replies, so they are
                // gone even if the request fails; locks on other tables stay. Updates returned by
                // the host are applied only on a client, because a host already holds the data.
                ClientHelper.Unlock(info.Data);
                TableData[] data = Client.Request<Table[], TableData[]>("Host.UnlockTables", info.Data, null);
                if (data != null && !Networking.Host.Started)
                    DataHelper<TableData>.Update(data, true);
            }
            return true;
        }
    }
}
