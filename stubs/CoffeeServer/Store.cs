// Stand-in for the shop's central server: its records, seeded from seed.json and kept in the
// data folder between runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using Coffee.Common;
using Coffee.Data;
using Coffee.Synchronization;
using ProtoBuf;
using Shark.Networking;

namespace CoffeeServer
{
    /// <summary>
    /// Everything the central server holds for the one shop it serves.
    /// </summary>
    [ProtoContract]
    public class Store
    {
        [ProtoMember(1)] public string Username;
        [ProtoMember(2)] public string PasswordMD5;
        [ProtoMember(3)] public List<string> Sessions = new List<string>();
        [ProtoMember(4)] public string HostAddress;
        [ProtoMember(5)] public ConfigurationData Configuration;
        [ProtoMember(6)] public Dictionary<ulong, CurrencyData> Currencies = new Dictionary<ulong, CurrencyData>();
        [ProtoMember(7)] public Dictionary<ulong, FeeData> Fees = new Dictionary<ulong, FeeData>();
        [ProtoMember(8)] public Dictionary<ulong, StaffData> Staff = new Dictionary<ulong, StaffData>();
        [ProtoMember(9)] public Dictionary<ulong, TableGroupData> TableGroups = new Dictionary<ulong, TableGroupData>();
        [ProtoMember(10)] public Dictionary<ulong, TableData> Tables = new Dictionary<ulong, TableData>();
        [ProtoMember(11)] public Dictionary<ulong, MenuGroupData> MenuGroups = new Dictionary<ulong, MenuGroupData>();
        [ProtoMember(12)] public Dictionary<ulong, MenuItemData> MenuItems = new Dictionary<ulong, MenuItemData>();
        [ProtoMember(13)] public Dictionary<ulong, NoteData> Notes = new Dictionary<ulong, NoteData>();
        [ProtoMember(14)] public Dictionary<ulong, PrintingGroupData> PrintingGroups = new Dictionary<ulong, PrintingGroupData>();
        [ProtoMember(15)] public Dictionary<ulong, PrinterData> Printers = new Dictionary<ulong, PrinterData>();
        [ProtoMember(16)] public Dictionary<ulong, OrderData> Orders = new Dictionary<ulong, OrderData>();
        [ProtoMember(17)] public Dictionary<ulong, OrderedItemData> OrderedItems = new Dictionary<ulong, OrderedItemData>();
        [ProtoMember(18)] public Dictionary<string, string> Language = new Dictionary<string, string>();
        [ProtoMember(19)] public List<OnlineOrderData> OnlineOrders = new List<OnlineOrderData>();
        [ProtoMember(20)] public List<string> AppliedPackages = new List<string>();
        [ProtoMember(21)] public List<OrderLog> OrderLogs = new List<OrderLog>();
        [ProtoMember(22)] public List<OrderedItemLog> OrderedItemLogs = new List<OrderedItemLog>();
        [ProtoMember(23)] public DateTime LastPrinterUpdate;
        [ProtoMember(24)] public uint CancelablePeriod;

        private static string FilePath(string folder) { return Path.Combine(folder, "store.bin"); }

