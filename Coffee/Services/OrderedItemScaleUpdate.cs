/*
 * Reads a weighing scale value. The client handler asks the host, and the host handler forwards
 * the request to its own communicator and returns the decimal it receives.
 */
using System;
using System.Net;
using Coffee.Common;
using Coffee.Data;
using Coffee.Business;
using Coffee.Synchronization;
using Coffee.Networking;
using Shark.Networking;
using Shark.Components;

namespace Coffee.Services
{
	public class OrderedItemScaleHandler : ServiceHandler<String, Decimal>
	{
        protected override decimal Process(ServiceRequestInfo<String> info)
        {
	        // The request carries an empty string because no input is needed to read the scale.
	        return Client.Request<String, decimal>("Host.ScaleOrderedItem", "");
        }
	}

    public class HostScaleOrderedItemHandler : CoffeePrivateLanServiceHandler<string, Decimal>
    {
        protected override decimal Process(Business.Staff staff, Int32 client, String data)
        {
            // The scale is read from the local service of the host machine's own communicator.
            return Communicator.Request<Decimal>(new IPEndPoint(IPAddress.Loopback, Communicator.Port), "System.Scale", "");
        }
    }
}
