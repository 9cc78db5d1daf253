/*
 * Reports every staff record as available, even a null payload, by always returning true.
 */
using Shark;
using Shark.Components;

using Coffee.Data;
using Coffee.Networking;
using Coffee.Business;

namespace Coffee.Services
{
	public class StaffAvailableHandler : ServiceHandler<StaffData, bool>
	{
		protected override bool Process (ServiceRequestInfo<StaffData> info)
		{
			return true;
		}
	}
}
