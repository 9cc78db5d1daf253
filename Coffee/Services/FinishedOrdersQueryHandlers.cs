using System;

using Shark.Common;
using Shark.Components;
using Shark.Networking;

using Coffee.Common;
using Coffee.Data;
using Coffee.Business;
using Coffee.Synchronization;
using Coffee.Networking;

namespace Coffee.Services
{
    /// <summary>
    /// Gets finished orders of an online instance.
    /// </summary>
    public class OrderGetFinishedOrdersHandler : ServiceHandler<object[], FinishedOrder[]>
    {
        /// <summary>
        /// Processes the service.
        /// </summary>
        /// <param name="info">Request information.</param>
        /// <returns>Processed result.</returns>
        protected override FinishedOrder[] Process(ServiceRequestInfo<object[]> info)
        {
            // info.Data must hold day, limit and offset as DateTime, int and int, in that order. A
            // failed request returns an empty array.
            return Client.Request<FinishedOrderQueryData, FinishedOrder[]>("Host.GetFinishedOrders", new FinishedOrderQueryData((DateTime)info.Data[0], (int)info.Data[1], (int)info.Data[2]), new FinishedOrder[0]);
        }
    }

    /// <summary>
    /// Gets finished orders of a specific day and specific limits.
    /// </summary>
    public class HostGetFinishedOrdersHandler : CoffeePrivateLanServiceHandler<FinishedOrderQueryData, FinishedOrder[]>
    {
        /// <summary>
        /// Determines how the processing on service host will be done.
        /// </summary>
        /// <param name="staff">Staff who have sent the request through the service.</param>
        /// <param name="client">Client that the request have come from.</param>
        /// <param name="data">Data to be processed.</param>
        /// <returns>Processed result.</returns>
        protected override FinishedOrder[] Process(Staff staff, int client, FinishedOrderQueryData data)
        {
            // A failed permission check returns an empty array, which looks the same to the caller
            // as a day with no finished orders.
            if (!staff.IsAny(StaffPermissions.UpdateOrderedItemStates | StaffPermissions.ViewFinishedOrders))
            {
                return new FinishedOrder[0];
            }

            return HostHelper.GetFinishedOrders(data.Day, data.Limit, data.Offset);
        }
    }
}
