using Shark;
using Shark.Components;

using Coffee.Data;
using Coffee.Networking;
using Coffee.Common;
using Coffee.Business;

namespace Coffee.Services
{
	/// <summary>
	/// Returns whatever ClientHelper reports as current staff, possibly null.
	/// </summary>
	public class StaffCurrentHandler : ServiceHandler<string, Staff>
	{
		protected override Staff Process (ServiceRequestInfo<string> info)
		{
			// No security here.  Anyone can see who is the current staff
			return ClientHelper.CurrentStaff;
		}
	}
}
