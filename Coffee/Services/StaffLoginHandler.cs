/*
 * Registers the staff member with the host using this machine's slave token, with NotLoggedIn as
 * the fallback result. On Ok the staff member becomes the current staff, on StaffSignedOut the
 * current staff is cleared, and any other result leaves it unchanged.
 */
using Shark.Components;
using Shark.Networking;
using Coffee.Common;
using Coffee.Networking;
using Coffee.Data;
using Coffee.Business;

namespace Coffee.Services
{
	public class StaffLoginHandler : ServiceHandler<Staff, LoginResultStates>
	{
		protected override LoginResultStates Process(ServiceRequestInfo<Staff> info)
		{
			var result		= Communicator.Request<LoginResultStates>(Client.HostAddress, "Staff.Register", new StaffRegisterData(Server.SlaveTokenID, info.Data), LoginResultStates.NotLoggedIn);

			if (result		== LoginResultStates.Ok)
				ClientHelper.CurrentStaff	= info.Data;

			if (result		== LoginResultStates.StaffSignedOut)
				ClientHelper.CurrentStaff	= null;
				
			return result;
		}
	}
}
