/*
 * LAN service handlers for staff images, finished order days, printing-group viewing, table locks,
 * joining the host and slave-mode readiness. Some run locally and forward their data to the host
 * through Client.Request under a request name; others run on the host and answer from host state,
 * the cache or data files. HostJoinHandler registers a joining client and hands it a token and the
 * server session ID.
 */
using System;
using System.IO;
using System.Net;
using System.Diagnostics;
using System.Security.Cryptography;
using Shark;
using Shark.Common;
using Shark.Networking;
using Shark.Components;
using Coffee.Data;
using Coffee.Common;
using Coffee.Printing;
using Coffee.Business;
using Coffee.Networking;
using Coffee.Synchronization;
using Coffee.Automations;

namespace Coffee.Services
{
	public class TableHasLockHandler : CoffePublicLanServiceHandler<Table, bool>
	{
		protected override bool Process(System.Net.IPEndPoint sender, Table data)
		{
			// True only when ClientHelper reports that every lock on the table is held.
			return ClientHelper.HasAllLocks(data);
		}
	}

	public class StaffViewPrintingGroupHandler : ServiceHandler<PrintingGroup, bool>
	{
		protected override bool Process(ServiceRequestInfo<PrintingGroup> info)
		{
			return Client.Request<PrintingGroup, bool>("Host.SetStaffViewingPrintingGroup", info.Data);
		}
	}

	public class HostSetStaffViewingPrintingGroupHandler : CoffeePrivateLanServiceHandler<PrintingGroup, bool>
	{
		protected override bool Process(Business.Staff staff, int clientID, PrintingGroup data)
		{
			return Host.RegisterViewingPrintingGroup(staff, data);
		}
	}

	public class StaffImageDataHandler : ServiceHandler<Business.Staff, byte[]>
	{
		protected override byte[] Process(ServiceRequestInfo<Business.Staff> info)
		{
			if(info.Data == null)
				return null;

			// The image is read from images/staff-<ID>.png under the data directory; a null staff
			// member or a missing file gives null.
			string imagesDir = Path.Combine(Shark.Common.GlobalSettings.DataDirectory, "images");
			string imagePath = Path.Combine(imagesDir, "staff-" + info.Data.ID + ".png");
			byte[] data;
			if(File.Exists(imagePath))
			{
				// The staff data lock is held during the read, so it does not overlap other code
				// that holds that lock.
				lock(DataHelper<StaffData>.Locker)
				{
					data = File.ReadAllBytes(imagePath);
				}
			}
			else
				return null;

			return data;
		}
	}

	public class OrderAllFinishedDaysHandler : ServiceHandler<object, DateTime[]>
	{
		protected override DateTime[] Process(ServiceRequestInfo<object> info)
		{
			return Client.Request<string, DateTime[]>("Host.GetAllFinishedDays", null, new DateTime[0]);
		}
	}

	public class HostGetAllFinishedDaysHandler : CoffeePrivateLanServiceHandler<string, DateTime[]>
	{
		protected override DateTime[] Process(Business.Staff staff, int client, string data)
		{
			// Staff with neither cashiering nor delivering permission get an empty array, not
			// null.
			if(!staff.IsAny(StaffPermissions.CASHIERING | StaffPermissions.DELIVERING))
				return new DateTime[0];
			
			return HostHelper.GetFinishedOrderDays();
		}
	}

	public class MenuItemLastestImageUpdateHandler : ServiceHandler<object, DateTime>
	{
		protected override DateTime Process(ServiceRequestInfo<object> info)
		{
			// When no menu item image time has been recorded, BeginOfTime is returned.
			return Cache<string, DateTime>.Get("menu-item-image-lastest-ctime", Coffee.Common.GlobalSettings.BeginOfTime);
		}
	}

	public class HostJoinHandler : CoffePublicLanServiceHandler<int, HostJoinResult>
	{
		protected override HostJoinResult Process(System.Net.IPEndPoint sender, int communicationPort)
		{
			// Only a running host accepts joins; a refusal is a null result.
			if(!Host.Started)
				return null;
			
			// Only the address comes from the sender; the port is the one the client reported, so
			// a request from host A on any source port with port 9000 registers A:9000.
			IPEndPoint joinEP = new IPEndPoint(sender.Address, communicationPort);
			// The token and session ID are returned only if AddClient accepts the new client.
			int token = Host.NextSlaveToken;
			if(Host.AddClient(token, joinEP))
				return new HostJoinResult(token, Server.SessionID);

			return null;
		}
	}
	
	public class ServerIsSlaveModeReadyHandler : ServiceHandler<string, bool>
	{
		protected override bool Process(ServiceRequestInfo<string> info)
		{
			return Server.IsSlaveModeReady;
		}
	}
}
