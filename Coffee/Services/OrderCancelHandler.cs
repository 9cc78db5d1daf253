using Shark;
using Shark.Components;

using Coffee.Data;
using Coffee.Common;
using Coffee.Business;
using Coffee.Networking;

namespace Coffee.Services
{
	/// <summary>
	/// Locks the table, forwards the cancellation to the host, and reports success as a non-null
	/// host reply.
	/// </summary>
	public class OrderCancelHandler : ServiceHandler<Order, bool>
	{
		protected override bool Process (ServiceRequestInfo<Order> info)
		{
			if (info.Data == null || info.Data.Table == null)
				return false;

			Table table = info.Data.Table;

			// Force to receive "false" if can't lock table
			if (!table.Lock())
				return false;

			OrderResultData result = Client.Request<Order, OrderResultData>("Host.CancelOrder", info.Data, null);

			// When this process is not itself the host, the returned orders and items are written
			// into local data.
			if (result != null && !Host.Started)
			{
				DataHelper<OrderData>.Update(result.Orders, true);
				DataHelper<OrderedItemData>.Update(result.Items, true);
			}

			// Unlock table
			table.UnlockASync(null);

			// Force false if operation fails, any other result counts a success
			return result != null;
		}
	}
}
