// Stand-in for the shop's central server: the Coffee.* services the shop's host calls, working on
// the records of the Store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Coffee.Data;
using Coffee.Networking;
using Coffee.Synchronization;
using ProtoBuf;
using Shark;
using Shark.Networking;

namespace CoffeeServer
{
    /// <summary>
    /// A session the server issued to the shop at login.
    /// </summary>
    public class ShopSession : ICredential
    {
    }

    /// <summary>
    /// Base of the services that need the shop's session; an unknown session is refused, which
    /// logs the shop out.
    /// </summary>
    public abstract class ShopServiceHandler<TData, TReturn> : CoffeePrivateServiceHandler<TData, TReturn, ShopSession>
    {
        protected override ShopSession CredentialResolve(IPEndPoint sender, string credentialID, CredentialTypes credentialType)
        {
            lock (Program.Store)
                return credentialType == CredentialTypes.Shop && Program.Store.Sessions.Contains(credentialID) ? new ShopSession() : null;
        }

        protected override bool PermissionResolve(IPEndPoint sender, ShopSession credential, TData data)
        {
            return true;
        }

        protected override TReturn Process(IPEndPoint sender, ShopSession credential, TData data, NetworkServiceRequestInfo<RequestData<TData>> info)
        {
            lock (Program.Store)
                return Process(Program.Store, data);
        }

        protected abstract TReturn Process(Store store, TData data);
    }

    /// <summary>
    /// Coffee.Login: checks the shop account, issues and keeps a session, and remembers the device
    /// as the shop's host.
    /// </summary>
    public class LoginHandler : CoffeePublicServiceHandler<LoginData, LoginResultData>
    {
        protected override LoginResultData Process(IPEndPoint sender, LoginData data)
        {
            var store = Program.Store;
            lock (store)
            {
                if (data == null || data.Username != store.Username)
                    return LoginResultData.Create(LoginResultStates.UsernameError, null, 0);
                if (data.Password != store.PasswordMD5)
                    return LoginResultData.Create(LoginResultStates.PasswordError, null, 0);

                var session = Guid.NewGuid().ToString("N");
                store.Sessions.Add(session);
                store.HostAddress = sender.Address + ":" + Program.ShopPort;
                Program.Save();
                return LoginResultData.Create(LoginResultStates.Succeed, session, store.Configuration.ShopID);
            }
        }
    }

    /// <summary>
    /// Coffee.Validate: whether the password (MD5) is the shop's.
    /// </summary>
    public class ValidateHandler : ShopServiceHandler<string, bool>
    {
        protected override bool Process(Store store, string data) { return data == store.PasswordMD5; }
    }

    /// <summary>
    /// Coffee.GetHost: the address of the device hosting the shop.
    /// </summary>
    public class GetHostHandler : CoffeePublicServiceHandler<string, string>
    {
        protected override string Process(IPEndPoint sender, string data)
        {
            lock (Program.Store)
                return Program.Store.HostAddress;
        }
    }

    /// <summary>
    /// Coffee.GetTime: the server's clock.
    /// </summary>
    public class GetTimeHandler : CoffeePublicServiceHandler<string, DateTime>
    {
        protected override DateTime Process(IPEndPoint sender, string data) { return DateTime.UtcNow; }
    }

    /// <summary>
    /// Coffee.SubmitData: applies each new package once, acknowledges all it knows, and reports
    /// the newest update of each type.
    /// </summary>
    public class SubmitDataHandler : ShopServiceHandler<SyncRequest, SyncResult>
    {
        protected override SyncResult Process(Store store, SyncRequest data)
        {
            foreach (var package in data.InstructionPackages ?? new SyncInstructionPackage[0])
            {
                var id = package.SyncID.ToString();
                if (store.AppliedPackages.Contains(id) || package.Instruction == null)
                    continue;
                store.Apply(package.Instruction);
                store.AppliedPackages.Add(id);
            }
            Program.Save();

            var succeed = new List<SyncID>();
            foreach (var shop in data.WaitingPackages ?? new Dictionary<ulong, List<ulong>>())
                foreach (var packageID in shop.Value)
                    if (store.AppliedPackages.Contains(new SyncID(shop.Key, packageID).ToString()))
                        succeed.Add(new SyncID(shop.Key, packageID));

            return new SyncResult(succeed.ToArray(), store.Configuration.LastUpdate, Newest(store.Fees), Newest(store.Currencies), Newest(store.Staff),
                Newest(store.Tables), Newest(store.TableGroups), Newest(store.Orders), Newest(store.OrderedItems), Newest(store.MenuItems),
                Newest(store.MenuGroups), Newest(store.Notes), store.LastPrinterUpdate, Newest(store.PrintingGroups));
        }

