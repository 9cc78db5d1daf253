/*
 * Holds the client-side record of which tables this process has locked, as a static list of table
 * IDs guarded by a monitor on the list itself. Lock replaces the whole set, Unlock removes chosen
 * IDs, and the HasLockOnAny and HasAllLocks overloads query it. TableLockValidator relies on these
 * answers when deciding whether a lock is stale. The class also keeps the last lock-change time,
 * the current staff member, and a cache reset for processes that are not the host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Net.Sockets;
using Shark.Networking;
using Coffee.Data;
using Coffee.Business;
using Coffee.Automations;

namespace Coffee.Common
{
    internal static class ClientHelper
    {
        /// <summary>
        /// Serves as both the data and the lock object. Every member reads or writes it only inside
        /// lock(LockedTables). Because it is a List, duplicates are possible. Lock(t, t) stores t's
        /// ID twice, and a single Unlock(t) then removes only one copy, so t still counts as
        /// locked.
        /// </summary>
        private static List<ulong> LockedTables = new List<ulong>();
        /// <summary>
        /// Starts at BeginOfTime. TableLockValidator sets it whenever the host clears a stale lock.
        /// </summary>
        public static DateTime LastTableLockChanged = GlobalSettings.BeginOfTime;
        public static Staff CurrentStaff { get; set; }

        /// <summary>
        /// The count includes duplicate IDs.
        /// </summary>
        public static int LockCount
        {
            get
            {
                lock (LockedTables)
                {
                    return LockedTables.Count;
                }
            }
        }

        /// <summary>
        /// Runs only when this process is not the host, so the host's own cache is never wiped.
        /// Each cache is emptied and each DataHelper LastUpdate goes back to BeginOfTime. The
        /// LastUpdate handlers return those values, so after a reset they report BeginOfTime.
        /// </summary>
        public static void ClearCache()
        {
            if (!Networking.Host.Started)
            {
                Cache<ulong, PrintingGroupData>.Clear();
                Cache<ulong, PrinterData>.Clear();
                Cache<ulong, CurrencyData>.Clear();
                Cache<ulong, FeeData>.Clear();
                Cache<ulong, MenuGroupData>.Clear();
                Cache<ulong, MenuItemData>.Clear();
                Cache<ulong, OrderData>.Clear();
                Cache<ulong, OrderedItemData>.Clear();
                Cache<ulong, StaffData>.Clear();
                Cache<ulong, TableData>.Clear();
                Cache<ulong, TableGroupData>.Clear();
                Cache<ulong, NoteData>.Clear();
                Cache<string, ConfigurationData>.Clear();
                Cache<string, ulong[]>.Clear();
                Cache<string, string>.Clear();
                Cache<string, DateTime>.Clear();
                Cache<string, int>.Clear();

                var beginOfTime = GlobalSettings.BeginOfTime;

                DataHelper<NoteData>.LastUpdate = beginOfTime;
                DataHelper<TableGroupData>.LastUpdate = beginOfTime;
                DataHelper<TableData>.LastUpdate = beginOfTime;
                DataHelper<StaffData>.LastUpdate = beginOfTime;
                DataHelper<OrderedItemData>.LastUpdate = beginOfTime;
                DataHelper<OrderData>.LastUpdate = beginOfTime;
                DataHelper<MenuItemData>.LastUpdate = beginOfTime;
                DataHelper<MenuGroupData>.LastUpdate = beginOfTime;
                DataHelper<FeeData>.LastUpdate = beginOfTime;
                DataHelper<CurrencyData>.LastUpdate = beginOfTime;
                DataHelper<PrinterData>.LastUpdate = beginOfTime;
                DataHelper<PrintingGroupData>.LastUpdate = beginOfTime;
                // After the clear, a table record with ID 0 is stored again, so key 0 is still
                // present in the TableData cache.
                Cache<ulong, TableData>.Set(0, TableData.Create(0, "", 0, TableStates.Online, GlobalSettings.BeginOfTime, GlobalSettings.BeginOfTime));
            }
        }

        /// <summary>
        /// Replaces the set instead of adding to it. Lock(a) followed by Lock(b) leaves only b
        /// locked. A null array empties the set, and null entries are skipped.
        /// </summary>
        public static void Lock(params Table[] tables)
        {
            lock (LockedTables)
            {
                LockedTables.Clear();

                if (tables == null)
                {
                    return;
                }

                for (var i = 0; i < tables.Length; i++)
                {
                    if (tables[i] != null)
                    {
                        LockedTables.Add(tables[i].ID);
                    }
                }
            }
        }

        /// <summary>
        /// Same replace-the-set behaviour as the Table overload, keyed by TableData.ID.
        /// </summary>
        public static void Lock(params TableData[] tables)
        {
            lock (LockedTables)
            {
                LockedTables.Clear();

                if (tables == null)
                {
                    return;
                }

                for (var i = 0; i < tables.Length; i++)
                {
                    if (tables[i] != null)
                    {
                        LockedTables.Add(tables[i].ID);
                    }
                }
            }
        }

        /// <summary>
        /// Releases only the given tables from the lock set; null entries or a null array release
        /// nothing.
        /// </summary>
        public static void Unlock(params Table[] tables)
        {
            lock (LockedTables)
            {
                if (tables == null)
                {
                    return;
                }

                for (var i = 0; i < tables.Length; i++)
                {
                    if (tables[i] != null)
                    {
                        LockedTables.Remove(tables[i].ID);
                    }
                }
            }
        }

        /// <summary>
        /// Drops every ID, including duplicates.
        /// </summary>
        public static void ClearTableLocks()
        {
            lock (LockedTables)
            {
                LockedTables.Clear();
            }
        }

        /// <summary>
        /// Returns true as soon as one non-null table is in the set. A null array, an empty array,
        /// or only null entries all give false.
        /// </summary>
        public static bool HasLockOnAny(params Table[] tables)
        {
            lock (LockedTables)
            {
                if (tables == null)
                {
                    return false;
                }

                for (var i = 0; i < tables.Length; i++)
                {
                    if (tables[i] != null && LockedTables.Contains(tables[i].ID))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// TableData counterpart of the overload above, with the same null and empty results.
        /// </summary>
        public static bool HasLockOnAny(params TableData[] tables)
        {
            lock (LockedTables)
            {
                if (tables == null)
                {
                    return false;
                }

                for (var i = 0; i < tables.Length; i++)
                {
                    if (tables[i] != null && LockedTables.Contains(tables[i].ID))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Null entries are ignored, so an empty array or an array of only nulls returns true. Only
        /// a null array itself returns false.
        /// </summary>
        public static bool HasAllLocks(params Table[] tables)
        {
            lock (LockedTables)
            {
                if (tables == null)
                {
                    return false;
                }

                for (var i = 0; i < tables.Length; i++)
                {
                    if (tables[i] != null && !LockedTables.Contains(tables[i].ID))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// TableData counterpart. TableLockValidator calls it with a single table to test whether
        /// this process still holds that table.
        /// </summary>
        public static bool HasAllLocks(params TableData[] tables)
        {
            lock (LockedTables)
            {
                if (tables == null)
                {
                    return false;
                }

                for (var i = 0; i < tables.Length; i++)
                {
                    if (tables[i] != null && !LockedTables.Contains(tables[i].ID))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
