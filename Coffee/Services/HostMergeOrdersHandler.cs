/*
 * A host-side service that merges one order into another. It moves every available ordered item
 * from the source order to the target, empties and cancels the source, and combines the totals
 * into the target. Any failed check returns null before anything is changed: the synchronizer is
 * not ready, the data is invalid, the caller lacks locks on both tables, an order is delivering,
 * or the online-state and permission rules fail. Changes are made on clones and sent as sync
 * instructions. Only after Synchronizer.Queue succeeds are the clones written to the cache, states
 * stored and a move slip printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using Coffee.Synchronization;
using Shark.Components;
using Shark.Networking;

namespace Coffee.Services
{
    public class HostMergeOrdersHandler : CoffeePrivateLanServiceHandler<OrderMergeData, OrderResultData>
    {
        protected override OrderResultData Process(Staff staff, int client, OrderMergeData data)
        {
            if (!Synchronizer.Ready)
            {
                return null;
            }

            // The four data locks are taken in a fixed order: Table, Order, OrderedItem, Staff.
            // Code elsewhere that takes the same lockers in a different order could deadlock with
            // this handler.
            lock (DataHelper<TableData>.Locker)
            lock (DataHelper<OrderData>.Locker)
            lock (DataHelper<OrderedItemData>.Locker)
            lock (DataHelper<StaffData>.Locker)
            {
                // The requesting client id must hold locks on both the source and target tables.
                if (!data.IsValid || !client.HasLocks(data.Source.Table, data.Target.Table) ||
                    data.Source.IsDelivering || data.Target.IsDelivering)
                {
                    return null;
                }

                // When both orders are online, NoteText must have at least four newline-separated
                // lines, because indexes 1 to 3 are read. Those lines must match, and both fee
                // sets must give the same result when applied to Price.Create(1).
                if (data.Source.IsOnline && data.Target.IsOnline)
                {
                    if (!staff.IsAny(StaffPermissions.ManageSeatOrders))
                    {
                        return null;
                    }

                    if (data.Target.IsWaiting != data.Source.IsWaiting)
                    {
                        return null;
                    }

                    var sourceInfo = data.Source.NoteText.Split('\n');
                    var targetInfo = data.Target.NoteText.Split('\n');

                    if (sourceInfo[1] == targetInfo[1] && sourceInfo[2] == targetInfo[2] &&
                        sourceInfo[3] == targetInfo[3] && Price.Create(1) + data.Source.Fees == Price.Create(1) + data.Target.Fees)
                    {
                        // Do nothing
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (data.Source.IsOnline)
                {
                    if (!staff.IsAny(StaffPermissions.ManageSeatOrders))
                    {
                        return null;
                    }

                    if (data.Source.TotalPrice + data.Source.Fees != data.Source.TotalPrice)
                    {
                        return null;
                    }

                    double service;

                    if (double.TryParse(data.Source.NoteText.Split('\n')[4], out service) && service > 0)
                    {
                        return null;
                    }
                }
                else
                {
                    if (!staff.IsAny(StaffPermissions.Billing))
                    {
                        return null;
                    }
                }

                // An offline source can never be merged into an online target. This is checked
                // after the permission branches.
                if (data.Target.IsOnline && !data.Source.IsOnline)
                {
                    return null;
                }

                var now = Time.UtcNow;
                var items = data.Source.Items;
                var updatedItems = new List<OrderedItemData>();
                var itemLogs = new List<OrderedItemLog>();
                var mergeLog = data.Source.Table.Name + " -> " + data.Target.Table.Name;
                var totalPriceChange = new Price();

                // Only Available items move. Each clone is marked Moved, given the target's order
                // ID, and logged as Cancelled with the text "SourceName -> TargetName". Its Scale
                // times Price plus its own extra fee and discount is added to totalPriceChange.
                for (var i = 0; i < items.Length; i++)
                {
                    if (items[i].Available)
                    {
                        var it = IndexedCache<OrderedItemData>.GetClone(items[i].ID);
                        it.State |= OrderedItemStates.Moved;
                        it.LastStaffID = staff.ID;
                        it.OrderID = data.Target.ID;
                        it.LastUpdate = now;
                        totalPriceChange += it.Scale * it.Price + (it.ExtraFee + it.Discount);
                        updatedItems.Add(it);
                        itemLogs.Add(OrderedItemLog.Create(it, OrderedItemActions.Cancelled, mergeLog));
                    }
                }

                totalPriceChange ^= Configuration.DefaultCurrency;

                // If no item was available, null is returned before either order is cloned or
                // changed.
                if (updatedItems.Count == 0)
                {
                    return null;
                }

                var source = IndexedCache<OrderData>.GetClone(data.Source.ID);
                var target = IndexedCache<OrderData>.GetClone(data.Target.ID);

                // The source is left blank, cancelled and not open, with zero totals set below.
                source.State |= OrderStates.Blank | OrderStates.Cancelled | OrderStates.HasChange;
                source.State &= ~OrderStates.Open;

                // The target loses its Billed flag and its order-level extra fee and discount. In
                // C#, + binds tighter than ^, so the two totals are summed first and then combined
                // with the default currency.
                target.State = (target.State | OrderStates.HasChange) & ~OrderStates.Billed;
                target.ExtraFee = new AppliedFee();
                target.Discount = new AppliedFee();
                target.TotalPrice = target.TotalPrice + source.TotalPrice ^ Configuration.DefaultCurrency;
                // The checkout price is recomputed from the target together with the moved items.
                target.CheckoutPrice = HostHelper.GetOrderCheckoutPriceWith(target, updatedItems.ToArray()) ^ Configuration.DefaultCurrency;
                source.TotalPrice = Price.Create(0, Configuration.DefaultCurrency);
                source.CheckoutPrice = Price.Create(0, Configuration.DefaultCurrency);

                source.LastStaffID = target.LastStaffID = staff.ID;
                source.LastUpdate = target.LastUpdate = now;

                var instructions = new SyncInstruction[]
                {
                    new UpdateOrdersInstruction(source, target),
                    new AddOrderLogsInstruction(OrderLog.Create(source, OrderActions.Clear, mergeLog),
                        OrderLog.Create(source, OrderActions.Bill, null),
                        OrderLog.Create(target, OrderActions.Clear, mergeLog),
                        OrderLog.Create(source, OrderActions.AddItem, updatedItems.Count + " -> " + totalPriceChange),
                        OrderLog.Create(target, OrderActions.Unbill, updatedItems.Count + " -> " + totalPriceChange)),
                    new UpdateOrderedItemsInstruction(updatedItems.ToArray()),
                    new AddOrderedItemLogsInstruction(itemLogs)
                };

                // If queuing fails, only local clones were changed, so returning null leaves the
                // cache as it was.
                if (!Synchronizer.Queue(instructions))
                {
                    return null;
                }

                // The cache is updated only after the instructions are queued, and the same result
                // object is returned to the caller.
                var clone = OrderResultData.Create(source, target, updatedItems);

                DataHelper<OrderData>.Update(clone.Orders);
                DataHelper<OrderedItemData>.Update(clone.Items);
                HostHelper.StoreStates(source);
                HostHelper.PrintMoveRequest(Cache<ulong, StaffData>.Get(staff.ID), now, Cache<ulong, TableData>.Get(source.TableID),
                    Cache<ulong, TableData>.Get(target.TableID), clone.Items);

                return clone;
            }
        }
    }
}
