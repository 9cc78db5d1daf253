using Shark;
using Shark.Networking;
using Shark.Common;
using Shark.Components;
using Shark.Automations;
using ProtoBuf;
using Coffee.Cache;
using Coffee.Printing;
using Coffee.Business;
using Coffee.Data;
using Coffee.Printing;
using Coffee.Updator;
using Coffee.Common;
using Coffee.Networking;
using Coffee.Synchronization;
using Coffee.Automations;

namespace Coffee.Services
{
	public class HostAddOrderedItemStateHandler : CoffeePrivateLanServiceHandler<OrderedItemStateAddData, OrderResultData>
	{
	}
}
