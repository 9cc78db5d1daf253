/*
 * Reports the shop as connected exactly when time synchronization has succeeded.
 */
using System;
using Coffee.Common;
using Coffee.Data;
using Coffee.Business;
using Coffee.Synchronization;
using Coffee.Networking;
using Shark.Components;

namespace Coffee.Services
{
    public class ShopIsConnectedHandler : ServiceHandler<String, Boolean>
    {
        protected override Boolean Process(ServiceRequestInfo<String> info)
        {
            return Time.Synchronized;
        }
    }
}
