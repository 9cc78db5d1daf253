/*
 * Wraps a TableData record as a dining table and links it to the order served there. Order is
 * resolved from an ID cached by the internal Get overload or else from a "Table.Order" call. The
 * free and serving flags, the display name and all order moves, merges, splits and additions start
 * from it. Locking goes through batch "Table.Lock" and "Table.Unlock" requests, and the
 * single-table methods wrap this in a one-element array.
 */
using System;

namespace Coffee.Business
{
	using System.Runtime.Serialization;
	using System.Text.RegularExpressions;
	using ProtoBuf;
	using Shark;
	using Shark.Components;
	using Coffee.Common;
	using Coffee.Data;

	[ProtoContract]
	[DataContract]
	public class Table : BusinessData<Table, TableData>
	{
		[ProtoMember(1), DataMember]
		public override ulong ID
		{
			get;
			protected set;
		}

		[ProtoMember(2), DataMember]
		ulong OrderID { get; set; }

		internal static Table Get(ulong id, ulong orderID)
		{
			Table table = Get(id);
			
			if (table == null)
				return null;
			// Sets the cached order ID on the object Get returned, so later Order reads skip the
			// service call.
			table.OrderID = orderID;
			return table;
		}

		protected override TableData DefaultData
		{
			get { return TableData.Create(0, string.Empty, 0, 0, GlobalSettings.BeginOfTime, GlobalSettings.BeginOfTime); }
		}
		
		public bool IsFree
		{
			get { return Order == null; }
		}

		public bool IsServing
		{
			get { return Order != null; }
		}

		public bool IsLocked
		{
			get { return Locker != null; }
		}

		public bool IsDeleted
		{
			get
			{ 
				// Data is tested first so a missing record counts as deleted instead of failing on
				// State.
				return Data == null || (State&TableStates.Deleted) == TableStates.Deleted; 
			}
		}

		public bool IsLockedByCurrentClient
		{
			get { return Services.Process<Table, bool>("Table.IsLockedByCurrentClient", new ServiceRequestInfo<Table>(this), false); }
		}
		
		public TableStates State
		{
			get { return Data.State; }
		}

		public Order Order
		{
			get
			{
				// Each read may cost a service call and an Order.Get lookup, so callers such as
				// MoveOrderTo copy it into a local once.
				ulong orderID = OrderID != 0 ? OrderID : Call<ulong>("Table.Order", 0);
				return Order.Get(orderID);
			}
		}

		public string Name
		{
			get { return Data.Name; }
		}

		public string DisplayName
		{
			get
			{
				Order order = Order;

				if (order == null)
					return Name;

				if (!order.IsOnline)
					return Name;

				DateTime dt = order.ReservationDate;
				// For address "12 Oak Road, North Town", distance 3 and a reservation at 18:30
				// today, the digits are stripped and the ends trimmed. The text is then cut at the
				// first comma to "Oak Road" and reduced to initials "OR", giving 18:30, OR and 3km
				// on three lines. A reservation on another day shows its date as dd/MM instead.
				var address = Regex.Replace(order.DeliveryAddress, "([0-9])","");
				address = address.Trim(',', ' ');
				address = address.Split(new string[] {","}, StringSplitOptions.None)[0];
				var streetWord = address.Split(new string[] {" "}, StringSplitOptions.RemoveEmptyEntries);
				for(int i=0; i< streetWord.Length; i++)
				{
					streetWord[i]= streetWord[i].Substring(0, 1);
				}
				
				return (Shop.Now.Date != dt.Date ? dt.ToString("dd/MM") : dt.ToString("HH:mm")) + "\n" + string.Join("", streetWord)+"\n"+order.DeliveryDistance+"km";
			}
		}

		public bool IsOnline
		{
			get
			{
				TableGroup group = Group;
				return group != null && group.IsOnlineOnly;
			}
		}

		public string Locker
		{
			get { return Data.Locker; }
		}
		
		public TableGroup Group
		{
			get { return TableGroup.Get(Data.GroupID); }
		}

