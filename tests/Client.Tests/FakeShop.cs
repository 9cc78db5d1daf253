/*
 * Stores test records in static dictionaries and registers handlers under service names, so the
 * Coffee facade's lookups (Table.Get, Order.Get, OrderedItem.Get, Staff.Get) are answered from
 * these records instead of a shop. A test calls Clear, then the Add methods and LogIn. Each of
 * these writes a record, then reads it back through the facade, which reaches the matching handler
 * below. The handlers and FakeShop share Store<T>.ById, States and CurrentStaffID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Coffee.Business;
using Coffee.Data;
using Shark;
using Shark.Components;

namespace Client.Tests
{
    /// <summary>Records by ID, per data type.</summary>
    static class Store<T>
    {
        /// <summary>
        /// A static field of a generic class is separate for each type argument, so
        /// Store&lt;OrderData&gt; and Store&lt;TableData&gt; each hold their own dictionary.
        /// </summary>
        public static readonly Dictionary<ulong, T> ById = new Dictionary<ulong, T>();
    }

    /// <summary>
    /// Answers the services the Coffee facade reads its objects through (the host's part) from
    /// records held here, so the client's screen logic runs without a shop.
    /// </summary>
    static class FakeShop
    {
        public static readonly Dictionary<ulong, OrderedItemStates> States = new Dictionary<ulong, OrderedItemStates>();
        public static ulong CurrentStaffID;
        public static readonly DateTime T0 = new DateTime(2024, 5, 1, 9, 0, 0);

        /// <summary>
        /// This runs before the first use of any FakeShop member, so the handlers are registered
        /// before the Add methods call the facade. "Data.Get" is registered once for each of four
        /// data types.
        /// </summary>
        static FakeShop()
        {
            Services.Register("Data.Get", typeof(DataGet<Order, OrderData>));
            Services.Register("Data.Get", typeof(DataGet<OrderedItem, OrderedItemData>));
            Services.Register("Data.Get", typeof(DataGet<Table, TableData>));
            Services.Register("Data.Get", typeof(DataGet<Staff, StaffData>));
            Services.Register("Data.All", typeof(DataAll<Order, OrderData>));
            Services.Register("Order.Items", typeof(OrderItems));
            Services.Register("Table.Order", typeof(TableOrder));
            Services.Register("OrderedItem.GetState", typeof(ItemState));
            Services.Register("Staff.Current", typeof(CurrentStaff));
        }

        /// <summary>
        /// Empties the records and logs the staff out. The handler registrations stay.
        /// </summary>
        public static void Clear()
        {
            Store<OrderData>.ById.Clear();
            Store<OrderedItemData>.ById.Clear();
            Store<TableData>.ById.Clear();
            Store<StaffData>.ById.Clear();
            States.Clear();
            CurrentStaffID = 0;
        }

        public static Table AddTable(ulong id, string name)
        {
            // The record is stored first, because Table.Get reads it back through the Data.Get
            // handler.
            Store<TableData>.ById[id] = TableData.Create(id, name, 0, TableStates.Serving, T0, T0);
            return Table.Get(id);
        }

        public static Order AddOrder(ulong id, ulong tableID)
        {
            Store<OrderData>.ById[id] = OrderData.Create(id, tableID, OrderStates.Serving, new AppliedFee[0], null, null, 1, 1, string.Empty,
                Price.Create(0, null), Price.Create(0, null), T0, T0);
            return Order.Get(id);
        }

        /// <summary>An item of an order, created at minute <paramref name="minute"/> after T0.</summary>
        public static OrderedItem AddItem(ulong id, ulong orderID, ulong menuItemID, int minute, OrderedItemStates state = OrderedItemStates.Ordered,
            AppliedFee discount = null, string note = "")
        {
            // For example, minute 5 gives T0 plus five minutes. This is used as both the creation
            // and the update time, so tests can order items by the minute they pass.
            DateTime t = T0.AddMinutes(minute);
            Store<OrderedItemData>.ById[id] = OrderedItemData.Create(id, orderID, menuItemID, "Item " + menuItemID, 1, Price.Create(10, null), 1, 1,
                state, new AppliedFee[0], AppliedFee.Create(0), discount ?? AppliedFee.Create(0), note, t, t);
            // ItemState answers from States, not from the record, so a test can change an item's
            // reported state here without rebuilding its data.
            States[id] = state;
            return OrderedItem.Get(id);
        }

        public static Staff LogIn(StaffPermissions permissions)
        {
            Store<StaffData>.ById[7] = StaffData.Create(7, "Lan", "1234", permissions, T0, T0);
            // CurrentStaff treats 0 as logged out, and Clear sets it back to 0.
            CurrentStaffID = 7;
            return Staff.Get(7);
        }
    }

    class DataGet<D, T> : ServiceHandler<D, T> where D : BusinessData<D, T>, new() where T : class, IIndexedData, ITimeBasedData
    {
        protected override T Process(ServiceRequestInfo<D> info)
        {
            T data;
            // Returns null when the request has no data or no record has that ID.
            return info.Data != null && Store<T>.ById.TryGetValue(info.Data.ID, out data) ? data : null;
        }
    }

    class DataAll<D, T> : ServiceHandler<D, ulong[]> where D : BusinessData<D, T>, new() where T : IIndexedData, ITimeBasedData
    {
        protected override ulong[] Process(ServiceRequestInfo<D> info) { return Store<T>.ById.Keys.ToArray(); }
    }

    class OrderItems : ServiceHandler<Order, OrderedItem[]>
    {
        protected override OrderedItem[] Process(ServiceRequestInfo<Order> info)
        {
            // Picks the items whose OrderID matches and returns them through the facade. The array
            // is empty when none match.
            return Store<OrderedItemData>.ById.Values.Where(d => d.OrderID == info.Data.ID).Select(d => OrderedItem.Get(d.ID)).ToArray();
        }
    }

    class TableOrder : ServiceHandler<Table, ulong>
    {
        protected override ulong Process(ServiceRequestInfo<Table> info)
        {
            // Gives the first order on the table, or 0 when there is none, since FirstOrDefault of
            // ulong is 0.
            return Store<OrderData>.ById.Values.Where(o => o.TableID == info.Data.ID).Select(o => o.ID).FirstOrDefault();
        }
    }

    class ItemState : ServiceHandler<ulong, OrderedItemStates>
    {
        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an ID that AddItem never stored.
        /// </summary>
        protected override OrderedItemStates Process(ServiceRequestInfo<ulong> info) { return FakeShop.States[info.Data]; }
    }

    class CurrentStaff : ServiceHandler<string, Staff>
    {
        protected override Staff Process(ServiceRequestInfo<string> info) { return FakeShop.CurrentStaffID == 0 ? null : Staff.Get(FakeShop.CurrentStaffID); }
    }
}
