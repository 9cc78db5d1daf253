/*
 * Changes the scale of ordered items. The two client-side handlers turn their object arrays into
 * OrderedItemScaleUpdateData entries and send them as one Host.UpdateOrderedItemScale request.
 * When this machine is not the host, they copy the returned orders and items into the local
 * caches. The host-side handler checks the whole batch and edits clones of the cached items and
 * orders, adjusting each order total by the price change. It queues the changes and logs with the
 * Synchronizer and only then writes them to its own caches; any rejected entry returns null for
 * the whole batch.
 */
using System;
using Shark.Components;
using Coffee.Business;
using Coffee.Networking;
using Coffee.Data;
using Coffee.Common;
using Coffee.Synchronization;
using System.Collections.Generic;

namespace Coffee.Services
{
    /// <summary>
    /// Updates scale of a single ordered item.
    /// </summary>
    public class SingleOrderedItemScaleUpdateHandler : ServiceHandler<object[], bool>
    {
        /// <summary>
        /// Processes the service.
        /// </summary>
        /// <param name="info">Request information.</param>
        /// <returns>Processed result.</returns>
        protected override bool Process(ServiceRequestInfo<object[]> info)
        {
            // info.Data must hold the OrderedItem at index 0 and the new scale as a decimal at
            // index 1; other types make the casts throw.
            OrderedItemScaleUpdateData[] items = new OrderedItemScaleUpdateData[] { new OrderedItemScaleUpdateData((OrderedItem)info.Data[0], (decimal)info.Data[1]) };
            // Client.Request gives null when no host is set, the connection fails or the host does
            // not answer OK.
            OrderResultData result = Client.Request<OrderedItemScaleUpdateData[], OrderResultData>("Host.UpdateOrderedItemScale", items);

            if (result == null)
            {
                return false;
            }

            // On the host, the host handler has already written these caches, so only a separate
            // client copies the result here.
            if (!Host.Started)
            {
                // We must update OrderData and OrderedItemData.
                DataHelper<OrderedItemData>.Update(result.Items, true);
                DataHelper<OrderData>.Update(result.Orders, true);
            }

            return true;
        }
    }

    /// <summary>
    /// Updates scales of multiple ordered items.
    /// </summary>
    public class MultipleOrderedItemScaleUpdateHandler : ServiceHandler<object[][], bool>
    {
        /// <summary>
        /// Processes the service.
        /// </summary>
        /// <param name="info">Request information.</param>
        /// <returns>Processed result.</returns>
        protected override bool Process(ServiceRequestInfo<object[][]> info)
        {
            OrderedItemScaleUpdateData[] items = new OrderedItemScaleUpdateData[info.Data.Length];
            for (int i = 0; i < info.Data.Length; ++i)
            {
                // Each row of info.Data is one [OrderedItem, decimal scale] pair; all rows travel
                // in one request, so they succeed or fail together.
                items[i] = new OrderedItemScaleUpdateData((OrderedItem)info.Data[i][0], (decimal)info.Data[i][1]);
            }

            OrderResultData result = Client.Request<OrderedItemScaleUpdateData[], OrderResultData>("Host.UpdateOrderedItemScale", items);

            if (result == null)
            {
                return false;
            }

            if (!Host.Started)
            {
                // We must update OrderData and OrderedItemData.
                DataHelper<OrderedItemData>.Update(result.Items, true);
                DataHelper<OrderData>.Update(result.Orders, true);
            }

            return true;
        }
    }

