/*
 * Returns the bytes of bill-header.jpg from the templates folder under the data directory, or null
 * when that file is absent; the request string is ignored.
 */
using System.IO;
using System.Net;

using Shark;
using Shark.Components;

using Coffee.Data;
using Coffee.Common;
using Coffee.Networking;
using Coffee.Business;

namespace Coffee.Services
{
	public class HostGetBillHeaderHandler : CoffePublicLanServiceHandler<string, byte[]>
	{
		protected override byte [] Process (IPEndPoint sender, string data)
		{
			string templates = Path.Combine (Shark.Common.GlobalSettings.DataDirectory, "templates");

			string classic = Path.Combine(templates, "bill-header.jpg");

			if (File.Exists(classic))
				return File.ReadAllBytes(classic);

			return null;
		}
	}
}
