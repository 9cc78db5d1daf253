/*
 * Clears the current staff when a logout request carries that staff's ID, under the staff data
 * lock; other requests change nothing, and every reply is true.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using System.Net;

namespace Coffee.Services
{
	public class ClientLogoutHandler : CoffePublicLanServiceHandler<Staff, bool>
	{

		protected override bool Process(IPEndPoint sender, Staff data)
		{
			lock(DataHelper<StaffData>.Locker)
			{
				if (data == null || Staff.CurrentStaff == null || data.ID != Staff.CurrentStaff.ID) return true;
				Staff.CurrentStaff = null;
			}
			return true;
		}
	}
}
