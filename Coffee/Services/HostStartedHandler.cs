/*
 * Reports whether the host is started; the string in the request is ignored.
 */
using Shark.Components;
using Coffee.Networking;

namespace Coffee.Services
{
    public class HostStartedHandler : ServiceHandler<string, bool>
    {
        protected override bool Process(ServiceRequestInfo<string> info)
        {
            return Host.Started;
        }
    }
}
