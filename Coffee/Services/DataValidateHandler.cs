/*
 * Runs on a LAN client when it receives a map from data types to update times. For each type where
 * the received time is later than the local one, the local time is kept as the point to fetch
 * changes from, and all such types are requested from the host in one call. The host's ShopData
 * reply is merged type by type into the local DataHelper stores, and each store's LastUpdate is
 * set to the time that arrived in the message. Menu item and staff images are loaded on background
 * threads. A changed configuration also pulls the language strings and the bill header from the
 * host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using Coffee.Business;
using Coffee.Common;
using Coffee.Networking;
using Coffee.Data;
using Shark;
using Shark.Common;
using Shark.Networking;
using System.Threading;

namespace Coffee.Services
{
    // Request Data Update
    public class DataValidateHandler : CoffePublicLanServiceHandler<Dictionary<DataTypes, DateTime>, string>
    {
        /// <summary>
        /// Returns at once when this process runs as the host, when Communicator.TestSelfRequest
        /// matches the host address, or when the client is not started. In practice only a running
        /// client that is separate from its host pulls updates.
        /// </summary>
        protected override string Process(IPEndPoint Sender, Dictionary<DataTypes, DateTime> data)
        {
            // Debugging: lan != serverhost
            if (Host.Started || Communicator.TestSelfRequest(Client.HostAddress) || !Client.Started)
                return null;

            // Maps each stale type to the local time, which the host uses as the point to send
            // changes from. Example: if local Fee data is from 10:00 and the message says 10:05,
            // Fee maps to 10:00, and a type whose local time is equal or later is left out.
            var dictionary = new Dictionary<DataTypes, DateTime>();

            // jeden Datetime prüfen
            foreach (var kvp in data)
            {
                // A key with no case below is skipped and never requested.
                switch (kvp.Key)
                {
                    case DataTypes.Configuration:
                        if (Configuration.LastUpdate < kvp.Value)
                            dictionary[kvp.Key] = Configuration.LastUpdate;
                        break;
                    case DataTypes.Currency:
                        if (Currency.LastDataUpdate < kvp.Value)
                            dictionary[kvp.Key] = Currency.LastDataUpdate;
                        break;
                    case DataTypes.Fee:
                        if (Fee.LastDataUpdate < kvp.Value)
                            dictionary[kvp.Key] = Fee.LastDataUpdate;
                        break;
                    case DataTypes.MenuGroup:
                        if (MenuGroup.LastDataUpdate < kvp.Value)
                            dictionary[kvp.Key] = MenuGroup.LastDataUpdate;
                        break;
                    case DataTypes.MenuItem:
                        if (MenuItem.LastDataUpdate < kvp.Value)
                            dictionary[kvp.Key] = MenuItem.LastDataUpdate;
                        break;
                    case DataTypes.OrderedItem:
                        if (OrderedItem.LastDataUpdate < kvp.Value)
                            dictionary[kvp.Key] = OrderedItem.LastDataUpdate;
                        break;
                    case DataTypes.Order:
                        if (Order.LastDataUpdate < kvp.Value)
                            dictionary[kvp.Key] = Order.LastDataUpdate;
                        break;
                    case DataTypes.Staff:
                        if (Staff.LastDataUpdate < kvp.Value)
                            dictionary[kvp.Key] = Staff.LastDataUpdate;
                        break;
                    case DataTypes.TableGroup:
                        if (TableGroup.LastDataUpdate < kvp.Value)
                            dictionary[kvp.Key] = TableGroup.LastDataUpdate;
                        break;
                    case DataTypes.Table:
                        if (Table.LastDataUpdate < kvp.Value)
                            dictionary[kvp.Key] = Table.LastDataUpdate;
                        break;
                    case DataTypes.Note:
                        if (Note.LastDataUpdate < kvp.Value)
                            dictionary[kvp.Key] = Note.LastDataUpdate;
                        break;
                    case DataTypes.TableLocks:
                        // Table locks are tracked by ClientHelper.LastTableLockChanged rather than
                        // a data store time, and they have no merge block of their own below,
                        // because that time is advanced inside the Table block.
                        if (ClientHelper.LastTableLockChanged < kvp.Value)
                            dictionary[kvp.Key] = ClientHelper.LastTableLockChanged;
                        break;
                    case DataTypes.Printer:
                        if (Printer.LastDataUpdate < kvp.Value)
                            dictionary[kvp.Key] = Printer.LastDataUpdate;
                        break;
                    case DataTypes.PrintingGroup:
                        if (PrintingGroup.LastDataUpdate < kvp.Value)
                            dictionary[kvp.Key] = PrintingGroup.LastDataUpdate;
                        break;
                }
            }

            // Fordere Rückmeldungen
            if (dictionary.Count > 0)
            {
                // Sends a single request for every stale type together. A null reply, or one
                // without ExistingRecords, leaves all local data as it was.
                var response = Communicator.Request<ShopData>(Client.HostAddress, "Data.Update_2_5_1004", dictionary, null);

                // Wenn Daten empfangen wurden
                if (response != null && response.ExistingRecords != null)
                {
                    // verarbeite order.
                    if (response.ExistingRecords.ContainsKey(DataTypes.OrderedItem))
                    {
                        // Each Update call gets the changed records from the reply, the host's
                        // ExistingRecords entry for that type and the time from the incoming
                        // message. The final true flag is passed the same way in every block.
                        DataHelper<OrderedItemData>.Update(
                            response.OrderedItems,
                            response.ExistingRecords[DataTypes.OrderedItem],
                            data[DataTypes.OrderedItem],
                            true);
                        // LastUpdate is set from the incoming message, not from the local clock or
                        // the reply, so the store ends up marked with the same time the sender
                        // announced.
                        DataHelper<OrderedItemData>.LastUpdate = data[DataTypes.OrderedItem];
                    }
                    if (response.ExistingRecords.ContainsKey(DataTypes.Order))
                    {
                        DataHelper<OrderData>.Update(
                            response.Orders,
                            response.ExistingRecords[DataTypes.Order],
                            data[DataTypes.Order],
                            true);
                        DataHelper<OrderData>.LastUpdate = data[DataTypes.Order];
                    }
                    if (response.ExistingRecords.ContainsKey(DataTypes.Table))
                    {
                        DataHelper<TableData>.Update(
                            response.Tables,
                            response.ExistingRecords[DataTypes.Table],
                            data[DataTypes.Table],
                            true);
                        DataHelper<TableData>.LastUpdate = data[DataTypes.Table];

                        // Table locks are held on table records, as Locker on TableData, so the
                        // lock time is advanced together with the table merge, using the
                        // TableLocks time from the incoming message.
                        ClientHelper.LastTableLockChanged = data[DataTypes.TableLocks];
                    }
                    if (response.ExistingRecords.ContainsKey(DataTypes.TableGroup))
                    {
                        DataHelper<TableGroupData>.Update(
                            response.TableGroups,
                            response.ExistingRecords[DataTypes.TableGroup],
                            data[DataTypes.TableGroup],
                            true);
                        DataHelper<TableGroupData>.LastUpdate = data[DataTypes.TableGroup];
                    }
                    if (response.ExistingRecords.ContainsKey(DataTypes.MenuItem))
                    {
                        DataHelper<MenuItemData>.Update(
                            response.MenuItems,
                            response.ExistingRecords[DataTypes.MenuItem],
                            data[DataTypes.MenuItem],
                            true);
                        DataHelper<MenuItemData>.LastUpdate = data[DataTypes.MenuItem];

                        // When the reply contains menu items, their images are loaded on a new
                        // thread that receives the items as its start argument, so this handler
                        // does not wait for the loading.
                        if (response.MenuItems != null)
                        {
                            Thread t = new Thread(Synchronizer.LoadMenuItemImageHandler);
                            t.Start(response.MenuItems);
                        }
                    }
                    if (response.ExistingRecords.ContainsKey(DataTypes.MenuGroup))
                    {
                        DataHelper<MenuGroupData>.Update(
                            response.MenuGroups,
                            response.ExistingRecords[DataTypes.MenuGroup],
                            data[DataTypes.MenuGroup],
                            true);
                        DataHelper<MenuGroupData>.LastUpdate = data[DataTypes.MenuGroup];
                    }
                    if (response.ExistingRecords.ContainsKey(DataTypes.Staff))
                    {
                        DataHelper<StaffData>.Update(
                            response.Staffs,
                            response.ExistingRecords[DataTypes.Staff],
                            data[DataTypes.Staff],
                            true);
                        DataHelper<StaffData>.LastUpdate = data[DataTypes.Staff];

                        // Staff images are handled the same way as menu item images, on their own
                        // thread with the received staff records as the argument.
                        if (response.Staffs != null)
                        {
                            Thread t = new Thread(Synchronizer.LoadStaffImageHandler);
                            t.Start(response.Staffs);
                        }
                    }
                    if (response.ExistingRecords.ContainsKey(DataTypes.Currency))
                    {
                        DataHelper<CurrencyData>.Update(
                            response.Currencies,
                            response.ExistingRecords[DataTypes.Currency],
                            data[DataTypes.Currency],
                            true);
                        DataHelper<CurrencyData>.LastUpdate = data[DataTypes.Currency];
                    }
                    if (response.ExistingRecords.ContainsKey(DataTypes.Fee))
                    {
                        DataHelper<FeeData>.Update(
                            response.Fees,
                            response.ExistingRecords[DataTypes.Fee],
                            data[DataTypes.Fee],
                            true);
                        DataHelper<FeeData>.LastUpdate = data[DataTypes.Fee];
                    }
                    if (response.ExistingRecords.ContainsKey(DataTypes.Note))
                    {
                        DataHelper<NoteData>.Update(
                            response.Notes,
                            response.ExistingRecords[DataTypes.Note],
                            data[DataTypes.Note],
                            true);
                        DataHelper<NoteData>.LastUpdate = data[DataTypes.Note];
                    }
                    if (response.ExistingRecords.ContainsKey(DataTypes.Printer))
                    {
                        DataHelper<PrinterData>.Update(
                            response.Printers,
                            response.ExistingRecords[DataTypes.Printer],
                            data[DataTypes.Printer],
                            true);
                        DataHelper<PrinterData>.LastUpdate = data[DataTypes.Printer];
                    }
                    if (response.ExistingRecords.ContainsKey(DataTypes.PrintingGroup))
                    {
                        DataHelper<PrintingGroupData>.Update(
                            response.PrintingGroups,
                            response.ExistingRecords[DataTypes.PrintingGroup],
                            data[DataTypes.PrintingGroup],
                            true);
                        DataHelper<PrintingGroupData>.LastUpdate = data[DataTypes.PrintingGroup];
                    }

                    // A configuration in the reply starts two follow-up requests, for the language
                    // strings and the bill header. Configuration.Data is replaced only after both
                    // have run.
                    if (response.Configuration != null)
                    {
                        // Each language entry is cached under its key with a "language." prefix,
                        // for example "title" becomes "language.title". The cache is saved and the
                        // strings are mounted. A null reply keeps the current language.
                        var response2 = Communicator.Request<Dictionary<string, string>>(Client.HostAddress, "Host.GetLanguage", null, null);

                        if (response2 != null)
                        {
                            foreach (var kvp in response2)
                                Cache<string, string>.Set("language." + kvp.Key, kvp.Value);

                            Cache<string, string>.Save();

                            Language.Mount(response2);
                        }

                        // BillHeader
                        var headerBitmap = Communicator.Request<byte[]>(Client.HostAddress, "Host.GetBillHeader", null, null);

                        if (headerBitmap != null)
                        {
                            // An IOException while creating the folder or writing the file only
                            // skips the header, and the configuration below is still applied.
                            try
                            {
                                string global = Path.Combine(Coffee.Common.GlobalSettings.DataDirectory, "templates");

                                if (!Directory.Exists(global))
                                    Directory.CreateDirectory(global);

                                File.WriteAllBytes(Path.Combine(global, "bill-header.jpg"), headerBitmap);
                            }
                            catch (IOException) { }
                        }

                        // This is assigned last, so the new configuration takes effect after the
                        // language and header steps have run.
                        Configuration.Data = response.Configuration;
                    }
                }
            }

            // The sender gets null on every path, because the handler's work is the local refresh.
            return null;
        }
    }
}
