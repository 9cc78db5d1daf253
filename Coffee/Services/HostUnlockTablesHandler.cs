/*
 * Releases the table locks a LAN client holds and returns the changed table records. Under the
 * table data lock, each available table whose Locker equals the client ID as text gets a cloned
 * record with the lock cleared. That batch is written through DataHelper.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using System.Collections.Generic;

namespace Coffee.Services
{
    public class HostUnlockTablesHandler : CoffeePrivateLanServiceHandler<Table[], TableData[]>
    {
        protected override TableData[] Process(Staff staff, int clientID, Table[] data)
        {
            var localLocked = new List<TableData>();

            lock (DataHelper<TableData>.Locker)
            {
                // One timestamp is shared by every released table and by ClientHelper's last lock
                // change time.
                var now = Time.UtcNow;

                for (var i = 0; i < data.Length; i++)
                    if (data[i].Available && data[i].Locker == clientID.ToString())
                    {
                        var td = IndexedCache<TableData>.GetClone(data[i].ID);

                        td.Locker = null;
                        td.LastLockChanged = now;

                        localLocked.Add(td);
                    }

                // With nothing released, neither stored data nor the last lock change time is
                // touched.
                if (localLocked.Count > 0)
                {
                    DataHelper<TableData>.Update(localLocked.ToArray(), true);
                    ClientHelper.LastTableLockChanged = now;
                }

                return localLocked.ToArray();
            }
        }
    }
}
