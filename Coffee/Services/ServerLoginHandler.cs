/*
 * Forwards login data to the central server through Server.Login, returning true only on Success;
 * missing login data gives false without sending.
 */
using Shark.Components;
using Coffee.Data;
using Coffee.Networking;

namespace Coffee.Services
{
    public class ServerLoginHandler : ServiceHandler<LoginData, bool>
    {
        protected override bool Process(ServiceRequestInfo<LoginData> info)
        {
            if (info.Data == null)
                return false;

            return Server.Login(info.Data) == LoginResultStates.Success;
        }
    }
}
