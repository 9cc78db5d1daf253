/*
 * Creates a new order for a table on the host. Under five data locks it checks the request, builds
 * the order and its items, and prices them in the default currency. It then queues the changes
 * with the synchronizer and only after that updates local data, prints and refreshes the note
 * cache. Every failed step returns null.
 */
using System.Collections.Generic;
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using Coffee.Synchronization;
using Shark.Components;

namespace Coffee.Services
{
  /// <summary>
  /// Host side of "Host.CreateOrder": the first items ordered on a free table create its order.
  /// </summary>
  public class HostCreateOrderHandler : CoffeePrivateLanServiceHandler<OrderCreateData, OrderResultData>
  {
    protected override OrderResultData Process(Staff staff, int client, OrderCreateData data)
    {
      // Nothing is locked or created until the synchronizer is ready.
      if (!Synchronizer.Ready)
        return null;

      // All five lockers stay held until the method returns, so validation, queuing and the local
      // updates run as one step.
      lock (DataHelper<MenuItemData>.Locker)
      lock (DataHelper<TableData>.Locker)
      lock (DataHelper<OrderData>.Locker)
      lock (DataHelper<OrderedItemData>.Locker)
      lock (DataHelper<StaffData>.Locker)
      {
        // The client must hold the lock of the free table and may edit orders.
        if (!data.IsValid || data.Items == null || !client.HasLocks(data.Table) || !staff.IsAny(StaffPermissions.EditOrder))
          return null;

        // One UTC timestamp is shared by the order, its items and the fee lookup.
        var time = Time.UtcNow;
        // The new order takes the table-based fees in force at the shop's local time.
        var order = OrderData.Create(DataHelper<OrderData>.UniqueID, data.Table.ID, HostHelper.GetApplyingFeesAt(time.AddHours(Configuration.Data.TimeZoneOffset), FeeTypes.TableBased),
          null, null, staff.ID, null, time);

        var itemList = new List<OrderedItemData>();
        var itemLogs = new List<OrderedItemLog>();
        var usedNoteTexts = new List<string>();
        // CreateItems fills the three lists, and its return value becomes the order's total price.
        var added = HostAddOrderedItemsHandler.CreateItems(order, data.Items, staff, time, itemList, itemLogs, usedNoteTexts);
        // With no created items nothing is queued, so an empty order is never stored.
        if (itemList.Count == 0)
          return null;

        order.TotalPrice = added ^ Configuration.DefaultCurrency;
        order.CheckoutPrice = HostHelper.GetOrderCheckoutPrice(order, itemList.ToArray()) ^ Configuration.DefaultCurrency;

        // The four instructions are queued together; if Queue refuses them, null is returned
        // before any local data is touched or printed.
        if (!Synchronizer.Queue(
          new CreateOrderInstruction(order),
          new AddOrderLogsInstruction(OrderLog.Create(order, OrderActions.Create, itemList.Count + " -> " + order.CheckoutPrice)),
          new CreateOrderedItemsInstruction(itemList.ToArray()),
          new AddOrderedItemLogsInstruction(itemLogs)))
          return null;

        // Local caches are updated only after queuing succeeded, from the same order and items
        // that were queued.
        var result = OrderResultData.Create(order, itemList);
        DataHelper<OrderData>.Update(result.Orders);
        DataHelper<OrderedItemData>.Update(result.Items);
        HostHelper.PrintRequest(order, result.Items, false);
        // The note cache is refreshed only when the items used note texts.
        if (usedNoteTexts.Count > 0) HostUpdateOrderedItemNotesHandler.UpdateNoteCacheASync(usedNoteTexts.ToArray());

        return result;
      }
    }
  }
}
