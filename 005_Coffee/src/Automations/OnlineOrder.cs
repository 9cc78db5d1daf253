using System;
using System.Collections.Generic;
using Shark.Components;
using Coffee.Common;
using Coffee.Data;
using Coffee.Business;

namespace Coffee.Automations
{
	public class OnlineOrder : Shark.Common.SingleThreadedWorker, IAutomation
	{
		private int QueuedCount;
		private StaffData Staff;
		private DateTime LastTableUpdate = GlobalSettings.BeginOfTime;
		private DateTime LastStaffUpdate = GlobalSettings.BeginOfTime;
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

		public static bool RemoveInformation(ulong orderID)
		{
			if(Cache<string, DateTime>.Remove("online-" + orderID))
			{
				Cache<string, DateTime>.Save(false);
				return true;
			}

			return false;
		}

		#region IAutomation implementation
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
