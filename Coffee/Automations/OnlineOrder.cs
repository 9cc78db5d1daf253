/*
 * Pulls online orders from the central server on a background worker, turns them into local orders
 * on table 0, and keeps a cancel deadline for each one in the string-keyed date cache under
 * "online-" plus the order ID. Each WorkOnce pass waits, asks the server for the orders since the
 * last usable reply, and builds the order and item records under the order and item data locks. It
 * queues those records for synchronization and only then updates local data, stores the deadline,
 * prints the slip and raises an alert. IsCancelable reads that deadline and RemoveInformation
 * deletes it; the host checkout handler calls RemoveInformation after an order is cashiered.
 */
using System;
using System.Collections.Generic;
using Shark.Components;
using System.Threading;
using Coffee.Common;
using Coffee.Data;
using Coffee.Business;
using Coffee.Networking;
using Coffee.Synchronization;

namespace Coffee.Automations
{
	public class OnlineOrder : Shark.Common.SingleThreadedWorker, IAutomation
	{
		private int QueuedCount;
		/// <summary>
		/// Staff member credited as creator and last editor of every online order created here;
		/// chosen again only when the staff data changes.
		/// </summary>
		private StaffData Staff;
		private DateTime LastTableUpdate = GlobalSettings.BeginOfTime;
		private DateTime LastStaffUpdate = GlobalSettings.BeginOfTime;
		/// <summary>
		/// Start of the window sent to the server; it begins at BeginOfTime, so the first poll asks
		/// for everything queued since then.
		/// </summary>
		private DateTime LastOrderUpdate = GlobalSettings.BeginOfTime;
		private List<ulong> Tables = new List<ulong>();

		private static DateTime StringToDate(string date)
		{
			string[] parts = date.Split(new string[] { "/", " ", ":" }, StringSplitOptions.None);
			return new DateTime(int.Parse(parts[2]), int.Parse(parts[1]), int.Parse(parts[0]), int.Parse(parts[3]), int.Parse(parts[4]), 0);
		}

		public static bool IsCancelable(Order order)
		{
			if(order == null)
				return false;

			return IsCancelable(order.ID);
		}

		public static bool IsCancelable(OrderData order)
		{
			if(order == null)
				return false;

			return IsCancelable(order.ID);
		}

		/// <summary>
		/// Reads the stored deadline with now as the default, so an order with no entry gives now
		/// &gt; now, which is false. An order stored with a CancelablePeriod of 120 stays
		/// cancelable until 120 seconds after the poll that created it.
		/// </summary>
		public static bool IsCancelable(ulong orderID)
		{
			DateTime now = Time.UtcNow;
			return Cache<string, DateTime>.Get("online-" + orderID, now) > now;
		}

		public static bool RemoveInformation(Order order)
		{
			if(order == null)
				return false;

			return RemoveInformation(order.ID);
		}

		public static bool RemoveInformation(OrderData order)
		{
			if(order == null)
				return false;

			return RemoveInformation(order.ID);
		}

		/// <summary>
		/// Saves the cache only when an entry was actually removed, and returns false for an ID
		/// that has no deadline.
		/// </summary>
		public static bool RemoveInformation(ulong orderID)
		{
			if(Cache<string, DateTime>.Remove("online-" + orderID))
			{
				Cache<string, DateTime>.Save(false);
				return true;
			}

			return false;
		}

