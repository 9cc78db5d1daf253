/*
 * Applies new extra fees and discounts to a batch of ordered items on the host, holding the table,
 * order and ordered-item locks and editing clones until the synchronizer accepts the batch. Each
 * item is checked and given its new fee, and its price change is added to its order's total.
 * Orders are cloned once and collect their changed items, so that after the loop each order's
 * checkout price is recomputed from them. A null entry or any failed check returns null for the
 * whole batch.
 */
using Coffee.Automations;
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using Coffee.Synchronization;
using Shark.Components;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Coffee.Services
{
    public class HostUpdateOrderedItemExtraFeeHandler : CoffeePrivateLanServiceHandler<OrderedItemExtraFeeUpdateData[], OrderResultData>
    {
        protected override OrderResultData Process(Staff staff, int client, OrderedItemExtraFeeUpdateData[] items)
        {
            if (!Synchronizer.Ready)
                return null;

            if (items == null || items.Length == 0)
                return null;

            lock (DataHelper<TableData>.Locker)
            lock (DataHelper<OrderData>.Locker)
            lock (DataHelper<OrderedItemData>.Locker)
            {
                var time = Time.UtcNow;
                var data = new Dictionary<ulong, OrderedItemData>();
                var datao = new Dictionary<ulong, OrderData>();
                var datac = new Dictionary<ulong, List<OrderedItemData>>();
                var orderLogList = new List<OrderLog>();
                var orderedItemLogList = new List<OrderedItemLog>();

                for (int i = 0; i < items.Length; i++)
                {
                    var value = items[i];

                    if (value == null)
                        return null;

                    // An item repeated in the request is applied only once, using the first
                    // entry's fees.
                    if (!data.ContainsKey(value.Item.ID))
                    {
                        // Items on table 0 or on closed orders, and items whose table's locks the
                        // client does not hold, are rejected. Unlike cancellation, root staff get
                        // no exception here.
                        if (!value.IsValid || !client.HasLocks(value.Item.Order.Table)
                            || value.Item.Order.State.IsAny(OrderStates.Close)
                            || value.Item.Order.TableID == 0UL)
                        {
                            return null;
                        }

                        // Online items need the Online permission; all others need the Modifying
                        // permission.
                        if (value.Item.IsOnline)
                        {
                            if (!staff.IsAny(StaffPermissions.Online))
                                return null;
                        }
                        else
                        {
                            if (!staff.IsAny(StaffPermissions.Modifying))
                                return null;
                        }

                        var item = data[value.Item.ID] = IndexedCache<OrderedItemData>.GetClone(value.Item.ID);
                        // When free extras and discounts are allowed, each is stored as given.
                        // Otherwise the two are added first and the net fee is split into its
                        // positive and negative parts, so one can offset the other. A null fee
                        // stores null through the ?. operator.
                        if (Configuration.Data.AllowFreeExtraAndDiscount)
                        {
                            item.ExtraFee = value.ExtraFee?.PositiveFee;
                            item.Discount = value.Discount?.NegativeFee;
                        }
                        else
                        {
                            var fee = value.ExtraFee + value.Discount;

                            item.ExtraFee = fee?.PositiveFee;
                            item.Discount = fee?.NegativeFee;
                        }

                        item.LastUpdate = time;
                        item.LastStaffID = staff.ID;

                        OrderData order;

                        if (datao.ContainsKey(item.OrderID))
                            order = datao[item.OrderID];
                        else
                        {
                            order = datao[item.OrderID] = IndexedCache<OrderData>.GetClone(item.OrderID);
                            datac[item.OrderID] = new List<OrderedItemData>();
                        }

                        datac[item.OrderID].Add(item);

                        // The difference is the item's new line value minus its previous checkout
                        // price. For example, Scale 1, Price 10 and new fees adding 2, against an
                        // old checkout price of 10, give 12 - 10 = 2 added to the order total.
                        var priceDifference = item.Scale * item.Price + (item.ExtraFee + item.Discount) - value.Item.CheckoutPrice;

                        // An order is marked changed and logged only when the price actually
                        // moves, while the fee log below is written even for a zero difference.
                        if (priceDifference != 0)
                        {
                            order.LastUpdate = time;
                            order.LastStaffID = staff.ID;
                            order.State |= OrderStates.Changed;
                            order.TotalPrice = (order.TotalPrice + priceDifference) ^ (CurrencyData)Configuration.DefaultCurrency;

                            orderLogList.Add(OrderLog.Create(order, OrderActions.UpdateOrderedItem, (string)(priceDifference + (order.ExtraFee + order.Discount))));
                        }

                        orderedItemLogList.Add(OrderedItemLog.Create(item, OrderedItemActions.UpdateFee, (string)(new AppliedFee() + value.Item.ExtraFee + value.Item.Discount) + " -> " + (string)(new AppliedFee() + item.ExtraFee + item.Discount)));
                    }
                }

                // Each order's checkout price is recomputed with only the items changed in this
                // request, gathered in datac.
                foreach (var item in datao)
                    item.Value.CheckoutPrice = HostHelper.GetOrderCheckoutPriceWith(item.Value, datac[item.Key].ToArray()) ^ (CurrencyData)Configuration.DefaultCurrency;

                var ordersArray = new OrderData[datao.Count];
                var itemsArray = new OrderedItemData[data.Count];

                datao.Values.CopyTo(ordersArray, 0);
                data.Values.CopyTo(itemsArray, 0);

                // A refused queue returns null and leaves the cached data as it was, because only
                // clones were edited.
                if (Synchronizer.Queue(
                    new UpdateOrdersInstruction(ordersArray),
                    new UpdateOrderedItemsInstruction(itemsArray),
                    new AddOrderedItemLogsInstruction(orderedItemLogList),
                    new AddOrderLogsInstruction(orderLogList)))
                {
                    DataHelper<OrderedItemData>.Update(itemsArray);
                    DataHelper<OrderData>.Update(ordersArray);

                    return OrderResultData.Create(ordersArray, itemsArray);
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