        private static DateTime Newest<T>(Dictionary<ulong, T> records) where T : ITimeBasedData
        {
            return records.Values.Select(r => r.LastUpdate).DefaultIfEmpty(Coffee.Common.GlobalSettings.BeginOfTime).Max();
        }
    }

    /// <summary>
    /// Coffee.RequestData_2_5_1004: for each asked type, the records newer than the asked time and
    /// the IDs of all live records.
    /// </summary>
    public class RequestDataHandler : ShopServiceHandler<Dictionary<DataTypes, DateTime>, ShopData>
    {
        protected override ShopData Process(Store store, Dictionary<DataTypes, DateTime> data)
        {
            var result = ShopData.Create();
            result.ExistingRecords = new Dictionary<DataTypes, ulong[]>();
            var open = store.Orders.Values.Where(o => (o.State & (OrderStates.Canceled | OrderStates.Finished)) == 0).ToDictionary(o => o.ID);
            foreach (var asked in data ?? new Dictionary<DataTypes, DateTime>())
            {
                switch (asked.Key)
                {
                    case DataTypes.Configuration:
                        if (store.Configuration.LastUpdate > asked.Value)
                            result.Configuration = store.Configuration;
                        break;
                    case DataTypes.Currencies: result.Currencies = Newer(store.Currencies, asked, result); break;
                    case DataTypes.Fees: result.Fees = Newer(store.Fees, asked, result); break;
                    case DataTypes.Staffs: result.Staffs = Newer(store.Staff, asked, result); break;
                    case DataTypes.TableGroups: result.TableGroups = Newer(store.TableGroups, asked, result); break;
                    case DataTypes.Tables: result.Tables = Newer(store.Tables, asked, result); break;
                    case DataTypes.MenuGroups: result.MenuGroups = Newer(store.MenuGroups, asked, result); break;
                    case DataTypes.MenuItems: result.MenuItems = Newer(store.MenuItems, asked, result); break;
                    case DataTypes.Notes: result.Notes = Newer(store.Notes, asked, result); break;
                    case DataTypes.Printers: result.Printers = Newer(store.Printers, asked, result); break;
                    case DataTypes.PrintingGroups: result.PrintingGroups = Newer(store.PrintingGroups, asked, result); break;
                    case DataTypes.Orders: result.Orders = Newer(open, asked, result); break;
                    case DataTypes.OrderedItems:
                        result.OrderedItems = Newer(store.OrderedItems.Values.Where(i => open.ContainsKey(i.OrderID)).ToDictionary(i => i.ID), asked, result);
                        break;
                }
            }
            return result;
        }

        private static T[] Newer<T>(Dictionary<ulong, T> records, KeyValuePair<DataTypes, DateTime> asked, ShopData result) where T : ITimeBasedData
        {
            // An empty list does not survive the wire (it reads back as none), so it is left out.
            if (records.Count > 0)
                result.ExistingRecords[asked.Key] = records.Keys.ToArray();
            return records.Values.Where(r => r.LastUpdate > asked.Value).ToArray();
        }
    }

    /// <summary>
    /// Coffee.GetLanguage: the texts of the shop's language.
    /// </summary>
    public class GetLanguageHandler : ShopServiceHandler<string, Dictionary<string, string>>
    {
        protected override Dictionary<string, string> Process(Store store, string data) { return store.Language; }
    }

    /// <summary>
    /// Coffee.GetBillHeader, Coffee.GetMenuItemImage and Coffee.GetStaffImage: files of the data
    /// folder, when present.
    /// </summary>
    public class GetBillHeaderHandler : ShopServiceHandler<string, byte[]>
    {
        protected override byte[] Process(Store store, string data) { return Program.ReadFile("bill-header.jpg", null); }
    }

    public class GetMenuItemImageHandler : ShopServiceHandler<ulong, byte[]>
    {
        protected override byte[] Process(Store store, ulong data) { return Program.ReadFile(Path.Combine("images", "menu-item-" + data + ".png"), new byte[0]); }
    }

    public class GetStaffImageHandler : ShopServiceHandler<ulong, byte[]>
    {
        protected override byte[] Process(Store store, ulong data) { return Program.ReadFile(Path.Combine("images", "staff-" + data + ".png"), new byte[0]); }
    }

    /// <summary>
    /// Coffee.GetStaffGrossAmount: the sum of the checked-out orders a staff member closed in the
    /// shop-time range.
    /// </summary>
    public class GetStaffGrossAmountHandler : ShopServiceHandler<StaffGrossAmountRequestData, Price>
    {
        protected override Price Process(Store store, StaffGrossAmountRequestData data)
        {
            var total = Price.Create(0, store.Currencies[store.Configuration.DefaultCurrencyID]);
            foreach (var order in store.Orders.Values)
            {
                var closed = order.LastUpdate.AddHours(store.Configuration.TimeZoneOffset);
                if (order.LastStaffID == data.StaffID && (order.State & OrderStates.CASHIERED) != 0 && (order.State & OrderStates.Canceled) == 0
                    && closed >= data.FromTime && closed < data.ToTime && order.CheckoutPrice != null)
                    total += order.CheckoutPrice;
            }
            return total;
        }
    }

