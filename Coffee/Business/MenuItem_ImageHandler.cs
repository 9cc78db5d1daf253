/*
 * Loads menu item images one at a time on a background thread fed by a queue shared by all menu
 * items. Both load methods enqueue a request and start a worker when the queue goes from empty to
 * one entry. The worker serves the head, records the outcome, calls the handler, removes the head,
 * and stops once the queue is empty. LoadImage then polls until its own request has a result.
 */
using System;

namespace Coffee.Business
{
	using System.Collections.Generic;
	using System.Threading;
	using Coffee.Common;
	using Coffee.Data;
	using Shark;
	using Shark.Components;

	partial class MenuItem
	{
		class MenuItemImageLoadingInfo
		{
			public MenuItemData ItemData;
			public OnSimpleResponseHandler<bool> Handler = null;
			/// <summary>
			/// -1 means still pending; the worker sets 1 for success and 0 for failure.
			/// </summary>
			public int Result = -1;

			public MenuItemImageLoadingInfo(MenuItem item)
			{
				ItemData = item.Data;
			}
		}
		
		static List<MenuItemImageLoadingInfo> MenuItemImageLoadingList = new List<MenuItemImageLoadingInfo>();
		
		static void MenuItemImageLoadingHandler()
		{
			while (true)
			{
				MenuItemImageLoadingInfo info;
				lock (MenuItemImageLoadingList)
				{
					// The head stays queued while being served, so an Add made meanwhile sees a
					// count above 1 and starts no second worker.
					info = MenuItemImageLoadingList[0];
				}

				info.Result = Services.Process("MenuItem.LoadImage", 
				    new ServiceRequestInfo<MenuItemData>(info.ItemData), false) ? 1 : 0;

				if (info.Handler != null)
					info.Handler(info.Result > 0);

				lock (MenuItemImageLoadingList)
				{
					MenuItemImageLoadingList.RemoveAt(0);

					// Removing and the empty check share one lock, so a request added after the
					// worker stops finds a count of 1 and starts a fresh worker.
					if (MenuItemImageLoadingList.Count == 0)
						break;
				}
			}
		}

		public bool LoadImage()
		{
			MenuItemImageLoadingInfo info = new MenuItemImageLoadingInfo(this);
			lock (MenuItemImageLoadingList)
			{
				MenuItemImageLoadingList.Add(info);
				if (MenuItemImageLoadingList.Count == 1)
				{
					Thread thread = new Thread(new ThreadStart(MenuItemImageLoadingHandler));
					thread.Start();
				}
			}

			while (info.Result < 0)
				Thread.Sleep(100);
			
			if (info.Result <= 0)
				return false;
			
			return true;
		}
		
		public void LoadImageASync(OnSimpleResponseHandler<bool> handler = null)
		{
			MenuItemImageLoadingInfo info = new MenuItemImageLoadingInfo(this) { Handler = handler };
			lock (MenuItemImageLoadingList)
			{
				MenuItemImageLoadingList.Add(info);
				if (MenuItemImageLoadingList.Count == 1)
				{
					Thread thread = new Thread(new ThreadStart(MenuItemImageLoadingHandler));
					thread.Start();
				}
			}
		}
		
		public bool ImageLoaded
		{
			get { return Services.Process("MenuItem.ImageLoaded", new ServiceRequestInfo<MenuItem>(this), false); }
		}

		public byte[] ImageData
		{
			get { return Services.Process<MenuItem, byte[]>("MenuItem.ImageData", new ServiceRequestInfo<MenuItem>(this), null); }
		}

		public DateTime LastImageUpdate
		{
			get { return Services.Process("MenuItem.LastImageUpdate", new ServiceRequestInfo<MenuItem>(this), GlobalSettings.BeginOfTime); }
		}

		public static DateTime LastestImageUpdate
		{
			get { return Services.Process("MenuItem.LastestImageUpdate", new ServiceRequestInfo<object>(null), GlobalSettings.BeginOfTime); }
		}
	}
}
