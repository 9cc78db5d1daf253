/*
 * Keeps a queue of synchronization instruction packages as ".si" files in a "synchronization"
 * folder under the Shark data directory, sends them in batches and removes the ones the other side
 * confirms. Queue and LateQueue write the files, and WorkOnce reads them, each holding Locker
 * while it touches the folder. Each WorkOnce cycle sends the lowest-sorted packages, together with
 * every queued package ID grouped by shop, either to the local server (on a host) or to the host
 * address (on a client). On a host, the reply's per-type timestamps then decide which business
 * data, configuration, language and bill header to pull and apply locally. Startup seeds the
 * timing fields, mounts language text from the string cache and puts a placeholder table with ID 0
 * in the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using Coffee.Data;
using Coffee.Common;
using Coffee.Business;
using Coffee.Synchronization;
using Shark.Components;
using Shark.Common;
using Shark.Networking;

namespace Coffee.Networking
{
    public class Synchronizer : SingleThreadedWorker, IAutomation
    {
        /// <summary>
        /// Folder name relative to Shark.Common.GlobalSettings.DataDirectory; every method joins
        /// the two again on each call, so a changed data directory is picked up on the next call.
        /// </summary>
        private static string SynchronizationBaseDirectory = "synchronization";
        /// <summary>
        /// Held by WorkOnce while it lists and reads package files, and by Queue and LateQueue
        /// while they write them, so a cycle never lists or reads the folder in the middle of a
        /// queuing call.
        /// </summary>
        private static object Locker = new object();

        /// <summary>
        /// The single instance created here; the static queuing methods need no instance, but the
        /// worker loop runs on an instance.
        /// </summary>
        internal static Synchronizer Singleton = new Synchronizer();

        /// <summary>
        /// Thread entry started by WorkOnce with the MenuItemData[] just received from the server;
        /// it asks the "MenuItem.LoadImage" service for each item in turn and ignores the bool
        /// results.
        /// </summary>
        internal static void LoadMenuItemImageHandler(object param)
        {
            MenuItemData[] menuItems = (MenuItemData[])param;
            for (int i = 0; i < menuItems.Length; i++)
                Shark.Services.Process<MenuItemData, bool>("MenuItem.LoadImage", new ServiceRequestInfo<MenuItemData>(menuItems[i]), false);
        }
        /// <summary>
        /// Thread entry started by WorkOnce with the StaffData[] just received; it calls the
        /// "Staff.LoadImage" service per staff record and ignores the results.
        /// </summary>
        internal static void LoadStaffImageHandler(object param)
        {
            StaffData[] staffs = (StaffData[])param;
            for (int i = 0; i < staffs.Length; i++)
                Shark.Services.Process<StaffData, bool>("Staff.LoadImage", new ServiceRequestInfo<StaffData>(staffs[i]), false);
        }

        /// <summary>
        /// Time of the last cycle that got a non-null reply. It starts at BeginOfTime, so the first
        /// cycle always sends a request even with nothing queued, because the elapsed time far
        /// exceeds SynchronizationDelay.
        /// </summary>
        public static DateTime LastSynced { get; private set; }
        /// <summary>
        /// Set only in Startup, to the current time minus SynchronizationDelay; nothing here reads
        /// it afterwards.
        /// </summary>
        public static DateTime LastSync { get; private set; }
        protected override void Startup()
        {
            Log<Synchronizer>.Information("Initializing Synchronizer");
            Synchronizer.LastSync = Time.UtcNow.AddSeconds(-(double)Coffee.Common.GlobalSettings.SynchronizationDelay);
            Synchronizer.LastSynced = Coffee.Common.GlobalSettings.BeginOfTime;

            // Keys and Values are read as two separate arrays and paired by index, so entry i of
            // one must match entry i of the other.
            string[] keys = Cache<string, string>.Keys;
            string[] values = Cache<string, string>.Values;
            Dictionary<string, string> languages = new Dictionary<string, string>();
            // Only keys that start with "language." are used, with the prefix removed: a cached
            // "language.welcome" becomes "welcome". WorkOnce writes these entries when it fetches
            // language data, so a restart mounts the last fetched text before any host contact.
            for (int i = 0; i < keys.Length; i++)
                if (keys[i].IndexOf("language.") == 0)
                    languages[keys[i].Substring("language.".Length)] = values[i];
            Language.Mount(languages);
            Log<Synchronizer>.Information("Language data is mounted using cached data");

            // Placeholder table with ID 0, in the TakenAway state and with both times set to
            // BeginOfTime. WorkOnce adds ID 0 to the host's table IDs before updating tables, so
            // this entry is always among the IDs passed to the table update.
            Cache<ulong, TableData>.Set(0UL, TableData.Create(0UL, "", 0UL, TableStates.TakenAway, Coffee.Common.GlobalSettings.BeginOfTime, Coffee.Common.GlobalSettings.BeginOfTime));
            Log<Synchronizer>.Information("Synchronizer started");
        }
        /// <summary>
        /// One pass of the worker: load a batch from disk, send it, delete confirmed files, then on
        /// a host pull newer data. Every path that finishes a pass normally sleeps one second. The
        /// early returns after a folder or read failure do not.
        /// </summary>
        protected override void WorkOnce()
        {
            List<SyncInstructionPackage> packages = new List<SyncInstructionPackage>();
            // Filled from every parsed file name, not only the batch that is loaded. The request
            // therefore lists all queued package IDs per shop, while it carries the full content
            // of at most SynchronizationPackageSize packages.
            Dictionary<ulong, List<ulong>> packageIDsByHostID = new Dictionary<ulong, List<ulong>>();
            string synBaseDir = Path.Combine(Shark.Common.GlobalSettings.DataDirectory, SynchronizationBaseDirectory);
            // If the folder is missing and cannot be created, any of the four caught exception
            // types logs the error, stops the worker and ends the pass without sending anything.
            if (!Directory.Exists(synBaseDir))
                try
                {
                    Directory.CreateDirectory(synBaseDir);
                }
                catch (IOException ex)
                {
                    Log<Synchronizer>.Error("Synchronizer could not continue due to:\n" + ex.ToString());
                    Stop();
                    return;
                }
                catch (UnauthorizedAccessException ex)
                {
                    Log<Synchronizer>.Error("Synchronizer could not continue due to:\n" + ex.ToString());
                    Stop();
                    return;
                }
                catch (ArgumentException ex)
                {
                    Log<Synchronizer>.Error("Synchronizer could not continue due to:\n" + ex.ToString());
                    Stop();
                    return;
                }
                catch (NotSupportedException ex)
                {
                    Log<Synchronizer>.Error("Synchronizer could not continue due to:\n" + ex.ToString());
                    Stop();
                    return;
                }
            lock (Synchronizer.Locker)
            {
                string[] files = Directory.GetFiles(synBaseDir, "*.si");
                List<SyncID> ids = new List<SyncID>();
                for (int i = 0; i < files.Length; i++)
                {
                    SyncID id;
                    try
                    {
                        // File names that SyncID.Parse rejects are skipped; they stay in the
                        // folder and are not reported to the other side.
                        id = SyncID.Parse(Path.GetFileNameWithoutExtension(files[i]));
                    }
                    catch (FormatException)
                    {
                        continue;
                    }
                    ids.Add(id);
                    if (!packageIDsByHostID.ContainsKey(id.ShopID))
                        packageIDsByHostID[id.ShopID] = new List<ulong>();
                    packageIDsByHostID[id.ShopID].Add(id.PackageID);
                }
                // Sorted with SyncID's own ordering, so the oldest entries by that ordering are
                // loaded first. With 250 valid files and a package size of 100, the first 100 are
                // loaded, and all 250 IDs go into packageIDsByHostID.
                ids.Sort();
                try
                {
                    for (int i = 0; i < Math.Min(ids.Count, Coffee.Common.GlobalSettings.SynchronizationPackageSize); i++)
                    {
                        // An IOException while reading any file in the batch ends the whole pass
                        // at the catch below. The packages loaded so far are dropped, and the pass
                        // returns without sleeping.
                        MemoryStream stream = new MemoryStream(File.ReadAllBytes(Path.Combine(synBaseDir, ids[i] + ".si")));
                        try
                        {
                            // The "as" cast turns a deserialized object that is not a
                            // SyncInstructionPackage into a null entry in the list.
                            packages.Add(Communicator.Serializer.Deserialize(stream, typeof(SyncInstructionPackage)) as SyncInstructionPackage);
                        }
                        catch (System.Runtime.Serialization.SerializationException)
                        {
                            // A file that fails to deserialize stays on disk, because files are
                            // deleted only when the reply confirms them. It is read again on every
                            // later cycle.
                            continue;
                        }
                        stream.Close();
                    }
                }
                catch (IOException)
                {
                    return;
                }
            }
            // The pass idles only when nothing is queued and the last reply is recent. With a
            // delay of 30 and a reply 10 seconds ago, it sleeps. At 40 seconds, an empty request
            // is sent, which still brings back the host's timestamps.
            if (packages.Count == 0 && (Time.UtcNow - Synchronizer.LastSynced).TotalSeconds < Coffee.Common.GlobalSettings.SynchronizationDelay)
            {
                Thread.Sleep(1000);
                return;
            }
            SyncResult result = null;
            // A host sends to its own server's "Coffee.SubmitData", and a client sends to
            // "Host.LateSynchronize" at the host address. If neither is started, result stays
            // null: no file is deleted, and the pass goes on to the final sleep.
            if (Host.Started)
                result = Server.Request<SyncRequest, SyncResult>("Coffee.SubmitData", new SyncRequest(Coffee.Common.Updator.CurrentVersion.ToString(), packageIDsByHostID, packages.ToArray()), (SyncResult)null);
            else if (Client.Started)
                result = Communicator.Request<SyncResult>(Client.HostAddress, "Host.LateSynchronize", new SyncRequest(Coffee.Common.Updator.CurrentVersion.ToString(), packageIDsByHostID, packages.ToArray()), (SyncResult)null);
            if (result != null)
            {
                // Any non-null reply counts as contact and resets the idle timer, even if it
                // confirms no packages.
                Synchronizer.LastSynced = Time.UtcNow;
                // Only the IDs listed in Succeed are removed. A missing file is skipped, and an
                // IOException on delete leaves that file to be sent again next cycle.
                if (result.Succeed != null)
                    for (int i = 0; i < result.Succeed.Length; i++)
                        if (File.Exists(Path.Combine(synBaseDir, result.Succeed[i] + ".si")))
                        {
                            try
                            {
                                File.Delete(Path.Combine(synBaseDir, result.Succeed[i] + ".si"));
                            }
                            catch (IOException)
                            {
                                continue;
                            }
                        }
                // A client ends the pass here; only a host goes on to request business data.
                if (!Host.Started)
                {
                    Thread.Sleep(1000);
                    return;
                }
                // A type is added only when its local last-update time is older than the one in
                // the reply, and the value stored is the local time. For example, a local
                // menu-item time of 10:00 against a reply of 10:05 adds MenuItem = 10:00, asking
                // for changes since then.
                Dictionary<DataTypes, DateTime> updateTimestamps = new Dictionary<DataTypes, DateTime>();
                if (Configuration.LastUpdate < result.LastConfigurationUpdate)
                    updateTimestamps[DataTypes.Configuration] = Configuration.LastUpdate;
                if (BusinessData<MenuItem, MenuItemData>.LastDataUpdate < result.LastMenuItemUpdate)
                    updateTimestamps[DataTypes.MenuItem] = BusinessData<MenuItem, MenuItemData>.LastDataUpdate;
                if (BusinessData<MenuGroup, MenuGroupData>.LastDataUpdate < result.LastMenuGroupUpdate)
                    updateTimestamps[DataTypes.MenuGroup] = BusinessData<MenuGroup, MenuGroupData>.LastDataUpdate;
                if (BusinessData<Order, OrderData>.LastDataUpdate < result.LastOrderUpdate)
                    updateTimestamps[DataTypes.Order] = BusinessData<Order, OrderData>.LastDataUpdate;
                if (BusinessData<OrderedItem, OrderedItemData>.LastDataUpdate < result.LastOrderedItemUpdate)
                    updateTimestamps[DataTypes.OrderedItem] = BusinessData<OrderedItem, OrderedItemData>.LastDataUpdate;
                if (BusinessData<Staff, StaffData>.LastDataUpdate < result.LastStaffUpdate)
                    updateTimestamps[DataTypes.Staff] = BusinessData<Staff, StaffData>.LastDataUpdate;
                if (BusinessData<Table, TableData>.LastDataUpdate < result.LastTableUpdate)
                    updateTimestamps[DataTypes.Table] = BusinessData<Table, TableData>.LastDataUpdate;
                if (BusinessData<TableGroup, TableGroupData>.LastDataUpdate < result.LastTableGroupUpdate)
                    updateTimestamps[DataTypes.TableGroup] = BusinessData<TableGroup, TableGroupData>.LastDataUpdate;
                if (BusinessData<Fee, FeeData>.LastDataUpdate < result.LastFeeUpdate)
                    updateTimestamps[DataTypes.Fee] = BusinessData<Fee, FeeData>.LastDataUpdate;
                if (BusinessData<Currency, CurrencyData>.LastDataUpdate < result.LastCurrencyUpdate)
                    updateTimestamps[DataTypes.Currency] = BusinessData<Currency, CurrencyData>.LastDataUpdate;
                if (BusinessData<Note, NoteData>.LastDataUpdate < result.LastNoteUpdate)
                    updateTimestamps[DataTypes.Note] = BusinessData<Note, NoteData>.LastDataUpdate;
                if (BusinessData<Printer, PrinterData>.LastDataUpdate < result.LastPrinterUpdate)
                    updateTimestamps[DataTypes.Printer] = BusinessData<Printer, PrinterData>.LastDataUpdate;
                if (BusinessData<PrintingGroup, PrintingGroupData>.LastDataUpdate < result.LastPrintingGroupUpdate)
                    updateTimestamps[DataTypes.PrintingGroup] = BusinessData<PrintingGroup, PrintingGroupData>.LastDataUpdate;
                ShopData data;
                // When every type is current, no data request is made, and the pass just sleeps.
                if (updateTimestamps.Count > 0)
                {
                    data = Server.Request<Dictionary<DataTypes, DateTime>, ShopData>("Coffee.RequestData_2_5_1004", updateTimestamps, (ShopData)null);
                    // If data or its ExistingRecords is null, nothing is applied and no DataHelper
                    // timestamp moves.
                    if (data != null && data.ExistingRecords != null)
                    {
                        // Each type is applied only when ExistingRecords has its key. Update
                        // receives the changed records, the IDs the server still holds and the
                        // reply's timestamp for that type. The DataHelper LastUpdate is then set
                        // to that same timestamp.
                        if (data.ExistingRecords.ContainsKey(DataTypes.OrderedItem))
                        {
                            DataHelper<OrderedItemData>.Update(data.OrderedItems, data.ExistingRecords[DataTypes.OrderedItem], result.LastOrderedItemUpdate, true);
                            DataHelper<OrderedItemData>.LastUpdate = result.LastOrderedItemUpdate;
                        }
                        if (data.ExistingRecords.ContainsKey(DataTypes.Order))
                        {
                            DataHelper<OrderData>.Update(data.Orders, data.ExistingRecords[DataTypes.Order], result.LastOrderUpdate, true);
                            DataHelper<OrderData>.LastUpdate = result.LastOrderUpdate;
                        }
                        if (data.ExistingRecords.ContainsKey(DataTypes.Table))
                        {
                            // The server's table IDs are copied and ID 0 is appended, so the
                            // placeholder table created in Startup stays in the list of existing
                            // IDs.
                            List<ulong> remoteIDs = new List<ulong>(data.ExistingRecords[DataTypes.Table]);
                            remoteIDs.Add(0UL);
                            DataHelper<TableData>.Update(data.Tables, remoteIDs.ToArray(), result.LastTableUpdate, true);
                            DataHelper<TableData>.LastUpdate = result.LastTableUpdate;
                        }
                        if (data.ExistingRecords.ContainsKey(DataTypes.TableGroup))
                        {
                            DataHelper<TableGroupData>.Update(data.TableGroups, data.ExistingRecords[DataTypes.TableGroup], result.LastTableGroupUpdate, true);
                            DataHelper<TableGroupData>.LastUpdate = result.LastTableGroupUpdate;
                        }
                        if (data.ExistingRecords.ContainsKey(DataTypes.MenuItem))
                        {
                            DataHelper<MenuItemData>.Update(data.MenuItems, data.ExistingRecords[DataTypes.MenuItem], result.LastMenuItemUpdate, true);
                            DataHelper<MenuItemData>.LastUpdate = result.LastMenuItemUpdate;
                            // Images are loaded on a new thread that is neither joined nor
                            // awaited, so the pass continues while the image services run. A
                            // thread starts only when the server actually sent menu items.
                            if (data.MenuItems != null)
                            {
                                Thread thread = new Thread(new ParameterizedThreadStart(LoadMenuItemImageHandler));
                                thread.Start(data.MenuItems);
                            }
                        }
                        if (data.ExistingRecords.ContainsKey(DataTypes.MenuGroup))
                        {
                            DataHelper<MenuGroupData>.Update(data.MenuGroups, data.ExistingRecords[DataTypes.MenuGroup], result.LastMenuGroupUpdate, true);
                            DataHelper<MenuGroupData>.LastUpdate = result.LastMenuGroupUpdate;
                        }
                        if (data.ExistingRecords.ContainsKey(DataTypes.Staff))
                        {
                            DataHelper<StaffData>.Update(data.Staffs, data.ExistingRecords[DataTypes.Staff], result.LastStaffUpdate, true);
                            DataHelper<StaffData>.LastUpdate = result.LastStaffUpdate;
                            if (data.Staffs != null)
                            {
                                Thread thread = new Thread(new ParameterizedThreadStart(LoadStaffImageHandler));
                                thread.Start(data.Staffs);
                            }
                        }
                        if (data.ExistingRecords.ContainsKey(DataTypes.Currency))
                        {
                            DataHelper<CurrencyData>.Update(data.Currencies, data.ExistingRecords[DataTypes.Currency], result.LastCurrencyUpdate, true);
                            DataHelper<CurrencyData>.LastUpdate = result.LastCurrencyUpdate;
                        }
                        if (data.ExistingRecords.ContainsKey(DataTypes.Fee))
                        {
                            DataHelper<FeeData>.Update(data.Fees, data.ExistingRecords[DataTypes.Fee], result.LastFeeUpdate, true);
                            DataHelper<FeeData>.LastUpdate = result.LastFeeUpdate;
                        }
                        if (data.ExistingRecords.ContainsKey(DataTypes.Note))
                        {
                            DataHelper<NoteData>.Update(data.Notes, data.ExistingRecords[DataTypes.Note], result.LastNoteUpdate, true);
                            DataHelper<NoteData>.LastUpdate = result.LastNoteUpdate;
                        }
                        if (data.ExistingRecords.ContainsKey(DataTypes.Printer))
                        {
                            DataHelper<PrinterData>.Update(data.Printers, data.ExistingRecords[DataTypes.Printer], result.LastPrinterUpdate, true);
                            DataHelper<PrinterData>.LastUpdate = result.LastPrinterUpdate;
                        }
                        if (data.ExistingRecords.ContainsKey(DataTypes.PrintingGroup))
                        {
                            DataHelper<PrintingGroupData>.Update(data.PrintingGroups, data.ExistingRecords[DataTypes.PrintingGroup], result.LastPrintingGroupUpdate, true);
                            DataHelper<PrintingGroupData>.LastUpdate = result.LastPrintingGroupUpdate;
                        }
                        // A non-null configuration triggers three further requests: the language
                        // text for its LanguageName, then the bill header. After those, the
                        // configuration itself is applied.
                        if (data.Configuration != null)
                        {
                            // Fetched pairs are stored in the string cache under "language." plus
                            // their key, the same prefix Startup strips, then saved and mounted. A
                            // null reply leaves both the cache and the current language unchanged.
                            Dictionary<string, string> languageData = Server.Request<string, Dictionary<string, string>>("Coffee.GetLanguage", data.Configuration.LanguageName, (Dictionary<string, string>)null);
                            if (languageData != null)
                            {
                                foreach (KeyValuePair<string, string> pair in languageData)
                                    Cache<string, string>.Set("language." + pair.Key, pair.Value);
                                Cache<string, string>.Save(false);
                                Language.Mount(languageData);
                            }

                            // The header is requested with a null argument. When bytes arrive,
                            // they are written to templates/bill-header.jpg under the data
                            // directory, creating the folder if needed. Only IOException is caught
                            // here.
                            byte[] headerData = Server.Request<string, byte[]>("Coffee.GetBillHeader", null, null);
                            if (headerData != null)
                            {
                                try
                                {
                                    string templatesDir = Path.Combine(Shark.Common.GlobalSettings.DataDirectory, "templates");
                                    if (!Directory.Exists(templatesDir))
                                        Directory.CreateDirectory(templatesDir);
                                    File.WriteAllBytes(Path.Combine(templatesDir, "bill-header.jpg"), headerData);
                                }
                                catch (IOException)
                                { }
                            }

                            // The configuration is assigned after the language and header steps,
                            // whether or not those steps returned data.
                            Configuration.Data = data.Configuration;
                        }
                    }
                }
            }
            Thread.Sleep(1000);
        }
        /// <summary>
        /// True when time is synchronized or cached. Both queuing methods refuse to write while
        /// this is false, because Queue builds package IDs from Time.UtcNow.
        /// </summary>
        public static bool Ready
        {
            get
            {
                return Time.Synchronized || Time.Cached;
            }
        }
        /// <summary>
        /// Stores packages that already carry their SyncID and returns the IDs it wrote and
        /// verified. A package whose file already exists is skipped, and its ID is not returned. A
        /// null entry, a serialization failure or a write failure stops the loop. Files written
        /// before the stop are kept, and their IDs are returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal static SyncID[] LateQueue(SyncInstructionPackage[] packages)
        {
            // Not being ready, a null array and an empty array all return an empty array. The
            // warning names which case applied.
            if (!Synchronizer.Ready || packages == null || packages.Length == 0)
            {
                Log<Synchronizer>.Warning(packages == null || packages.Length == 0 ? "Try to queue null as instructor" : "Synchronizer is not ready");
                return new SyncID[0];
            }
            // Folder creation failures log the exception type and return an empty array, so
            // nothing is queued.
            string synBaseDir = Path.Combine(Shark.Common.GlobalSettings.DataDirectory, SynchronizationBaseDirectory);
            if (!Directory.Exists(synBaseDir))
                try
                {
                    Log<Synchronizer>.Information("Trying to create synchronization base folder");
                    Directory.CreateDirectory(synBaseDir);
                    Log<Synchronizer>.Information("Synchronization base folder is created");
                }
                catch (IOException)
                {
                    Log<Synchronizer>.Error("Could not create synchronization base folder due to IOException");
                    return new SyncID[0];
                }
                catch (UnauthorizedAccessException)
                {
                    Log<Synchronizer>.Error("Could not create synchronization base folder due to UnauthorizedAccessException");
                    return new SyncID[0];
                }
                catch (ArgumentException)
                {
                    Log<Synchronizer>.Error("Could not create synchronization base folder due to ArgumentException");
                    return new SyncID[0];
                }
                catch (NotSupportedException)
                {
                    Log<Synchronizer>.Error("Could not create synchronization base folder due to NotSupportedException");
                    return new SyncID[0];
                }
            // Both queuing methods take Locker and then HostHelper.ConfigurationLock in the same
            // order, inside the type-wide lock from MethodImplOptions.Synchronized.
            lock (Synchronizer.Locker)
            lock (HostHelper.ConfigurationLock)
            {
                // A ThreadAbortException from the loop is caught, logged and stored. It is then
                // thrown again once the lock block is reached, so the abort still reaches the
                // caller.
                ThreadAbortException thabex = null;
                List<SyncID> ids = new List<SyncID>();
                try
                {
                    for (int i = 0; i < packages.Length; i++)
                    {
                        if (packages[i] == null)
                            break;
                        // The file name is the SyncID's string form plus ".si", the same form
                        // WorkOnce reads back with SyncID.Parse.
                        string packageFullFileName = Path.Combine(synBaseDir, packages[i].SyncID + ".si");
                        if (!File.Exists(packageFullFileName))
                        {
                            // Serializing into memory first means a package that cannot be
                            // serialized leaves no file behind. ToArray still works on a
                            // MemoryStream after Close.
                            MemoryStream steamer = new MemoryStream();
                            try
                            {
                                Communicator.Serializer.Serialize(steamer, packages[i]);
                                steamer.Close();
                            }
                            catch (System.Runtime.Serialization.SerializationException)
                            {
                                Log<Synchronizer>.Error("Package is not a valid synchronization package (" + packages[i].ToString() + ")");
                                steamer.Close();
                                break;
                            }
                            // Each file is written, read back and deserialized again, and its ID
                            // is added only when that check passes. Any other exception during
                            // writing or reading logs its type name and ends the loop.
                            try
                            {
                                File.WriteAllBytes(packageFullFileName, steamer.ToArray());
                                steamer.Close();
                                steamer = new MemoryStream(File.ReadAllBytes(packageFullFileName));
                                try
                                {
                                    Communicator.Serializer.Deserialize(steamer, typeof(SyncInstructionPackage));
                                    steamer.Close();
                                    ids.Add(packages[i].SyncID);
                                }
                                catch (System.Runtime.Serialization.SerializationException)
                                {
                                    steamer.Close();
                                    break;
                                }
                            }
                            catch (Exception ex)
                            {
                                Log<Synchronizer>.Error("Could not save instruction package into synchronization base folder due to " + ex.GetType().Name);
                                break;
                            }
                        }
                    }
                }
                catch (ThreadAbortException ex)
                {
                    thabex = ex;
                    Log<Synchronizer>.Error("Could not save instruction package into synchronization base folder due to " + ex.GetType().Name);
                }
                if (thabex != null)
                    throw thabex;
                return ids.ToArray();
            }
        }
        /// <summary>
        /// Wraps each non-null instruction in a new package with a fresh ID and writes one file per
        /// package. It is all or nothing: on any failure, every file created in this call is
        /// deleted and false is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal static bool Queue(params SyncInstruction[] instructors)
        {
            // A null array returns false. An empty array, or one holding only null entries,
            // returns true without writing anything.
            if (!Synchronizer.Ready || instructors == null)
            {
                Log<Synchronizer>.Warning(instructors == null ? "Try to queue null as instructor" : "Synchronizer is not ready");
                return false;
            }

            string synBaseDir = Path.Combine(Shark.Common.GlobalSettings.DataDirectory, SynchronizationBaseDirectory);
            if (!Directory.Exists(synBaseDir))
                try
                {
                    Log<Synchronizer>.Information("Trying to create synchronization base folder");
                    Directory.CreateDirectory(synBaseDir);
                    Log<Synchronizer>.Information("Synchronization base folder is created");
                }
                catch (IOException)
                {
                    Log<Synchronizer>.Error("Could not create synchronization base folder due to IOException");
                    return false;
                }
                catch (UnauthorizedAccessException)
                {
                    Log<Synchronizer>.Error("Could not create synchronization base folder due to UnauthorizedAccessException");
                    return false;
                }
                catch (ArgumentException)
                {
                    Log<Synchronizer>.Error("Could not create synchronization base folder due to ArgumentException");
                    return false;
                }
                catch (NotSupportedException)
                {
                    Log<Synchronizer>.Error("Could not create synchronization base folder due to NotSupportedException");
                    return false;
                }
            lock (Synchronizer.Locker)
            lock (HostHelper.ConfigurationLock)
            {
                // The shop ID is read once under ConfigurationLock and used for every package in
                // this call.
                ulong shopID = Configuration.ShopID;

                string fullFileName;
                List<string> createdFiles = new List<string>();
                bool succeed = true;
                ThreadAbortException thabex = null;
                try
                {
                    for (int i = 0; i < instructors.Length; i++)
                    {
                        // Null entries are skipped and do not count as a failure.
                        if (instructors[i] == null)
                            continue;
                        SyncID id;
                        // The package ID is the number of whole milliseconds since
                        // Time.BeginOfTime; 1,000 seconds after it gives 1000000. If a file with
                        // that ID already exists, the method waits 1 ms and tries again. Two
                        // instructions in the same millisecond therefore get different IDs.
                        while (true)
                        {
                            id = new SyncID(shopID, (ulong)(Time.UtcNow - Time.BeginOfTime).TotalMilliseconds);
                            fullFileName = Path.Combine(synBaseDir, id + ".si");
                            if (!File.Exists(fullFileName))
                                break;
                            Thread.Sleep(1);
                        }
                        MemoryStream steamer = new MemoryStream();
                        try
                        {
                            // Create returning null is treated like a serialization failure: the
                            // call fails and earlier files are removed.
                            SyncInstructionPackage package = SyncInstructionPackage.Create(id.PackageID, id.ShopID, instructors[i]);
                            if (package != null)
                            {
                                Communicator.Serializer.Serialize(steamer, package);
                                steamer.Close();
                            }
                            else
                            {
                                Log<Synchronizer>.Error("Fail to create synchronization package for instructor (" + instructors.ToString() + ")");
                                steamer.Close();
                                succeed = false;
                                break;
                            }
                        }
                        catch (System.Runtime.Serialization.SerializationException)
                        {
                            Log<Synchronizer>.Error("Instructor is not satisfy Synchronization Instructor's requirements (" + instructors.ToString() + ")");
                            steamer.Close();
                            succeed = false;
                            break;
                        }
                        try
                        {
                            File.WriteAllBytes(fullFileName, steamer.ToArray());
                            steamer.Close();
                            // The path is recorded right after writing and before the read-back
                            // check, so a file that fails the check is also removed by the finally
                            // block.
                            createdFiles.Add(fullFileName);
                            steamer = new MemoryStream(File.ReadAllBytes(fullFileName));
                            try
                            {
                                Communicator.Serializer.Deserialize(steamer, typeof(SyncInstructionPackage));
                                steamer.Close();
                            }
                            catch (System.Runtime.Serialization.SerializationException)
                            {
                                steamer.Close();
                                succeed = false;
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log<Synchronizer>.Error("Could not save instruction package into synchronization base folder due to " + ex.GetType().Name);
                            succeed = false;
                            break;
                        }
                    }
                }
                catch (ThreadAbortException ex)
                {
                    thabex = ex;
                    succeed = false;

                    Log<Synchronizer>.Error("Could not save instruction package into synchronization base folder due to " + ex.GetType().Name);
                }
                finally
                {
                    // Runs after a break, after a caught abort, or after normal completion. On
                    // failure, it deletes only the files this call created; files queued earlier
                    // stay.
                    if (!succeed)
                        for (int i = 0; i < createdFiles.Count; i++)
                            File.Delete(createdFiles[i]);
                }
                // The stored abort is thrown again only after the finally cleanup has removed this
                // call's files.
                if (thabex != null)
                    throw thabex;
                return succeed;
            }
        }

        /// <summary>
        /// Only logs; queued files stay on disk for the next start.
        /// </summary>
        protected override void Shutdown()
        {
            Log<Synchronizer>.Information("Synchronizer stopped");
        }

        #region Implementation of IAutomation

        /// <summary>
        /// The IAutomation members forward straight to the worker's Start, Stop and IsRunning.
        /// </summary>
        void IAutomation.Start()
        {
            base.Start();
        }

        void IAutomation.Stop()
        {
            base.Stop();
        }

        bool IAutomation.IsRunning
        {
            get { return base.IsRunning; }
        }

        #endregion
    }
}
