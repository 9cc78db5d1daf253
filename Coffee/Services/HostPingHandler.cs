/*
 * Keeps a LAN client's credential alive. The client is looked up by the sender's address with the
 * integer data as port, and renewed only while the host is started.
 */
using System.Net;
using Shark.Components;
using Coffee.Networking;
using Coffee.Business;

namespace Coffee.Services
{
    public class HostPingHandler : CoffePublicLanServiceHandler<int, bool>
    {
        protected override bool Process(IPEndPoint sender, int data)
        {
            Staff staff;

            if (Host.Started && Host.HasClient(new IPEndPoint(sender.Address, data), out staff))
            {
                Host.RenewCredential(staff);

                return true;
            }

            // Reached when the host is stopped or no client matches that address and port.
            return false;
        }
    }
}
