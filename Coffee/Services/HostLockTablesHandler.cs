/*
 * On the host, grants table locks to the calling client. Inside DataHelper<TableData>.Locker, each
 * available table is granted if it is unlocked, is already held by this client, or its current
 * holder answers the "Table.HasLock" request with false. Granted tables are taken as copies from
 * IndexedCache, stamped with one shared time, written back in one update and returned. Tables
 * still held by another client are left out of the result, and the caller can tell from that.
 */
using System.Collections.Generic;
using System.Linq;
using Coffee.Business;
using Coffee.Common;
using Coffee.Networking;
using Coffee.Data;
using Shark;

namespace Coffee.Services
{
    public class HostLockTablesHandler : CoffeePrivateLanServiceHandler<Table[], TableData[]>
    {
        protected override TableData[] Process(Staff staff, int clientID, Table[] data)
        {
            var list = new List<TableData>();

            // Any one of the four permissions is enough. A null array, or staff without any of
            // them, gets an empty array back.
            if (data != null && staff.IsAny(StaffPermissions.CanEditOrderItems | StaffPermissions.CanLockTable | StaffPermissions.CanEditTables | StaffPermissions.CanEditOnlineOrderItems))
            {
                lock (DataHelper<TableData>.Locker)
                {
                    var time = Time.UtcNow;

                    // sperre anfragen
                    for (int i = 0; i < data.Length; i++)
                    {
                        if (data[i] != null && data[i].Available)
                        {
                            var newData = IndexedCache<TableData>.GetClone(data[i].ID);

                            // The lock state is read from the table as the caller sent it. Locker
                            // holds a client ID as a string, so it is parsed back to an int to ask
                            // that client whether it still holds the lock.
                            if ((data[i].Locker == null || data[i].Locker == clientID.ToString()) ||
                                (!Host.Request<bool>(int.Parse(data[i].Locker), "Table.HasLock", data[i], false)))
                            {
                                newData.Locker = clientID.ToString();
                                newData.LastLockChanged = time;

                                list.Add(newData);
                            }
                        }
                    }

                    // Host Tabelle updaten
                    if (list.Count > 0)
                    {
                        DataHelper<TableData>.Update(list.ToArray(), true);
                        // The lock change time is the same value stamped on every granted table.
                        ClientHelper.LastTableLockChanged = time;
                    }
                }
            }

            return list.ToArray();
        }
    }
}
