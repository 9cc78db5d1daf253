using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using Coffee.Synchronization;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Coffee.Services
{
	public class HostAddOrderedItemsHandler : CoffeePrivateLanServiceHandler<OrderedItemAddData, OrderResultData>
	{
		protected override OrderResultData Process(Staff staff, int client, OrderedItemAddData data)
		{
			if (!Synchronizer.Ready) return null;

			lock (DataHelper<MenuItemData>.Locker)
			lock (DataHelper<TableData>.Locker)
			lock (DataHelper<OrderData>.Locker)
			lock (DataHelper<OrderedItemData>.Locker)
			lock (DataHelper<StaffData>.Locker)
			{
				//Checked data
				//Checked order with table lock
				if (data.IsValid
					&& client.HasLocks(data.Order.Table)
					&& !data.Order.IsDelivering //can't check or push item when order is delivering
					&& staff.IsAny(StaffPermissions.EditOrder))
				{
					if (data.CheckPoint < data.Order.LastUpdate) //Found oder was different & updated
					{
						var items = data.Order.Items;
						var datas = new OrderedItemData[items.Length];
						for (var i = 0; i < items.Length; i++) datas[i] = Cache<ulong, OrderedItemData>.Get(items[i].ID);

						return OrderResultData.Create(new[] { Cache<ulong, OrderData>.Get(data.Order.ID) }, datas);

					}
					var itemList = new List<OrderedItemData>();
					var itemLogs = new List<OrderedItemLog>();
					var usedNoteTexts = new List<string>();
					var addUtcTime = Time.UtcNow;
					var added = CreateItems(data.Order, data.Items, staff, addUtcTime, itemList, itemLogs, usedNoteTexts);
					//if count == 0, data.Item is wrong with item types or count, return null
					if (itemList.Count == 0) return null;

					//updata order data
					var orderData = IndexedCache<OrderData>.GetClone(data.Order.ID);
					orderData.State |= OrderStates.Edited;
					orderData.TotalPrice = orderData.TotalPrice + added ^ Configuration.DefaultCurrency;
					orderData.CheckoutPrice = HostHelper.GetOrderCheckoutPriceWith(orderData, itemList.ToArray()) ^ Configuration.DefaultCurrency;
					orderData.LastStaffID = staff.ID;
					orderData.LastUpdate = addUtcTime;

					//Add order log for deliver & Broadcast
					added ^= Configuration.DefaultCurrency;
					if (!Synchronizer.Queue(
						new UpdateOrdersInstruction(orderData),
						new AddOrderLogsInstruction(OrderLog.Create(orderData, OrderActions.ChangeItems, itemList.Count + " -> " + orderData.CheckoutPrice)),
						new CreateOrderedItemsInstruction(itemList.ToArray()),
						new AddOrderedItemLogsInstruction(itemLogs))) return null;

					var result = OrderResultData.Create(orderData, itemList);
					//Update Order and Items to local
					DataHelper<OrderData>.Update(result.Orders);
					DataHelper<OrderedItemData>.Update(result.Items);
					//Auto print sub paper if items not empty
					if (result.Items.Length > 0) HostHelper.PrintRequest(orderData, result.Items, false);
					//Update item note list
					if (usedNoteTexts.Count > 0) HostUpdateOrderedItemNotesHandler.UpdateNoteCacheASync(usedNoteTexts.ToArray());

					return result;
				}
			}
			return null;
		}

		/// <summary>
		/// Builds the ordered items of the menu items being ordered on the order, with their logs
		/// and the note texts they use, and returns what they add to the order's total.
		/// </summary>
		internal static Price CreateItems(OrderData order, OrderingItem[] items, Staff staff, DateTime time, List<OrderedItemData> itemList, List<OrderedItemLog> itemLogs, List<string> usedNoteTexts)
		{
			var added = new Price();
			var extraDiscountFees = HostHelper.GetApplyingFeesAt(time.AddHours(Configuration.Data.TimeZoneOffset), FeeTypes.Item); //item fees, will apply to new item

			//add items to lists
			for (var a = 0; a < items.Length; a++)
			{
				var menuItem = IndexedCache<MenuItemData>.GetClone(items[a].MenuItemID);
				if (menuItem != null)
				{
					menuItem.Price.ChangeTo(Configuration.DefaultCurrency);
					var orderedItemData = OrderedItemData.Create(DataHelper<OrderedItemData>.UniqueID, order, menuItem, items[a], staff, extraDiscountFees, time);
					if (orderedItemData != null)
					{
						//if can't use ExtraFee and Discount for one item, disable one(-) and reserve another(+)
						if (!Configuration.Data.AllowFreeExtraAndDiscount)
						{
							orderedItemData.ExtraFee = orderedItemData.ExtraFee == null ? null : orderedItemData.ExtraFee.PositiveFee;
							orderedItemData.Discount = orderedItemData.Discount == null ? null : orderedItemData.Discount.NegativeFee;
						}
						else
						{
							var fee = new AppliedFee() + orderedItemData.ExtraFee + orderedItemData.Discount; //combine 2 appliedfee
							orderedItemData.ExtraFee = fee.PositiveFee;
							orderedItemData.Discount = fee.NegativeFee;
						}
						if ((order.State & OrderStates.Printed) > 0) orderedItemData.State |= OrderedItemStates.Printed;

						itemList.Add(orderedItemData);
						itemLogs.Add(OrderedItemLog.Create(orderedItemData, staff, OrderedItemActions.Add, orderedItemData.LastUpdate));

						//merge price and feeprice for 1 item
						var price = orderedItemData.Scale * orderedItemData.Price + (orderedItemData.ExtraFee + orderedItemData.Discount);
						if (price != orderedItemData.Price) itemLogs.Add(OrderedItemLog.Create(orderedItemData, OrderedItemActions.ChangePrice, "0% -> " + (orderedItemData.ExtraFee + orderedItemData.Discount)));

						added += price;
						if (orderedItemData.Notes.Length > 0)
						{
							usedNoteTexts.AddRange(orderedItemData.Notes);
							itemLogs.Add(OrderedItemLog.Create(orderedItemData, OrderedItemActions.ChangeNotes, "0 -> " + orderedItemData.Notes.Length));
						}
					}
				}
			}
			return added;
		}
	}
}
