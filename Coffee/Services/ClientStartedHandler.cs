/*
 * Answers a service request with whether the client has started, ignoring the string the request
 * carries.
 */
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using Shark.Components;

namespace Coffee.Services
{
    public class ClientStartedHandler : ServiceHandler<string, bool>
    {
        protected override bool Process(ServiceRequestInfo<string> info)
        {
            return Client.Started;
        }

    }
}
