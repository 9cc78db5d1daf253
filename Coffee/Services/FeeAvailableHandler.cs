/*
 * Reports every fee as available, even a null payload, by always returning true.
 */
using Shark;
using Shark.Components;

using Coffee.Data;
using Coffee.Networking;
using Coffee.Business;

namespace Coffee.Services
{
	public class FeeAvailableHandler : ServiceHandler<FeeData, bool>
	{
		protected override bool Process (ServiceRequestInfo<FeeData> info)
		{
			return true;
		}
	}
}
