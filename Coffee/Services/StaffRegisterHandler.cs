/*
 * Binds a staff member to a LAN client's credential, or clears it, and queues matching login and
 * logout instructions for synchronization. Everything runs under the staff data lock. Each
 * Synchronizer.Queue call is retried every 100 ms until it is accepted, so the handler blocks
 * while the queue refuses.
 */
using System.Net;
using System.Threading;
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using Coffee.Synchronization;

namespace Coffee.Services
{
    public class StaffRegisterHandler : CoffePublicLanServiceHandler<StaffRegisterData, LoginResultStates>
    {
        protected override LoginResultStates Process(IPEndPoint sender, StaffRegisterData data)
        {
            lock (DataHelper<StaffData>.Locker)
            {
                var staff = Host.GetCredential(data.ClientID);

                // Null staff means sign-out. A current staff member's logout is queued only after
                // the credential is cleared, and with nobody signed in the result is still
                // Success.
                if (data.Staff == null)
                {
                    if (staff != null)
                    {
                        if (!Host.SetCredential(data.ClientID, null))
                            return LoginResultStates.Fail;

                        while (!Synchronizer.Queue(new StaffLogoutInstruction(staff.ID, Time.UtcNow)))
                            Thread.Sleep(100);
                    }

                    return LoginResultStates.Success;
                }

                // When switching staff, the previous member's logout is queued before the new
                // credential is tried. A refused switch returns UseAnother with that logout
                // already queued.
                if (staff != null)
                    while (!Synchronizer.Queue(new StaffLogoutInstruction(staff.ID, Time.UtcNow)))
                        Thread.Sleep(100);

                if (!Host.SetCredential(data.ClientID, data.Staff))
                    return LoginResultStates.UseAnother;

                while (!Synchronizer.Queue(new StaffLoginInstruction(data.Staff.ID, Time.UtcNow)))
                    Thread.Sleep(100);

                return LoginResultStates.Success;
            }
        }
    }
}
