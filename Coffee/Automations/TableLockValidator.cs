/*
 * A background worker that looks for table locks that should be released and releases them, then
 * sleeps 500 ms before the next pass. On the host, a table whose lock last changed at least 5
 * seconds ago is unlocked, unless this process holds it in ClientHelper's lock set or the client
 * named in Locker answers "Table.HasLock" with true. On a client, a table locked under this
 * client's slave token but missing from ClientHelper's lock set is handed back through
 * "Host.UnlockTables". Each branch releases at most one table per pass.
 */
using System.Threading;
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using Shark.Common;
using Shark.Components;

namespace Coffee.Automations
{
    public class TableLockValidator : SingleThreadedWorker, IAutomation
    {
        /// <summary>
        /// Index in the key array where each scan in WorkOnce starts.
        /// </summary>
        private int lastIndex;

        protected override void WorkOnce()
        {
            // The key array is read once per pass, and both loops index into it by position.
            var keys = Cache<ulong, TableData>.Keys;

            if (Host.Started)
            {
                for (var i = lastIndex; i < keys.Length; i++)
                {
                    // The lock is taken per table, so the check and the write-back for one table
                    // happen under the same lock used by other TableData writers.
                    lock (DataHelper<TableData>.Locker)
                    {
                        var table = IndexedCache<TableData>.GetClone(keys[i]);

                        if (table == null)
                        {
                            continue;
                        }

                        if (table.Locker != null)
                        {
                            // The 5-second grace period skips recently changed locks. A lock taken
                            // 3 seconds ago is left alone and checked again on a later pass.
                            if ((Time.UtcNow - table.LastLockChanged).TotalSeconds >= 5)
                            {
                                // The lock survives if this process still holds the table locally,
                                // or if the client whose id is stored as text in Locker confirms
                                // over the network that it still holds it.
                                if (ClientHelper.HasAllLocks(table) || Host.Request<bool>(int.Parse(table.Locker),
                                    "Table.HasLock", Table.Get(table.ID), false))
                                {
                                    continue;
                                }

                                // The same timestamp goes on the table and on
                                // ClientHelper.LastTableLockChanged, and the table is written back
                                // to the cache through Update.
                                var now = Time.UtcNow;
                                table.Locker = null;
                                table.LastLockChanged = now;
                                DataHelper<TableData>.Update(table);
                                ClientHelper.LastTableLockChanged = now;
                                lastIndex = (i + 1) % keys.Length;

                                // Only one stale lock is released per pass. Any others wait for
                                // later passes after the sleep.
                                break;
                            }
                        }
                    }
                }

                lastIndex = 0;
            }
            else if (Client.Started)
            {
                for (var i = lastIndex; i < keys.Length; i++)
                {
                    lock (DataHelper<TableData>.Locker)
                    {
                        var table = IndexedCache<TableData>.GetClone(keys[i]);

                        if (table == null || table.Locker == null)
                        {
                            continue;
                        }

                        // Applies only to tables whose Locker is this client's own slave token.
                        if (Server.SlaveTokenID.ToString() == table.Locker)
                        {
                            // The table is locked on the host under this client's token, but the
                            // local lock set no longer contains it, so the host is asked to
                            // release it.
                            if (!ClientHelper.HasAllLocks(table))
                            {
                                var bizTable = Table.Get(keys[i]);

                                if (bizTable == null)
                                {
                                    continue;
                                }

                                var result = Client.Request<Table[], TableData[]>("Host.UnlockTables", new[] { bizTable }, null);

                                if (result != null)
                                {
                                    // A null reply leaves the cache unchanged, and the table is
                                    // looked at again on a later pass.
                                    DataHelper<TableData>.Update(result);
                                }

                                lastIndex = (i + 1) % keys.Length;

                                break;
                            }
                        }
                    }
                }

                lastIndex = 0;
            }

            // Sets the pace of the loop. A pass runs about every half second, even when there is
            // nothing to do.
            Thread.Sleep(500);
        }

        /// <summary>
        /// The IAutomation members forward to the worker's own Start, Stop and IsRunning.
        /// </summary>
        void IAutomation.Start()
        {
            Start();
        }

        void IAutomation.Stop()
        {
            Stop();
        }

        bool IAutomation.IsRunning
        {
            get { return IsRunning; }
        }
    }
}
