/*
 * Removes a LAN client from the host by ID. An unknown ID counts as already gone and gives true;
 * otherwise the result of Host.RemoveClient is returned.
 */
using System.Net;
using Shark.Common;
using Shark.Components;
using Coffee.Networking;

namespace Coffee.Services
{
    public class HostLeaveHandler : CoffePublicLanServiceHandler<int, bool>
    {
        protected override bool Process(IPEndPoint sender, int id)
        {
            if (!Host.HasClient(id))
                return true;

            return Host.RemoveClient(id);
        }
    }
}
