/*
 * Enables the server's slave mode from the first two strings of the request data, which must hold
 * at least two entries.
 */
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using Shark.Components;
using System.Diagnostics;

namespace Coffee.Services
{
    public class ServerEnableSlaveModeHandler : ServiceHandler<string[], bool>
    {
        protected override bool Process(ServiceRequestInfo<string[]> info)
        {
            return Server.EnableSlaveMode(info.Data[0], info.Data[1]);
        }

    }
}
