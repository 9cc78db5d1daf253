/*
 * Returns Server.ServerEndPoint and ignores the string passed in the request.
 */
using System.Net;
using Shark;
using Shark.Common;
using Shark.Components;
using Coffee.Business;
using Coffee.Common;
using Coffee.Networking;
using Coffee.Data;

namespace Coffee.Services
{
    public class ServerGetEndPointHandler : ServiceHandler<string, IPEndPoint>
    {
        protected override IPEndPoint Process(ServiceRequestInfo<string> info)
        {
            return Server.ServerEndPoint;
        }
    }
}
