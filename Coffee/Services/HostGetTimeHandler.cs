/*
 * Replies to a LAN time request with the shared clock's Time.UtcNow, ignoring the request string
 * and the sender.
 */
using System;
using System.Net;

using Shark;
using Shark.Components;

using Coffee.Data;
using Coffee.Common;
using Coffee.Networking;
using Coffee.Business;

namespace Coffee.Services
{
	public class HostGetTimeHandler : CoffePublicLanServiceHandler<string, DateTime>
	{
		protected override DateTime Process (IPEndPoint sender, string data)
		{
			return Time.UtcNow;
		}
	}
}
