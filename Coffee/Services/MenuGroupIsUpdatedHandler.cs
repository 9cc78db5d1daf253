using Shark.Common;
using Shark.Components;

using Coffee.Common;
using Coffee.Data;
using Coffee.Business;

namespace Coffee.Services
{
    /// <summary>
    /// Informs whether an menu group is updated or not.
    /// </summary>
    public class MenuGroupIsUpdatedHandler : ServiceHandler<MenuGroup, bool>
    {
        /// <summary>
        /// Processes the service.
        /// </summary>
        /// <param name="info">Request information.</param>
        /// <returns>Processed result.</returns>
        protected override bool Process(ServiceRequestInfo<MenuGroup> info)
        {
            // Read-and-reset: the first caller after a change gets true, and later callers get
            // false until the next change.
            bool value = DataHelper<MenuGroupData>.IsUpdated;

            DataHelper<MenuGroupData>.IsUpdated = false;

            return value;
        }
    }
}
