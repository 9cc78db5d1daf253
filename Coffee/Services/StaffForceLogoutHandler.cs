/*
 * Handles a forced logout message on the public LAN. If the named staff member is the one signed
 * in here, it signs them out and drops this client's table locks. It always answers true.
 */
using System;
using System.Net;
using Coffee.Common;
using Coffee.Data;
using Coffee.Business;
using Coffee.Synchronization;
using Coffee.Networking;
using Shark.Components;

namespace Coffee.Services
{
    public class StaffForceLogoutHandler : CoffePublicLanServiceHandler<Staff, Boolean>
    {
        protected override Boolean Process(IPEndPoint sender, Staff data)
        {
            if (ClientHelper.CurrentStaff == null || data == null)
            {
                return true;
            }

            if (ClientHelper.CurrentStaff.ID == data.ID)
            {
                ClientHelper.CurrentStaff = null;
                ClientHelper.ClearTableLocks();
            }

            return true;
        }
    }
}
