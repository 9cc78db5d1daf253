/*
 * On the host, replaces the note text of ordered items and keeps a shared cache of note strings.
 * Under the table and ordered-item locks, each entry is checked, copied from the cache, given the
 * new text and staff, and logged. The updates and logs are then queued with the Synchronizer
 * before the items are written into DataHelper. Any failed check returns null, and no item update
 * is queued. Notes that are new on an item go to UpdateNoteCacheASync, which on its own thread
 * raises or creates NoteData entries and trims the cache to 100.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using Coffee.Synchronization;
using Shark;

namespace Coffee.Services
{
    // stellt eine Note manuell fest.
    public class HostUpdateOrderedItemNotesHandler : CoffeePrivateLanServiceHandler<OrderedItemNoteUpdateData[], OrderedItemData[]>
    {
        protected override OrderedItemData[] Process(Staff staff, int client, OrderedItemNoteUpdateData[] items)
        {
            // The table store lock is taken before the ordered-item store lock, so code that takes
            // the same two locks in the opposite order could deadlock.
            lock (DataHelper<TableData>.Locker)
            lock (DataHelper<OrderedItemData>.Locker)
            {
                if (!Synchronizer.Ready || items == null || items.Length == 0)
                    return null;

                var dictionary = new Dictionary<ulong, OrderedItemData>();
                var logs = new List<OrderedItemLog>();
                var time = Time.UtcNow;

                for (int i = 0; i < items.Length; i++)
                {
                    var item = items[i];

                    // A null entry aborts the whole batch instead of being skipped.
                    if (item == null)
                        return null;

                    // For a repeated item ID, only the first entry is applied and later ones are
                    // ignored.
                    if (dictionary.ContainsKey(item.Item.ID))
                        continue;

                    // Verifiziere Sperre
                    if (!Coffee.Common.Extensions.HasLocks(client, item.Item.Order.Table) ||
                        !item.IsValid ||
                        item.Item.Order.IsDelivering ||
                        item.Item.Order.TableID == 0)
                    {
                        return null;
                    }

                    // Prüfe Berechtigung
                    if ((item.Item.IsOnline && !staff.IsAny(StaffPermissions.CanEditOnlineOrderItems)) ||
                        (!item.Item.IsOnline && !staff.IsAny(StaffPermissions.CanEditOrderItems)))
                    {
                        return null;
                    }

                    // Erstellt kopie, leitet Log ab
                    var data = dictionary[item.Item.ID] = IndexedCache<OrderedItemData>.GetClone(item.Item.ID);
                    // Notes is read before and after NoteText is assigned, and the difference
                    // between the two reads gives the notes that were added.
                    string[] before = data.Notes;

                    if (before == null)
                        before = new string[0];

                    data.NoteText = item.NoteText;
                    data.LastStaffID = staff.ID;
                    data.LastUpdate = time;

                    // The log text records note counts as "old -> new", such as "2 -> 3". The old
                    // count comes from the item as sent, and the new one is 0 when Notes is null.
                    logs.Add(OrderedItemLog.Create(data, OrderedItemActions.SetNotes, item.Item.Notes.Length + " -> " + (data.Notes == null ? 0 : data.Notes.Length)));

                    var added = new List<string>();

                    // With before {"no ice"} and after {"no ice", "extra hot"}, added becomes
                    // {"extra hot"}.
                    for (int j = 0; j < data.Notes.Length; j++)
                    {
                        if (!before.Contains(data.Notes[j]))
                        {
                            added.Add(data.Notes[j]);
                        }
                    }

                    if (added.Count > 0)
                    {
                        // The cache update runs on its own thread and is started while the loop is
                        // still running, so it can already be under way even if a later entry
                        // makes the handler return null.
                        UpdateNoteCacheASync(added.ToArray());
                    }
                }
                
                // Aktualisiere, abschließen
                var result = new OrderedItemData[dictionary.Count];
                dictionary.Values.CopyTo(result, 0);

                // The items and logs must be accepted by the Synchronizer before the local store
                // is updated, and if they are refused, null is returned and DataHelper is left
                // unchanged.
                if (!Synchronizer.Queue(
                    new UpdateOrderedItemsInstruction(result),
                    new AddOrderedItemLogsInstruction(logs)))
                    return null;
                DataHelper<OrderedItemData>.Update(result, true);

                return result;
            }
        }

        /// <summary>
        /// Packs the notes and the optional handler into an object array for the thread. The
        /// handler is called on that thread with the resulting NoteData array.
        /// </summary>
        public static void UpdateNoteCacheASync(string[] notes, OnSimpleResponseHandler<NoteData[]> handler = null)
        {
            var thread = new Thread(UpdateNoteCacheThread);
            thread.Start(new object[] { notes, handler });
        }

        private static void UpdateNoteCacheThread(object param)
        {
            // The notes and handler are unpacked in the same order UpdateNoteCacheASync packed
            // them.
            string[] notes = (string[])((object[])param)[0];
            OnSimpleResponseHandler<NoteData[]> handler = (OnSimpleResponseHandler<NoteData[]>)((object[])param)[1];

            var data = UpdateNoteCache(notes);

            if(handler != null)
                handler(data);
        }

        /// <summary>
        /// For each string, the first search match gets HitCount plus one and a new time. With no
        /// match, a new NoteData is created with a fresh unique ID and a hit count of 1. For
        /// example, a note found with HitCount 4 is stored with 5.
        /// </summary>
        public static NoteData[] UpdateNoteCache(string[] data)
        {
            lock (DataHelper<NoteData>.Locker)
            {
                var dataList = new List<NoteData>();

                for (int i = 0; i < data.Length; i++)
                {
                    var results = Note.Search(data[i], false);

                    if (results.Length == 0)
                    {
                        var newNote = NoteData.Create(DataHelper<NoteData>.UniqueID, data[i], 1, Time.UtcNow);
                        dataList.Add(newNote);
                    }
                    else
                    {
                        var newNote = IndexedCache<NoteData>.GetClone(results[0].ID);

                        newNote.HitCount++;
                        newNote.LastUpdate = Time.UtcNow;

                        dataList.Add(newNote);
                    }
                }

                if (dataList.Count > 0)
                {
                    // The local store and cache change only if the Synchronizer accepts the note
                    // updates, but the built list is returned either way.
                    if (Synchronizer.Queue(new UpdateNotesInstruction(dataList.ToArray())))
                    {
                        DataHelper<NoteData>.Update(dataList.ToArray(), false);

                        // Entferne die ältesten Notes, bis höchstens 100 übrig sind
                        while (Cache<ulong, NoteData>.Count > 100)
                        {
                            ulong olderID = 0;
                            DateTime olderTime = DateTime.MaxValue;
                            var storedIDs = Cache<ulong, NoteData>.Keys;

                            for (int i = 0; i < storedIDs.Length; i++)
                            {
                                NoteData note = Cache<ulong, NoteData>.Get(storedIDs[i], null);

                                if ((object)note != null && note.LastUpdate < olderTime)
                                {
                                    olderID = storedIDs[i];
                                    olderTime = note.LastUpdate;
                                }
                            }

                            Cache<ulong, NoteData>.Remove(olderID);
                        }
                        Cache<ulong, NoteData>.Save();

                    }
                }

                return dataList.ToArray();
            }
        }
    }
}
