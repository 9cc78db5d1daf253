/*
 * Moves an order between tables on the client side. It locks both tables, sends the move to the
 * host through Host.MoveOrder, applies the returned orders and items locally and releases the
 * tables.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using Shark.Components;
namespace Coffee.Services
{
    public class OrderMoveHandler : ServiceHandler<object[], bool>
    {
        protected override bool Process(ServiceRequestInfo<object[]> info)
        {
            OrderMoveData data = new OrderMoveData((Order)info.Data[0], (Table)info.Data[1], (Table)info.Data[2]);
            if (!data.IsValid) return false;
            OrderResultData temp;
            if (!Table.Lock(data.From, data.To))
            {
                Table.UnlockASync(data.From, data.To);
                return false;
            }
            temp = Client.Request<OrderMoveData, OrderResultData>("Host.MoveOrder", data, null);
            // When the host runs in this process, the local cache update is skipped, because the
            // host handler writes the orders itself.
            if (temp != null && !Host.Started)
            {
                DataHelper<OrderData>.Update(temp.Orders, true);
                DataHelper<OrderedItemData>.Update(temp.Items, true);
            }
            Table.UnlockASync(data.From, data.To);
            // A null response, the request default, means the host refused the move or the request
            // failed.
            return temp != null;
        }
    }
}
