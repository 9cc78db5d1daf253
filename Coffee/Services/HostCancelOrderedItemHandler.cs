/*
 * Cancels a batch of ordered items on the host under four data locks, editing cloned item and
 * order records so that nothing cached changes until the synchronizer accepts the batch. Each item
 * is either cancelled in place and marked Completed, or, when the staff member's permissions or
 * the timing rule out a direct cancel, moved onto the table-zero order or a newly created order
 * and marked Transfered. Source orders lose each item's value, get their checkout price
 * recomputed, and close when every one of their items was in the request. After queueing, the
 * clones are written back, states are stored, closed orders drop their online information and
 * print requests go out.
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
    public class HostCancelOrderedItemHandler : CoffeePrivateLanServiceHandler<OrderedItem[], OrderResultData>
    {
        protected override OrderResultData Process(Staff staff, int client, OrderedItem[] items)
        {
            // Every failed check returns null for the whole request, so a batch is applied
            // entirely or not at all.
            if (!Synchronizer.Ready)
                return null;

            if (items == null || items.Length == 0)
                return null;

            // The second handler in this document takes its locks in this same order (table,
            // order, ordered item), which keeps the two from deadlocking each other.
            lock (DataHelper<TableData>.Locker)
            lock (DataHelper<OrderData>.Locker)
            lock (DataHelper<OrderedItemData>.Locker)
            lock (DataHelper<StaffData>.Locker)
            {
                var time = Time.UtcNow;
                // data holds one clone per item ID, datao one clone per touched order, dataoc how
                // many request items came from each source order, and dataocp each item's original
                // order ID, which is kept because a moved item's OrderID is overwritten.
                var data = new Dictionary<ulong, OrderedItemData>();
                var datao = new Dictionary<ulong, OrderData>();
                var dataoc = new Dictionary<ulong, int>();
                var dataocp = new Dictionary<ulong, ulong>();
                var orderLogList = new List<OrderLog>();
                var orderedItemLogList = new List<OrderedItemLog>();
                // preNewCount counts moved items; newOrder starts as a clone of the order on table
                // 0 when there is one, so moved items join that order instead of a new one.
                var preNewCount = 0;
                var tableZeroOrder = BusinessData<Table, TableData>.Get(0UL).Order;
                var newOrder = tableZeroOrder == null ? null : IndexedCache<OrderData>.GetClone(tableZeroOrder.ID);

                for (int i = 0; i < items.Length; i++)
                {
                    var value = items[i];

                    if (value == null)
                        return null;

                    // Repeated IDs are skipped after the first, so an item is never processed or
                    // counted twice.
                    if (!data.ContainsKey(value.ID))
                    {
                        if (!value.Available || value.Order == null || !value.Order.Available
                            || !client.HasLocks(value.Order.Table) || value.Order.State.IsAny(OrderStates.Close))
                        {
                            return null;
                        }

                        // force means the item can be cancelled outright; when it ends up false
                        // the item is moved rather than rejected. Root staff skip every check
                        // below and always cancel.
                        var force = true;

                        if (!staff.IsAny(StaffPermissions.Root))
                        {
                            // Only root staff may act on items of a table-zero order.
                            if (value.Order.TableID == 0UL)
                                return null;

                            if (value.IsOnline)
                            {
                                // While some working staff member holds the Online permission,
                                // only such staff may cancel online items; otherwise the Modifying
                                // permission suffices.
                                if (Host.HasWorkingStaffWithAnyPermissions(StaffPermissions.Online))
                                {
                                    if (!staff.IsAny(StaffPermissions.Online))
                                        return null;
                                }
                                else
                                {
                                    if (!staff.IsAny(StaffPermissions.Modifying))
                                        return null;
                                }

                                if (!OnlineOrder.IsCancelable(value.Order))
                                    force = false;
                            }
                            else
                            {
                                if (!staff.IsAny(StaffPermissions.Staff))
                                    return null;

                                // Example: with a CancelablePeriod of 300, an item created 299
                                // seconds ago is cancelled, while one created 300 or more seconds
                                // ago is moved.
                                var elapsed = Time.UtcNow - value.CreationTime;

                                if (elapsed.TotalSeconds >= Configuration.Data.CancelablePeriod)
                                    force = false;
                            }
                        }

                        var item = data[value.ID] = IndexedCache<OrderedItemData>.GetClone(value.ID);

                        OrderData order;

                        // Each order is cloned once per request with its counter at 0; later items
                        // of the same order reuse that clone, so their changes accumulate.
                        if (!datao.ContainsKey(item.OrderID))
                        {
                            order = datao[item.OrderID] = IndexedCache<OrderData>.GetClone(item.OrderID);
                            dataoc[item.OrderID] = 0;
                        }
                        else
                        {
                            order = datao[item.OrderID];
                        }

                        item.LastUpdate = time;
                        item.LastStaffID = staff.ID;

                        // Both branches record the source order ID in dataocp; in the move branch
                        // this has to happen before OrderID is replaced.
                        if (force)
                        {
                            dataocp[item.ID] = item.OrderID;
                            item.State |= OrderedItemStates.Completed;

                            orderedItemLogList.Add(OrderedItemLog.Create(item, OrderedItemActions.Cancelation, null));
                        }
                        else
                        {
                            var table = Cache<ulong, TableData>.Get(order.TableID, null);

                            // At most one replacement order is created per request. Further moved
                            // items, and an existing table-zero order, only refresh its last staff
                            // and update time.
                            if (newOrder == null)
                            {
                                newOrder = OrderData.Create(DataHelper<OrderData>.UniqueID, 0UL, staff.ID, "", time);
                                newOrder.CheckoutPrice = Price.Create(0M, (CurrencyData)Configuration.DefaultCurrency);
                                newOrder.TotalPrice = Price.Create(0M, (CurrencyData)Configuration.DefaultCurrency);

                                orderLogList.Add(OrderLog.Create(newOrder, OrderActions.Create, null));
                            }
                            else
                            {
                                newOrder.LastStaffID = staff.ID;
                                newOrder.LastUpdate = time;
                            }

                            dataocp[item.ID] = item.OrderID;
                            item.State |= OrderedItemStates.Transfered;
                            item.OrderID = newOrder.ID;
                            // The note records where the item came from: the table's name, or "#"
                            // plus the table ID when the table is not in the cache.
                            item.NoteText = table == null ? ("#" + order.TableID) : table.Name;

                            newOrder.TotalPrice += item.Scale * item.Price + (item.ExtraFee + item.Discount);

                            orderedItemLogList.Add(OrderedItemLog.Create(item, OrderedItemActions.Move, table == null ? null : table.Name + " -> "));

                            preNewCount++;
                        }

                        order.State |= OrderStates.Changed;
                        order.LastUpdate = time;
                        order.LastStaffID = staff.ID;

                        // Example: Scale 2, Price 10, ExtraFee 1 and a Discount of -3 give 2 * 10
                        // + (1 + -3) = 18, which is taken off the source order's total whether the
                        // item was cancelled or moved.
                        var priceDifference = item.Scale * item.Price + (item.ExtraFee + item.Discount);

                        order.TotalPrice = (order.TotalPrice - priceDifference) ^ (CurrencyData)Configuration.DefaultCurrency;

                        dataoc[order.ID]++;

                        // The count is compared with the order's items as they stood before the
                        // request. An order with 3 items closes only when all 3 distinct items are
                        // in the batch.
                        if (value.Order.Items.Length == dataoc[order.ID])
                        {
                            order.State |= OrderStates.Close;
                            order.State &= ~OrderStates.Open;
                        }
                    }
                }

                var modifiedData = new OrderedItemData[data.Count];

                data.Values.CopyTo(modifiedData, 0);

                // Only source orders appear in dataoc. Each one's checkout price excludes every
                // modified item, and the log records how many items left the order and its new
                // checkout price.
                foreach (var state in dataoc)
                {
                    datao[state.Key].CheckoutPrice = HostHelper.GetOrderCheckoutPriceWithout(datao[state.Key], modifiedData) ^ (CurrencyData)Configuration.DefaultCurrency;

                    orderLogList.Add(OrderLog.Create(datao[state.Key], OrderActions.UpdatedItemCount, state.Value + " -> " + (string)datao[state.Key].CheckoutPrice));

                    if (datao[state.Key].State.IsAny(OrderStates.Close))
                    {
                        orderLogList.Add(OrderLog.Create(datao[state.Key], OrderActions.Close, null));
                    }
                }

                // The replacement order joins the batch only when it received items, and its
                // checkout price is computed with the moved items included.
                if (preNewCount > 0)
                {
                    orderLogList.Add(OrderLog.Create(newOrder, OrderActions.Add, preNewCount.ToString()));

                    datao[newOrder.ID] = newOrder;
                    newOrder.CheckoutPrice = HostHelper.GetOrderCheckoutPriceWith(newOrder, modifiedData) ^ (CurrencyData)Configuration.DefaultCurrency;
                }

                var modifiedDatao = new OrderData[datao.Count];

                datao.Values.CopyTo(modifiedDatao, 0);

                // Only clones were edited up to here, so if Queue refuses, the method returns null
                // and the cached data stays as it was.
                if (Synchronizer.Queue(
                    new UpdateOrdersInstruction(modifiedDatao),
                    new UpdateOrderedItemsInstruction(modifiedData),
                    new AddOrderLogsInstruction(orderLogList),
                    new AddOrderedItemLogsInstruction(orderedItemLogList)))
                {
                    DataHelper<OrderedItemData>.Update(modifiedData);
                    DataHelper<OrderData>.Update(modifiedDatao);

                    HostHelper.StoreStates(modifiedData);

                    for (int i = 0; i < modifiedDatao.Length; i++)
                    {
                        if (modifiedDatao[i].State.IsAny(OrderStates.Close))
                        {
                            HostHelper.StoreStates(new[] { modifiedDatao[i] });

                            OnlineOrder.RemoveInformation(modifiedDatao[i]);
                        }

                        // Items are matched to orders through dataocp, that is, by their source
                        // order. Print requests are sent only for orders with a non-zero table ID.
                        var list = new List<OrderedItemData>();

                        for (int j = 0; j < modifiedData.Length; j++)
                        {
                            var new_value = Cache<ulong, OrderedItemData>.Get(modifiedData[j].ID, null);

                            if (new_value != null && dataocp[new_value.ID] == modifiedDatao[i].ID)
                            {
                                if (modifiedDatao[i].TableID > 0U)
                                    list.Add(modifiedData[j]);
                            }
                        }

                        if (list.Count > 0)
                        {
                            HostHelper.PrintRequest(modifiedDatao[i], list.ToArray(), true);
                        }
                    }

                    // The result carries every touched order, including any replacement order, and
                    // every modified item.
                    return OrderResultData.Create(modifiedDatao, modifiedData);
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
