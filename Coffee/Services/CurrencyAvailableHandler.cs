/*
 * Reports every currency as available, even a null payload, by always returning true.
 */
using Shark;
using Shark.Components;

using Coffee.Data;
using Coffee.Networking;
using Coffee.Business;

namespace Coffee.Services
{
	public class CurrencyAvailableHandler : ServiceHandler<CurrencyData, bool>
	{
		protected override bool Process (ServiceRequestInfo<CurrencyData> info)
		{
			return true;
		}
	}
}
