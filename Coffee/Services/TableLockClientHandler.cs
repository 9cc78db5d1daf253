/*
 * On the client, makes sure this client holds the locks on the given tables. It returns true at
 * once if it already holds them all. Otherwise, under the table store lock, it asks
 * "Host.LockTables", records the granted tables and reports whether all are held now.
 */
using Shark;
using Shark.Common;
using Shark.Components;
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;

namespace Coffee.Services
{
    public class TableLockClientHandler : ServiceHandler<Table[], bool>
    {
        protected override bool Process(ServiceRequestInfo<Table[]> info)
        {
            if (info.Data == null)
                return false;

            if (ClientHelper.HasAllLocks(info.Data))
                return true;

            lock (DataHelper<TableData>.Locker)
            {
                var response = Client.Request<Table[], TableData[]>("Host.LockTables", info.Data);

                // Selbstschutz beim Selfrequest
                if (response == null)
                    return false;

                ClientHelper.Lock(response);

                // Nur beim Client updaten
                if (!Host.Started)
                    DataHelper<TableData>.Update(response, true);

                // A partial grant returns false, but the locks that were granted stay recorded.
                return ClientHelper.HasAllLocks(info.Data);
            }
        }
    }
}
