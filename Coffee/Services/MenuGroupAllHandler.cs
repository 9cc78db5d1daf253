using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;

namespace Coffee.Services
{
    public class MenuGroupAllHandler : ServiceHandler<MenuGroup, ulong[]>
    {
        protected override ulong[] Process(ServiceRequestInfo<MenuGroup> info)
        {
            // Returns the IDs of all cached menu groups in cache order.
            return Cache<ulong, MenuGroupData>.Keys;
        }
    }
}
