/*
 * Reports every printing group as available, even a null payload, by always returning true.
 */
using Shark;
using Shark.Components;

using Coffee.Data;
using Coffee.Networking;
using Coffee.Business;

namespace Coffee.Services
{
	public class PrintingGroupAvailableHandler : ServiceHandler<PrintingGroupData, bool>
	{
		protected override bool Process (ServiceRequestInfo<PrintingGroupData> info)
		{
			return true;
		}
	}
}
