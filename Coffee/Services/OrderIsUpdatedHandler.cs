using Shark.Common;
using Shark.Components;

using Coffee.Common;
using Coffee.Data;
using Coffee.Business;

namespace Coffee.Services
{
    /// <summary>
    /// Informs whether an order is updated or not.
    /// </summary>
    public class OrderIsUpdatedHandler : ServiceHandler<Order, bool>
    {
        /// <summary>
        /// Processes the service.
        /// </summary>
        /// <param name="info">Request information.</param>
        /// <returns>Processed result.</returns>
        protected override bool Process(ServiceRequestInfo<Order> info)
        {
            // Read-and-reset: the first caller after a change gets true, and later callers get
            // false until the next change.
            bool value = DataHelper<OrderData>.IsUpdated;

            DataHelper<OrderData>.IsUpdated = false;

            return value;
        }
    }

    /// <summary>
    /// Informs whether an ordered item is updated or not.
    /// </summary>
    public class OrderedItemIsUpdatedHandler : ServiceHandler<OrderedItem, bool>
    {
        /// <summary>
        /// Processes the service.
        /// </summary>
        /// <param name="info">Request information.</param>
        /// <returns>Processed result.</returns>
        protected override bool Process(ServiceRequestInfo<OrderedItem> info)
        {
            // This has the same read-and-reset behaviour for ordered items.
            bool value = DataHelper<OrderedItemData>.IsUpdated;

            DataHelper<OrderedItemData>.IsUpdated = false;

            return value;
        }
    }
}