		public bool Lock()
		{
			return Lock(new Table[] { this });
		}

		public void LockASync(OnSimpleResponseHandler<bool> handler = null)
		{
			LockASync(handler, new Table[] { this });
		}

		public bool Unlock()
		{
			return Unlock(new Table[] { this });
		}

		public void UnlockASync(OnSimpleResponseHandler<bool> handler = null)
		{
			UnlockASync(handler, new Table[] { this });
		}

		public static bool Lock(params Table[] tables)
		{
			return Services.Process("Table.Lock", new ServiceRequestInfo<Table[]>(tables), false);
		}

		public static void LockASync(OnSimpleResponseHandler<bool> handler, params Table[] tables)
		{
			Services.ProcessASync("Table.Lock", new ServiceRequestInfo<Table[]>(tables), false, handler);
		}

		public static void LockASync(params Table[] tables)
		{
			// The cast gives the null handler a type so the call binds to the handler-taking
			// ProcessASync.
			Services.ProcessASync("Table.Lock", new ServiceRequestInfo<Table[]>(tables), false, (OnSimpleResponseHandler<bool>)null);
		}

		public static bool Unlock(params Table[] tables)
		{
			return Services.Process("Table.Unlock", new ServiceRequestInfo<Table[]>(tables), false);
		}

		public static void UnlockASync(OnSimpleResponseHandler<bool> handler, params Table[] tables)
		{
			Services.ProcessASync("Table.Unlock", new ServiceRequestInfo<Table[]>(tables), false, handler);
		}

		public static void UnlockASync(params Table[] tables)
		{
			Services.ProcessASync("Table.Unlock", new ServiceRequestInfo<Table[]>(tables), false, (OnSimpleResponseHandler<bool>)null);
		}

		public bool MoveOrderTo(Table target)
		{
			Order order = Order;
			return order != null && order.MoveTo(target);
		}

		public void MoveOrderToASync(Table target, OnSimpleResponseHandler<bool> handler = null)
		{
			Order order = Order;
			if (order != null)
				order.MoveToASync(target, handler);
			else
			{
				// With no order to move, the handler gets false at once on the caller's thread.
				if (handler != null)
					handler(false);
			}
		}

		public bool MergeOrderTo(Table table)
		{
			Order order = Order;
			Order targetOrder = table.Order;
			// Both tables must have an order; the target's order is looked up even when this table
			// has none.
			return order != null && targetOrder != null && order.MergeTo(targetOrder);
		}

		public void MergeOrderToASync(Table table, OnSimpleResponseHandler<bool> handler = null)
		{
			Order order = Order;
			Order targetOrder = table.Order;
			if (order != null && targetOrder != null)
				order.MergeToASync(targetOrder, handler);
			else
			{
				if (handler != null)
					handler(false);
			}
		}

		public bool SplitOrderTo(Table target, OrderedItem[] items)
		{
			Order order = Order;
			return order != null && order.SplitTo(target, items);
		}

		public void SplitOrderToASync(Table target, OrderedItem[] items, OnSimpleResponseHandler<bool> handler = null)
		{
			Order order = Order;
			if (order != null)
				order.SplitToASync(target, items, handler);
			else
			{
				if (handler != null)
					handler(false);
			}
		}

		public bool AddItems(OrderingItem[] items)
		{
			// With no order yet, "Order.Create" is sent with this table and the items; otherwise
			// Order is read again and the items are added to it.
			if (Order == null)
				return Services.Process("Order.Create", new ServiceRequestInfo<object[]>(new object[] { this, items }), false);
			return Order.AddItems(items);
		}

		public void AddItemsASync(OrderingItem[] items, OnSimpleResponseHandler<bool> handler = null)
		{
			if (Order == null)
				Services.ProcessASync("Order.Create", new ServiceRequestInfo<object[]>(new object[] { this, items }), false, handler);
			else
				Order.AddItemsASync(items, handler);
		}

		public Table()
		{

		}
	}
}
