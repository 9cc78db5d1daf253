/*
 * Answers a client's change request: the client sends, per data type, the time it last synced, and
 * the handler returns a ShopData holding the cached records updated after that time. For every
 * requested type it also returns the IDs of all cached records under that type, so the client can
 * compare them with the records it holds. Configuration is sent as a whole when it is newer.
 */
using System;
using System.Net;
using System.Collections.Generic;
using Coffee.Common;
using Coffee.Data;
using Coffee.Business;
using Coffee.Networking;

namespace Coffee.Services
{
	public class DataUpdateHandler : CoffePublicLanServiceHandler<Dictionary<DataTypes, DateTime>, ShopData>
	{
		/// <summary>
		/// Reads the cache while holding the type's DataHelper lock. Tables also answer to a
		/// TableLock time: a table is included when its LastLockChanged is newer, even if only
		/// TableLock was requested, and the ID list is stored under key either way. Returns null
		/// rather than an empty array when no record is newer.
		/// </summary>
		private T[] Check<T>(DataTypes key, Dictionary<DataTypes, DateTime> dict, ref Dictionary<DataTypes, ulong[]> existing) where T : class, ITimeBasedData, IIndexedData, ICloneable<T>
		{
			lock (DataHelper<T>.Locker)
			{
				if (dict.ContainsKey(key) || (typeof(T) == typeof(TableData) && dict.ContainsKey(DataTypes.TableLock)))
				{
					var sources			= Cache<ulong, T>.Values;
					var updateList		= new List<T>();
					var existingList	= new List<ulong>();

					for (int i = 0; i < sources.Length; i++)
					{
						if ((dict.ContainsKey(key) && sources[i].LastUpdate > dict[key]) ||
							((sources[i] is TableData) && dict.ContainsKey(DataTypes.TableLock) && (sources[i] as TableData).LastLockChanged > dict[DataTypes.TableLock]))
							updateList.Add(sources[i]);

						existingList.Add(sources[i].ID);
					}

					existing[key]	= existingList.ToArray();

					return updateList.Count <= 0 ? null : updateList.ToArray();
				}

				return null;
			}
		}

		protected override ShopData Process(IPEndPoint client, Dictionary<DataTypes, DateTime> data)
		{
			var result			= ShopData.Create();
			var existing		= new Dictionary<DataTypes, ulong[]>();

			// Configuration is sent only when the client asked for it and the host's copy changed
			// after the client's time.
			if (data.ContainsKey(DataTypes.Configuration) && (Configuration.LastUpdate > data[DataTypes.Configuration]))
				result.Configuration = Configuration.Data;

			result.Currencies		= Check<CurrencyData>(DataTypes.Currency, data, ref existing);
			result.Fees				= Check<FeeData>(DataTypes.Fee, data, ref existing);
			result.Tables			= Check<TableData>(DataTypes.Table, data, ref existing);
			result.TableGroups		= Check<TableGroupData>(DataTypes.TableGroup, data, ref existing);
			result.MenuItems		= Check<MenuItemData>(DataTypes.MenuItem, data, ref existing);
			// When menu items changed, the menu item ID list is replaced with the helper's own list
			// instead of the cache values gathered above.
			if (result.MenuItems != null)
				existing[DataTypes.MenuItem]	= DataHelper<MenuItemData>.Existing;
			result.MenuGroups		= Check<MenuGroupData>(DataTypes.MenuGroup, data, ref existing);
			result.Orders			= Check<OrderData>(DataTypes.Order, data, ref existing);
			result.OrderedItems		= Check<OrderedItemData>(DataTypes.OrderedItem, data, ref existing);
			result.Staffs			= Check<StaffData>(DataTypes.Staff, data, ref existing);
			result.Notes			= Check<NoteData>(DataTypes.Note, data, ref existing);
			result.Printers			= Check<PrinterData>(DataTypes.Printer, data, ref existing);
			result.PrintingGroups	= Check<PrintingGroupData>(DataTypes.PrintingGroup, data, ref existing);

			result.ExistingRecords	= existing;

			return result;
		}
	}
}
