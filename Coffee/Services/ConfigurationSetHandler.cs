/*
 * Service handler that puts the received configuration into the typed cache, saves the
 * configuration cache with Save(true), and returns true in every case.
 */
using Coffee.Business;
using Coffee.Data;
using Coffee.Common;
using Shark.Components;

namespace Coffee.Services
{
	public class ConfigurationSetHandler : ServiceHandler<ConfigurationData, bool>
	{
		protected override bool Process(ServiceRequestInfo<ConfigurationData> info)
		{
			TypedCache<ConfigurationData>.Set<ConfigurationData>(info.Data);

			Cache<string, ConfigurationData>.Save(true);

			return true;
		}
	}
}
