/*
 * Serves delta updates in the older ShopData_2_5_1003 format. For each data type, the client sends
 * the time of its last copy. Process returns the configuration when it is newer, plus every cached
 * record updated after the client's time. For each scanned type it also returns the full list of
 * IDs, so the client can drop records that no longer exist. Types the client did not name are
 * skipped, except menu items, whose ID list is always sent.
 */
using Coffee.Data;
using Coffee.Data.Old;
using Coffee.Networking;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Coffee.Services.Old
{
    public class DataUpdateHandler_2_5_1003 : CoffePublicLanServiceHandler<Dictionary<DataTypes, DateTime>, ShopData_2_5_1003>
    {
        /// <summary>
        /// Under the type's lock, this collects the records newer than the client's time for the
        /// key and stores the IDs of all records under that key in existing. It returns null when
        /// the type was not requested or when nothing changed.
        /// </summary>
        private T[] Check<T>(DataTypes key, Dictionary<DataTypes, DateTime> dict, ref Dictionary<DataTypes, ulong[]> existing) where T : class, ITimeBasedData, IIndexedData, ICloneable<T>
        {
            lock (Common.DataHelper<T>.Locker)
            {
                // Tables are also scanned when only TableLockInfo was requested, so lock changes
                // reach clients without a Table time.
                if (dict.ContainsKey(key) || (typeof(T) == typeof(TableData) && dict.ContainsKey(DataTypes.TableLockInfo)))
                {
                    var data = Common.Cache<ulong, T>.Values;
                    var list = new List<T>();
                    var ids = new List<ulong>();
                    for (int i = 0; i < data.Length; i++)
                    {
                        // Example: a table with LastUpdate 09:00 and LastLockChanged 10:05 is sent
                        // when the Table time is 09:30 and the TableLockInfo time is 10:00.
                        if ((dict.ContainsKey(key) && data[i].LastUpdate > dict[key]) || (data[i] is TableData && dict.ContainsKey(DataTypes.TableLockInfo) && (data[i] as TableData).LastLockChanged > dict[DataTypes.TableLockInfo]))
                        {
                            list.Add(data[i]);
                        }
                        // Every record's ID is listed, changed or not.
                        ids.Add(data[i].ID);
                    }

                    // In the TableLockInfo-only case the IDs are still stored under
                    // DataTypes.Table.
                    existing[key] = ids.ToArray();
                    return list.Count > 0 ? list.ToArray() : null;
                }
                else
                {
                    return null;
                }
            }
        }

        protected override ShopData_2_5_1003 Process(System.Net.IPEndPoint client, Dictionary<DataTypes, DateTime> data)
        {
            var result = ShopData_2_5_1003.Create();
            var existing = new Dictionary<DataTypes, ulong[]>();

            if (data.ContainsKey(DataTypes.Configuration) && Business.Configuration.LastUpdate > data[DataTypes.Configuration])
            {
                result.Configuration = Business.Configuration.Data;
            }
            result.Currencies = Check<CurrencyData>(DataTypes.Currency, data, ref existing);
            result.Fees = Check<FeeData>(DataTypes.Fee, data, ref existing);

            result.Tables = Check<TableData>(DataTypes.Table, data, ref existing);
            result.TableGroups = Check<TableGroupData>(DataTypes.TableGroup, data, ref existing);

            result.MenuItems = Check<MenuItemData>(DataTypes.MenuItem, data, ref existing);
            // This replaces any ID list from Check with DataHelper's Existing list, and it is set
            // even when menu items were not requested.
            existing[DataTypes.MenuItem] = Common.DataHelper<MenuItemData>.Existing;
            result.MenuGroups = Check<MenuGroupData>(DataTypes.MenuGroup, data, ref existing);

            result.Orders = Check<OrderData>(DataTypes.Order, data, ref existing);
            result.OrderedItems = Check<OrderedItemData>(DataTypes.OrderedItem, data, ref existing);

            result.Staffs = Check<StaffData>(DataTypes.Staff, data, ref existing);

            result.Notes = Check<NoteData>(DataTypes.Note, data, ref existing);

            var tempPrinters = Check<PrinterData>(DataTypes.Printer, data, ref existing);
            // Printers are converted one by one to the old printer type. With nothing to send, the
            // array is empty instead of null, unlike the other types.
            result.Printers = new PrinterData_2_5_1003[tempPrinters is null ? 0 : tempPrinters.Length];
            for (int i = 0; i < result.Printers.Length; i++)
            {
                result.Printers[i] = (PrinterData_2_5_1003)tempPrinters[i];
            }
            result.PrintingGroups = Check<PrintingGroupData>(DataTypes.PrintingGroup, data, ref existing);

            result.ExistingRecords = existing;

            return result;
        }
    }
}
