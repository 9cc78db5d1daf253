/*
 * Serves a staff member's PNG image from the images folder under the data directory, or null when
 * no such file exists.
 */
using System.IO;
using System.Net;
using System.Threading;

using Shark;
using Shark.Components;

using Coffee.Data;
using Coffee.Common;
using Coffee.Networking;
using Coffee.Business;

namespace Coffee.Services
{
	public class HostGetStaffImageHandler : CoffePublicLanServiceHandler<ulong, byte[]>
	{
		protected override byte [] Process (IPEndPoint sender, ulong id)
		{
			string file = Path.Combine (Shark.Common.GlobalSettings.DataDirectory, Path.Combine ("images", "staff-" + id + ".png"));

			Staff s = Staff.Get (id);

			if (s != null && s.LastImageUpdate < s.LastUpdate)
			{
				// When the staff record is newer than its image, the handler waits a fixed 30
				// seconds (thirty 1 s sleeps) before reading, whatever happens meanwhile.
				int w = 0;
				while (w++ < 30)
					Thread.Sleep (1000);
			}

			if (!File.Exists(file))
				return null;

			lock (DataHelper<StaffData>.Locker)
			return File.ReadAllBytes(file);
		}
	}
}