        /// <summary>
        /// Loads the records kept in the data folder, or seeds them from the seed file on the first run.
        /// </summary>
        public static Store Load(string folder, string seedPath)
        {
            if (File.Exists(FilePath(folder)))
                using (var stream = File.OpenRead(FilePath(folder)))
                    return Serializer.Deserialize<Store>(stream);

            var store = Seed((Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(File.ReadAllText(seedPath)), DateTime.UtcNow);
            store.Save(folder);
            return store;
        }

        public void Save(string folder)
        {
            Directory.CreateDirectory(folder);
            using (var stream = File.Create(FilePath(folder)))
                Serializer.Serialize(stream, this);
        }

        private static IEnumerable<Dictionary<string, object>> List(Dictionary<string, object> seed, string key)
        {
            return seed.ContainsKey(key) ? ((IEnumerable)seed[key]).Cast<Dictionary<string, object>>() : Enumerable.Empty<Dictionary<string, object>>();
        }

        private static T Get<T>(Dictionary<string, object> entry, string key, T otherwise)
        {
            return entry.ContainsKey(key) ? (T)Convert.ChangeType(entry[key], typeof(T)) : otherwise;
        }

        private static Store Seed(Dictionary<string, object> seed, DateTime now)
        {
            var store = new Store();
            var account = (Dictionary<string, object>)seed["account"];
            store.Username = (string)account["username"];
            store.PasswordMD5 = (string)account["passwordMD5"];

            foreach (var c in List(seed, "currencies"))
                store.Currencies[Get(c, "id", 0UL)] = CurrencyData.Create(Get(c, "id", 0UL), Get(c, "name", ""), Get(c, "conversion", 1m), Get(c, "format", ""), now, now);
            var config = (Dictionary<string, object>)seed["configuration"];
            var currency = store.Currencies[Get(config, "defaultCurrency", 0UL)];
            store.CancelablePeriod = Get(config, "cancelablePeriod", 0U);
            store.Configuration = ConfigurationData.Create(Get(config, "shopID", 0UL), currency.ID, currency.FormatString, false, true, Get(config, "bartenderMode", false),
                store.CancelablePeriod, (WorkingDays)Get(config, "workingDays", 0), Coffee.Common.GlobalSettings.BeginOfTime, Coffee.Common.GlobalSettings.EndOfTime,
                Get(config, "timeZone", 0.0), ".", ",", 3, Get(config, "paperWidth", 283U), Get(config, "shopName", ""), Get(config, "shopAddress", ""),
                (PrintOptions)Enum.Parse(typeof(PrintOptions), Get(config, "printOptions", "All")), Get(config, "language", "default"), Get(config, "billFooter", ""),
                new Colour(0), now, now);

            foreach (var f in List(seed, "fees"))
                store.Fees[Get(f, "id", 0UL)] = FeeData.Create(Get(f, "id", 0UL), Get(f, "name", ""), (FeeTypes)Enum.Parse(typeof(FeeTypes), Get(f, "type", "None")),
                    Get(f, "group", 0U), Get(f, "percent", 0m), Price.Create(Get(f, "fixed", 0m), currency), 1, 12, 1, 31, 0, 24, (WorkingDays)0xFE, now, now);
            foreach (var s in List(seed, "staff"))
                store.Staff[Get(s, "id", 0UL)] = StaffData.Create(Get(s, "id", 0UL), Get(s, "name", ""), Get(s, "pin", ""),
                    (StaffPermissions)Enum.Parse(typeof(StaffPermissions), Get(s, "permissions", "Unknown")), now, now);
            foreach (var g in List(seed, "tableGroups"))
                store.TableGroups[Get(g, "id", 0UL)] = TableGroupData.Create(Get(g, "id", 0UL), Get(g, "name", ""), Get(g, "online", false), now, now);
            foreach (var t in List(seed, "tables"))
                store.Tables[Get(t, "id", 0UL)] = TableData.Create(Get(t, "id", 0UL), Get(t, "name", ""), Get(t, "group", 0UL), TableStates.Free, now, now);
            foreach (var p in List(seed, "printingGroups"))
                store.PrintingGroups[Get(p, "id", 0UL)] = PrintingGroupData.Create(Get(p, "id", 0UL), Get(p, "name", ""), Get(p, "description", ""), now, now);
            foreach (var g in List(seed, "menuGroups"))
                store.MenuGroups[Get(g, "id", 0UL)] = MenuGroupData.Create(Get(g, "id", 0UL), Get(g, "name", ""), now, now);
            foreach (var m in List(seed, "menuItems"))
                store.MenuItems[Get(m, "id", 0UL)] = MenuItemData.Create(Get(m, "id", 0UL), Get(m, "sku", ""), Get(m, "name", ""), Get(m, "group", 0UL),
                    Get(m, "printingGroup", 0UL), Get(m, "scalable", false), Price.Create(Get(m, "price", 0m), currency), 0, now, now);
            foreach (var n in List(seed, "notes"))
                store.Notes[Get(n, "id", 0UL)] = NoteData.Create(Get(n, "id", 0UL), Get(n, "text", ""), now);
            foreach (var entry in (Dictionary<string, object>)seed["language"])
                store.Language[entry.Key] = (string)entry.Value;

            foreach (var o in List(seed, "onlineOrders"))
            {
                // one item row per unit ordered: the shop counts each online-order row as quantity 1
                var items = List(o, "items").SelectMany(i => Enumerable.Repeat(store.MenuItems[Get(i, "menuItem", 0UL)], Get(i, "quantity", 1))).Select(menuItem =>
                    OrderedItemData.Create(0, 0, menuItem, 1, 0, new AppliedFee[0], "", now)).ToArray();
                var total = Price.Create(0, currency);
                foreach (var item in items)
                    total += item.Scale * item.Price;
                store.OnlineOrders.Add(OnlineOrderData.Create(Get(o, "id", 0UL), Get(o, "name", ""), Get(o, "telephone", ""), Get(o, "address", ""),
                    Price.Create(Get(o, "deliveryFee", 0m), currency), total, Get(o, "distance", 0.0), now.AddMinutes(Get(o, "deliveryMinutes", 0)), items));
            }
            return store;
        }

        /// <summary>
        /// Applies one synchronised instruction of the shop to the records.
        /// </summary>
        public void Apply(SyncInstruction instruction)
        {
            if (instruction is CreateOrderInstruction)
                Upsert(Orders, ((CreateOrderInstruction)instruction).Order);
            else if (instruction is UpdateOrdersInstruction)
                Upsert(Orders, ((UpdateOrdersInstruction)instruction).Orders);
            else if (instruction is CreateOrderedItemsInstruction)
                Upsert(OrderedItems, ((CreateOrderedItemsInstruction)instruction).Items);
            else if (instruction is UpdateOrderedItemsInstruction)
                Upsert(OrderedItems, ((UpdateOrderedItemsInstruction)instruction).Items);
            else if (instruction is UpdateNotesInstruction)
                Upsert(Notes, ((UpdateNotesInstruction)instruction).Notes);
            else if (instruction is CreatePrintersInstruction)
            {
                Upsert(Printers, ((CreatePrintersInstruction)instruction).Printers);
                LastPrinterUpdate = DateTime.UtcNow;
            }
            else if (instruction is DeletePrintersInstruction)
            {
                foreach (var id in ((DeletePrintersInstruction)instruction).IDs)
                    Printers.Remove(id);
                LastPrinterUpdate = DateTime.UtcNow;
            }
            else if (instruction is AddOrderLogsInstruction)
                OrderLogs.AddRange(((AddOrderLogsInstruction)instruction).Logs.Where(l => l != null));
            else if (instruction is AddOrderedItemLogsInstruction)
                OrderedItemLogs.AddRange(((AddOrderedItemLogsInstruction)instruction).Logs.Where(l => l != null));
        }

        private static void Upsert<T>(Dictionary<ulong, T> records, params T[] values) where T : IIndexedData
        {
            foreach (var value in values ?? new T[0])
                if (value != null)
                    records[value.ID] = value;
        }
    }
}