		/// <summary>
		/// While this device hosts, polls the central server for the online orders queued since the
		/// last poll and creates each as an online order on table 0, with the customer's details
		/// as the note lines (name, telephone, address, delivery time, distance), then prints its
		/// slip.
		/// </summary>
		protected override void WorkOnce()
		{
			// Every pass starts with a five-second pause, including the passes that return early
			// below, which spaces out the server polls.
			Thread.Sleep(5000);
			// Only a running host with a ready synchronizer creates orders; otherwise
			// LastOrderUpdate stays as it is.
			if(!Host.Started || !Synchronizer.Ready)
				return;

			DateTime now = Time.UtcNow;
			OnlineOrdersData online = Server.Request<DateTime, OnlineOrdersData>("Coffee.GetOnlineOrders", LastOrderUpdate, null);
			if(online == null || online.Orders == null)
				return;
			// Moved forward only after a usable reply, so after a null reply the next poll asks
			// from the same point. The new start is the time taken before the request was sent.
			LastOrderUpdate = now;

			// The orders are credited to the first staff member who may take online orders.
			if(LastStaffUpdate < DataHelper<StaffData>.LastUpdate || Staff == null)
			{
				LastStaffUpdate = DataHelper<StaffData>.LastUpdate;
				// Takes the first cached staff member whose permissions include the Online bit;
				// with none, Staff stays null and staffID below is 0.
				Staff = Array.Find(Cache<ulong, StaffData>.Values, s => (s.Permissions & StaffPermissions.Online) > 0);
			}
			ulong staffID = Staff == null ? 0UL : Staff.ID;

			for(int i = 0; i < online.Orders.Length; i++)
			{
				OnlineOrderData received = online.Orders[i];
				// The order lock is taken before the item lock, the same nesting the host handlers
				// use, so this thread and those handlers never hold them in opposite order.
				lock(DataHelper<OrderData>.Locker)
				lock(DataHelper<OrderedItemData>.Locker)
				{
					// The new order gets a fresh local ID, table 0 and the Serving, Online and
					// Waiting flags. A delivery fee becomes an AppliedFee only when the server
					// sent one. The note has five lines, and the delivery time is shifted by
					// TimeZoneOffset hours: 10:30 UTC with an offset of 7 prints as 17:30.
					OrderData order = OrderData.Create(DataHelper<OrderData>.UniqueID, 0UL, OrderStates.Serving | OrderStates.Online | OrderStates.Waiting,
						new AppliedFee[0], received.DeliveryFee == null ? null : AppliedFee.Create(Language.Get("print-label-order-fees"), received.DeliveryFee), null, staffID, staffID,
						String.Join("\n", received.ContactName, received.ContactNumber, received.DeliveryAddress,
							received.DeliveryTime.AddHours(Configuration.Data.TimeZoneOffset).ToString("dd/MM/yyyy HH:mm"), received.Distance.ToString()),
						null, null, now, now);

					List<OrderedItemData> items = new List<OrderedItemData>();
					List<OrderedItemLog> itemLogs = new List<OrderedItemLog>();
					Price total = Price.Create(0, Configuration.DefaultCurrency);
					// A null item array counts as empty, which gives an order with no items and a
					// zero total.
					foreach(OrderedItemData item in received.Items ?? new OrderedItemData[0])
					{
						// Each item gets its own local ID and is tied to the new order; it keeps
						// the server's menu item, name, scale, price, fees and note and is marked
						// Ordered and Online.
						OrderedItemData created = OrderedItemData.Create(DataHelper<OrderedItemData>.UniqueID, order.ID, item.MenuItemID, item.Name, item.Scale, item.Price,
							staffID, staffID, OrderedItemStates.Ordered | OrderedItemStates.Online, item.Fees, item.ExtraFee, item.Discount, item.NoteText, now, now);
						items.Add(created);
						itemLogs.Add(OrderedItemLog.Create(created, OrderedItemActions.Create, null));
						// A scale of 2 at a price of 3.00 with an extra fee of 0.50 and a discount
						// of 0 adds 2 × 3.00 + (0.50 + 0) = 6.50.
						total += created.Scale * created.Price + (created.ExtraFee + created.Discount);
					}
					order.TotalPrice = total ^ Configuration.DefaultCurrency;
					order.CheckoutPrice = HostHelper.GetOrderCheckoutPrice(order, items.ToArray()) ^ Configuration.DefaultCurrency;

					// The order, its creation log, its items and the item logs are queued as one
					// call. If queueing fails, nothing is stored, cached or printed for this order
					// and the loop moves on.
					if(!Synchronizer.Queue(
						new CreateOrderInstruction(order),
						new AddOrderLogsInstruction(OrderLog.Create(order, OrderActions.Create, items.Count + " -> " + order.CheckoutPrice)),
						new CreateOrderedItemsInstruction(items.ToArray()),
						new AddOrderedItemLogsInstruction(itemLogs)))
						continue;

					DataHelper<OrderData>.Update(order);
					DataHelper<OrderedItemData>.Update(items.ToArray());
					// The cancel deadline is the poll time plus the server's CancelablePeriod in
					// seconds, and the cache is saved right away.
					Cache<string, DateTime>.Set("online-" + order.ID, now.AddSeconds(online.CancelablePeriod));
					Cache<string, DateTime>.Save(false);
					QueuedCount++;
					HostHelper.PrintOnlineOrder(order, items.ToArray());
					Shop.Alert(Language.Get("alert-online-order"));
				}
			}
		}

		#region IAutomation implementation
		/// <summary>
		/// The explicit IAutomation members forward to the Shark worker base class.
		/// </summary>
		void IAutomation.Start()
		{
			base.Start();
		}

		void IAutomation.Stop()
		{
			base.Stop();
		}

		bool IAutomation.IsRunning
		{
			get { return base.IsRunning; }
		}
		#endregion
	}
}
