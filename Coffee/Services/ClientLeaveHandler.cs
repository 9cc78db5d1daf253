/*
 * Handles a LAN notice that a host is leaving: if the sender is the host this client uses, that
 * host address is cleared.
 */
using System;
using System.Net.Sockets;
using System.Net;

using Shark;
using Shark.Common;
using Shark.Networking;
using Shark.Components;

using Coffee.Data;
using Coffee.Common;
using Coffee.Business;
using Coffee.Networking;

namespace Coffee.Services
{
	public class ClientLeaveHandler : CoffePublicLanServiceHandler<Int32, Boolean>
	{
		/// <summary>
		/// Compares the sender's IP address as a string with the port carried in the request, not
		/// the sender's own port; a mismatch leaves HostAddress unchanged.
		/// </summary>
		protected override Boolean Process (IPEndPoint sender, Int32 hostPort)
		{
			// Check which host client is leaving
			if (Client.HostAddress != null && Client.HostAddress.Address.ToString() == sender.Address.ToString() && Client.HostAddress.Port == hostPort)
			{
				// Remove current host
				Client.HostAddress = null;
			}

			// Always accept client's request
			return true;
		}
	}
}
