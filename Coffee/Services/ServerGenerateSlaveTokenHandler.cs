/*
 * Ignores the request string and returns a newly generated slave token from the networking server.
 */
using Shark.Components;
using Coffee.Common;

namespace Coffee.Services
{
	public class ServerGenerateSlaveTokenHandler : ServiceHandler<string, string>
	{
		protected override string Process(ServiceRequestInfo<string> info)
		{
			return Networking.Server.GenerateSlaveToken();
		}
	}
}
