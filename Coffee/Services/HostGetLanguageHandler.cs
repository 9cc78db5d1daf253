/*
 * Public LAN handler that returns the whole Language.All table, whatever string the caller sends.
 */
using System.Collections.Generic;
using ProtoBuf;
using Coffee.Business;
using Coffee.Data;
using Coffee.Common;
using Coffee.Networking;

namespace Coffee.Services
{
	public class HostGetLanguageHandler : CoffePublicLanServiceHandler<string, Dictionary<string, string>>
	{
		protected override Dictionary<string, string> Process(System.Net.IPEndPoint sender, string data)
		{
			return Language.All;
		}
	}
}