    /// <summary>
    /// Updates scale of a specific ordered item.
    /// </summary>
    public class HostUpdateOrderedItemScaleHandler : CoffeePrivateLanServiceHandler<OrderedItemScaleUpdateData[], OrderResultData>
    {
        /// <summary>
        /// Determines how the processing on service host will be done.
        /// </summary>
        /// <param name="staff">Staff who have sent the request through the service.</param>
        /// <param name="client">Client that the request have come from.</param>
        /// <param name="items">Data to be processed.</param>
        /// <returns>Processed result.</returns>
        protected override OrderResultData Process(Staff staff, int client, OrderedItemScaleUpdateData[] items)
        {
            // Nothing is processed while the Synchronizer is not ready, and a null or empty batch
            // is rejected.
            if (!Synchronizer.Ready) return null;
            if (items == null || items.Length == 0) return null;
            
            // The table, order and ordered-item locks are held from validation through the cache
            // write, so other holders of these locks never see a half-applied batch.
            lock (DataHelper<TableData>.Locker)
            {
                lock (DataHelper<OrderData>.Locker)
                {
                    lock (DataHelper<OrderedItemData>.Locker)
                    {
                        DateTime now = Time.UtcNow;

                        // Keyed by item ID and order ID; orderedItemsOfOrder groups this batch's
                        // items per order for the checkout price recalculation.
                        Dictionary<ulong, OrderedItemData> itemsToUpdate = new Dictionary<ulong, OrderedItemData>();
                        Dictionary<ulong, OrderData> ordersToUpdate = new Dictionary<ulong, OrderData>();
                        Dictionary<ulong, List<OrderedItemData>> orderedItemsOfOrder = new Dictionary<ulong, List<OrderedItemData>>();

                        List<OrderLog> orderLogs = new List<OrderLog>();
                        List<OrderedItemLog> orderedItemLogs = new List<OrderedItemLog>();

                        for (int i = 0; i < items.Length; ++i)
                        {
                            OrderedItemScaleUpdateData update = items[i];
                            // A null entry rejects the whole batch; the changes made so far exist
                            // only in local clones, so returning discards them.
                            if (update == null) return null;

                            // A repeated item ID is skipped, so only its first entry in the batch
                            // applies.
                            if (!itemsToUpdate.ContainsKey(update.Item.ID))
                            {
                                // Rejects the batch if an entry is invalid, if the order's
                                // NeedsLock is true for this client, or if the order is not
                                // completed while still assigned to a table (TableID not 0).
                                if (!update.IsValid || ((ISecurable)update.Item.Order).NeedsLock(client) || ((update.Item.Order.State & OrderStates.Completed) <= 0 && update.Item.Order.TableID != 0))
                                {
                                    return null;
                                }
                                // Online items are checked against Checkout or UpdateOrder, other
                                // items against UpdateOrderedItemStates or CompleteOrder, each
                                // through IsAny with the combined flags.
                                if (update.Item.IsOnline)
                                {
                                    if (!staff.IsAny(StaffPermissions.Checkout | StaffPermissions.UpdateOrder))
                                    {
                                        return null;
                                    }
                                }
                                else
                                {
                                    if (!staff.IsAny(StaffPermissions.UpdateOrderedItemStates | StaffPermissions.CompleteOrder))
                                    {
                                        return null;
                                    }
                                }

                                // Edits a clone taken from IndexedCache, so the cached item stays
                                // unchanged until the final DataHelper update.
                                OrderedItemData item = itemsToUpdate[update.Item.ID] = IndexedCache<OrderedItemData>.GetClone(update.Item.ID);
                                item.Scale = update.Scale;
                                item.LastUpdate = now;
                                item.LastStaffID = staff.ID;

                                OrderData order;
                                if (ordersToUpdate.ContainsKey(item.OrderID))
                                {
                                    order = ordersToUpdate[item.OrderID];
                                }
                                else
                                {
                                    // The first item of an order clones that order and opens its
                                    // item list; later items of the same order reuse both, so the
                                    // order total collects every item's difference.
                                    order = ordersToUpdate[item.OrderID] = IndexedCache<OrderData>.GetClone(item.OrderID);
                                    orderedItemsOfOrder[item.OrderID] = new List<OrderedItemData>();
                                }

                                orderedItemsOfOrder[item.OrderID].Add(item);

                                // Compares the item's new line price with the checkout price
                                // carried in the request. Example: scale 2, price 5, ExtraFee 1
                                // and Discount -1 give 10 + 0 = 10; with a checkout price of 8 the
                                // difference is 2, which is added to TotalPrice.
                                Price priceDifference = (item.Scale * item.Price) + (item.ExtraFee + item.Discount) - update.Item.CheckoutPrice;

                                if (priceDifference != 0)
                                {
                                    order.LastUpdate = now;
                                    order.LastStaffID = staff.ID;
                                    order.State |= OrderStates.CheckoutPriceChanged;
                                    order.TotalPrice += priceDifference;

                                    // The logged amount is the difference plus the order's own
                                    // ExtraFee and Discount.
                                    orderLogs.Add(OrderLog.Create(order, OrderActions.UpdateFinancialInformation, priceDifference + (order.ExtraFee + order.Discount)));
                                }

                                // The item log records the old scale from the request and the new
                                // one as text, such as "1 -> 2".
                                orderedItemLogs.Add(OrderedItemLog.Create(item, OrderedItemActions.UpdateScale, update.Item.Scale + " -> " + item.Scale));
                            }
                        }

                        foreach (KeyValuePair<ulong, OrderData> kp in ordersToUpdate)
                        {
                            // Each order's checkout price is recomputed once, after all its items
                            // in the batch have changed, from the order and this batch's items of
                            // it.
                            kp.Value.CheckoutPrice = HostHelper.GetOrderCheckoutPriceWith(kp.Value, orderedItemsOfOrder[kp.Key].ToArray());
                        }

                        OrderData[] finalOrders = new OrderData[ordersToUpdate.Count];
                        OrderedItemData[] finalItems = new OrderedItemData[itemsToUpdate.Count];

                        ordersToUpdate.Values.CopyTo(finalOrders, 0);
                        itemsToUpdate.Values.CopyTo(finalItems, 0);

                        // The four instructions are queued before the caches change; if queueing
                        // fails, null is returned and the caches keep their old values.
                        if (!Synchronizer.Queue(new UpdateOrdersInstruction(finalOrders), new UpdateOrderedItemsInstruction(finalItems), new AddOrderedItemLogsInstruction(orderedItemLogs), new AddOrderLogsInstruction(orderLogs)))
                        {
                            return null;
                        }

                        DataHelper<OrderedItemData>.Update(finalItems);
                        DataHelper<OrderData>.Update(finalOrders);

                        // The result carries the updated orders and items, which the client
                        // handlers copy into their caches when they are not the host.
                        return OrderResultData.Create(finalOrders, finalItems);
                    }
                }
            }
        }
    }
}