    /// <summary>
    /// Coffee.RequestPrintingData: the pages queued in the data folder's printing/ folder after the
    /// asked one. A page file is named by its ID; its first line holds the columns and each other
    /// line a row, cells separated by '|'.
    /// </summary>
    public class RequestPrintingDataHandler : ShopServiceHandler<ulong, PrintPageData[]>
    {
        protected override PrintPageData[] Process(Store store, ulong data)
        {
            var folder = Path.Combine(Program.DataFolder, "printing");
            var pages = new List<PrintPageData>();
            ulong id;
            foreach (var file in Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0])
                if (ulong.TryParse(Path.GetFileNameWithoutExtension(file), out id) && id > data)
                {
                    var lines = File.ReadAllLines(file);
                    var table = new PrintTableData { Columns = lines[0].Split('|'), Rows = lines.Skip(1).Select(l => (PrintTableRowData)l.Split('|')).ToArray() };
                    pages.Add(new PrintPageData(id, table));
                }
            return pages.OrderBy(p => p.ID).ToArray();
        }
    }

    /// <summary>
    /// Coffee.GetOnlineOrders: hands each queued online order to the shop once.
    /// </summary>
    public class GetOnlineOrdersHandler : ShopServiceHandler<DateTime, OnlineOrdersData>
    {
        protected override OnlineOrdersData Process(Store store, DateTime data)
        {
            var orders = store.OnlineOrders.ToArray();
            store.OnlineOrders.Clear();
            Program.Save();
            return new OnlineOrdersData(orders, store.CancelablePeriod);
        }
    }

    /// <summary>
    /// The update package the updater sees: the same fields as UpdateInformationData.
    /// </summary>
    [ProtoContract]
    public class UpdatePackage
    {
        [ProtoMember(1)] public long Size;
        [ProtoMember(2)] public string Version;
        [ProtoMember(3)] public Platforms Platform;

        public static string Extension(Platforms platform)
        {
            return platform == Platforms.Android ? ".apk" : platform == Platforms.WindowsPC ? ".zip" : ".bin";
        }
    }

    /// <summary>
    /// Coffee.GetLastUpdate (no envelope): the newest package of the platform in the data folder's
    /// updates/ folder, named by its version.
    /// </summary>
    public class GetLastUpdateHandler : NetworkServiceHandler<Platforms, UpdatePackage>
    {
        protected override UpdatePackage Process(NetworkServiceRequestInfo<Platforms> info)
        {
            var folder = Path.Combine(Program.DataFolder, "updates");
            Version version;
            var newest = (Directory.Exists(folder) ? Directory.GetFiles(folder, "*" + UpdatePackage.Extension(info.Data)) : new string[0])
                .Where(f => Version.TryParse(Path.GetFileNameWithoutExtension(f), out version))
                .OrderByDescending(f => Version.Parse(Path.GetFileNameWithoutExtension(f))).FirstOrDefault();
            return newest == null ? new UpdatePackage { Version = "0.0.0.0", Platform = info.Data }
                : new UpdatePackage { Size = new FileInfo(newest).Length, Version = Path.GetFileNameWithoutExtension(newest), Platform = info.Data };
        }
    }

    /// <summary>
    /// The chunk of a package the updater asks for: the same fields as its GetBinaryRequest.
    /// </summary>
    [ProtoContract]
    public class UpdateChunkRequest
    {
        [ProtoMember(1)] public Platforms Platform;
        [ProtoMember(2)] public string Version;
        [ProtoMember(3)] public long Offset;
        [ProtoMember(4)] public long Limit;
    }

    /// <summary>
    /// Coffee.GetUpdateData (no envelope): a chunk of a package.
    /// </summary>
    public class GetUpdateDataHandler : NetworkServiceHandler<UpdateChunkRequest, byte[]>
    {
        protected override byte[] Process(NetworkServiceRequestInfo<UpdateChunkRequest> info)
        {
            var path = Path.Combine(Program.DataFolder, "updates", Path.GetFileName(info.Data.Version + UpdatePackage.Extension(info.Data.Platform)));
            using (var stream = File.OpenRead(path))
            {
                stream.Position = info.Data.Offset;
                var chunk = new byte[Math.Max(0, Math.Min(info.Data.Limit, stream.Length - info.Data.Offset))];
                stream.Read(chunk, 0, chunk.Length);
                return chunk;
            }
        }
    }
}
