/*
 * Reports every printer as available, even a null payload, by always returning true.
 */
using Shark;
using Shark.Components;

using Coffee.Data;
using Coffee.Networking;
using Coffee.Business;

namespace Coffee.Services
{
	public class PrinterAvailableHandler : ServiceHandler<PrinterData, bool>
	{
		protected override bool Process (ServiceRequestInfo<PrinterData> info)
		{
			return true;
		}
	}
}
