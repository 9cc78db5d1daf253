using System;

using Shark;
using Shark.Components;

using Coffee.Data;
using Coffee.Networking;
using Coffee.Common;
using Coffee.Business;

namespace Coffee.Services
{
	/// <summary>
	/// Answers with the shared clock from Time.UtcNow.
	/// </summary>
	public class
		ShopUtcNowHandler : ServiceHandler<string, DateTime>
	{
		protected override DateTime Process (ServiceRequestInfo<string> info)
		{
			// No security here.  Anyone can see the time
			return Time.UtcNow;
		}
	}
}
