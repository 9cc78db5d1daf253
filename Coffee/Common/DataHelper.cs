/*
 * Keeps one ID-keyed cache of T records in step with incoming data. Each T gets its own copy of
 * the static state. Every Update overload takes Locker and stores an incoming record only when it
 * is available and not older than the cached copy. Unavailable records are removed, the cache is
 * saved if autoSave is set, and IsUpdated and Host.HasDataChanges are raised. The overload that
 * takes an existing ID list also prunes cached records missing from that list. UniqueID hands out
 * time-based keys that rise strictly and are not already in the cache.
 */
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Collections.Generic;
using Shark.Components;
using static Shark.Services;

using Coffee.Data;
using Coffee;
using Coffee.Business;
using Coffee.Networking;

namespace Coffee.Common
{
    internal static class DataHelper<T>
        where T : class, IIndexedData, ITimeBasedData, Data.ICloneable<T>
    {
        #region SaveCache

        public static bool SaveCache(bool force = false) => Cache<ulong, T>.Save(force);

        #endregion

        #region UniqueID

        /// <summary>
        /// Last key returned by UniqueID; the loop below waits until the clock passes it, so keys
        /// keep rising even when the clock repeats a value.
        /// </summary>
        private static ulong LastUniqueID;

        /// <summary>
        /// ID list from the last full sync, loaded in the static constructor through TypedCache,
        /// which is given the current cache keys.
        /// </summary>
        public static ulong[] Existing { get; private set; }

        public static ulong UniqueID 
        {
            get
            {
                lock (Locker)
                {
                    ulong key;

                    do
                    {
                        // Milliseconds since GlobalSettings.BeginOfTime; if LastUniqueID is 5000
                        // and this yields 5000, the loop sleeps and retries until the clock passes
                        // 5000.
                        key = (ulong)(Time.UtcNow - GlobalSettings.BeginOfTime).TotalMilliseconds;
                        // The sleep runs on every pass while the lock is held, so each call blocks
                        // other callers for at least 10 ms.
                        Thread.Sleep(10);
                    }
                    while (key <= LastUniqueID || Cache<ulong, T>.HasKey(key));

                    LastUniqueID = key;

                    return key;
                }
            }
        }

        #endregion

        #region LastUpdate

        public static DateTime LastUpdate { get; internal set; }

        public static bool IsUpdated { get; internal set; }

        #endregion

        #region Update
        
        #region Update(T data, bool autoSave = true)

        public static bool Update(T data, bool autoSave = true)
        {
            if (data == null)
                return false;

            lock (Locker)
            {
                // An unavailable record is removed rather than stored, so an update can also
                // delete.
                if (Available(data))
                {
                    var current = Cache<ulong, T>.Get(data.ID);

                    // An older incoming copy is ignored; an equal timestamp replaces the cached
                    // copy.
                    if (current == null || current.LastUpdate <= data.LastUpdate)
                        Cache<ulong, T>.Set(data.ID, data);
                }
                else
                    Cache<ulong, T>.Remove(data.ID);

                if (autoSave)
                    Cache<ulong, T>.Save(true);

                // Both flags are raised even when the incoming copy was ignored as older; the
                // IsUpdated handlers read and clear IsUpdated.
                Host.HasDataChanges = IsUpdated = true;

                // LastUpdate only advances while the host is started and never moves backward.
                if (Host.Started && LastUpdate < data.LastUpdate)
                    LastUpdate = data.LastUpdate;

                return true;
            }
        }

        #endregion

        #region Available

        public static bool Available(T data) => data != null && Process<T, bool>(@"Data.Available", new ServiceRequestInfo<T>(data), true);

        #endregion

        #region Update(T[] data, bool autoSave = true)

        public static void Update(T[] data, bool autoSave = true)
        {
            if (data == null)
                return;

            lock (Locker)
            {
                // The newest timestamp is tracked locally and published once at the end; every
                // non-null record counts, including ones ignored or removed.
                var lastUpdate = LastUpdate;

                for (var i = 0; i < data.Length; i ++)
                    if (data[i] != null)
                    {
                        if (Host.Started && lastUpdate < data[i].LastUpdate)
                            lastUpdate = data[i].LastUpdate;

                        if (Available(data[i]))
                        {
                            var item = Cache<ulong, T>.Get(data[i].ID);

                            if (item == null || item.LastUpdate <= data[i].LastUpdate)
                                Cache<ulong, T>.Set(data[i].ID, data[i]);
                        }
                        else
                            Cache<ulong, T>.Remove(data[i].ID);
                    }

                if (autoSave)
                    Cache<ulong, T>.Save(true);

                Host.HasDataChanges = IsUpdated = true;
                LastUpdate = lastUpdate;
            }
        }

        #endregion

        #region Update(T[] data, ulong[] existing, DateTime checkPoint, bool autoSave = true)

        public static void Update(T[] data, ulong[] existing, DateTime checkPoint, bool autoSave = true)
        {
            lock (Locker)
            {
                var lastUpdate = LastUpdate;

                if (data != null)
                    for (var i = 0; i < data.Length; i++)
                        if (data[i] != null)
                        {
                            if (Host.Started && lastUpdate < data[i].LastUpdate)
                                lastUpdate = data[i].LastUpdate;

                            if (Available(data[i]))
                            {
                                var item = Cache<ulong, T>.Get(data[i].ID);

                                if (item == null || item.LastUpdate <= data[i].LastUpdate)
                                    Cache<ulong, T>.Set(data[i].ID, data[i]);
                            }
                            else
                                Cache<ulong, T>.Remove(data[i].ID);
                        }

                // A null list is treated as empty, so every cached record that passes the filter
                // below is pruned.
                if (existing == null)
                    existing = new ulong[0];

                Existing = existing;

                TypedCache<ulong[]>.Set<T>(Existing);

                var items = Cache<ulong, T>.Values;

                // A record absent from existing is pruned; orders and ordered items only if last
                // updated before checkPoint, every other type regardless of age.
                foreach (var item in items)
                    if (Array.IndexOf(existing, item.ID) < 0 && ((typeof(T) != typeof(OrderData) && typeof(T) != typeof(OrderedItemData)) || item.LastUpdate < checkPoint))
                    {
                        // Tables are first rewritten with Outdated added to their state flags and
                        // kept if still available afterwards.
                        if (typeof(T) == typeof(TableData))
                        {
                            var table = Cache<ulong, TableData>.Get(item.ID);
                            table = TableData.Create(table.ID, table.Name, table.GroupID, table.State | TableStates.Outdated, table.CreationTime, table.LastUpdate);
                            Cache<ulong, TableData>.Set(item.ID, table);

                            if (Available(Cache<ulong, T>.Get(item.ID)))
                                continue;
                        }

                        // Table groups are kept while available.
                        if (typeof(T) == typeof(TableGroupData) && Available(Cache<ulong, T>.Get(item.ID)))
                            continue;

                        Cache<ulong, T>.Remove(item.ID);
                    }

                if (autoSave)
                {
                    Cache<ulong, T>.Save(true);
                    Cache<string, ulong[]>.Save(true);
                }

                Host.HasDataChanges = IsUpdated = true;
                LastUpdate = lastUpdate;
            }
        }

        #endregion
        
        #endregion

        #region Locker

        /// <summary>
        /// Shared per T by UniqueID and every Update overload; outside code can lock it to act
        /// atomically with them.
        /// </summary>
        public static object Locker { get; private set; } = new object();

        #endregion

        /// <summary>
        /// LastUpdate starts as the newest LastUpdate among cached records, or BeginOfTime when the
        /// cache is empty; IsUpdated starts false.
        /// </summary>
        static DataHelper()
        {
            var items = Cache<ulong, T>.Values;
            Existing = TypedCache<ulong[]>.Get<T>(Cache<ulong, T>.Keys);
            LastUpdate = GlobalSettings.BeginOfTime;
            IsUpdated = false;

            for (var i = 0; i < items.Length; i ++)
                if (LastUpdate < items[i].LastUpdate)
                    LastUpdate = items[i].LastUpdate;
        }
    }
}
