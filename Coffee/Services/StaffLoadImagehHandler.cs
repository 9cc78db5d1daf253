/*
 * Makes sure a staff member's image exists as images/staff-ID.png under the data directory,
 * downloading it when the file is missing or its stored timestamp is older than the record's
 * LastUpdate. It asks the server when logged in and the host otherwise, then records the
 * timestamps in the DateTime cache. It returns false for null input, a null or empty reply or an
 * IOException.
 */
using System;
using System.IO;
using Shark.Common;
using Shark.Components;
using Shark.Networking;
using Coffee.Common;
using Coffee.Networking;
using Coffee.Data;
using Coffee.Business;

namespace Coffee.Services
{
	public class StaffLoadImagehHandler : ServiceHandler<StaffData, bool>
	{
		protected override bool Process(ServiceRequestInfo<StaffData> info)
		{
			if (info.Data == null)
				return false;

			var directory	= Path.Combine(Shark.Common.GlobalSettings.DataDirectory, "images");
			var file		= Path.Combine(directory, "staff-" + info.Data.ID + ".png");

			if (!File.Exists(file) || Cache<string, DateTime>.Get("staff-image-ctime-" + info.Data.ID, Coffee.Common.GlobalSettings.BeginOfTime) < info.Data.LastUpdate)
			{
				try
				{
					if (!Directory.Exists(directory))
						Directory.CreateDirectory(directory);

					var result	= default(byte[]);

					if (Server.LoggedIn)
						result	= Server.Request("Coffee.GetStaffImage", info.Data.ID, new byte[0]);
					else
						result	= Communicator.Request<byte[]>(Client.HostAddress, "Host.GetStaffImage", info.Data.ID, new byte[0]);

					if (result == null || result.Length == 0)
						return false;

					lock (DataHelper<StaffData>.Locker)
						File.WriteAllBytes(file, result);

					// Storing LastUpdate as the image time makes the next call find the file
					// current and return true without fetching.
					Cache<string, DateTime>.Set("staff-image-ctime-" + info.Data.ID, info.Data.LastUpdate);
					Cache<string, DateTime>.Set("staff-image-lastest-ctime", Time.UtcNow);
					Cache<string, DateTime>.Save(false);

					return true;
				}
				catch (IOException)
				{
					return false;
				}
			}

			return true;
		}
	}
}
