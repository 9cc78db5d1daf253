using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;

namespace Coffee.Services
{
    public class MenuItemAllHandler : ServiceHandler<MenuItem, ulong[]>
    {
        protected override ulong[] Process(ServiceRequestInfo<MenuItem> info)
        {
            // Uses DataHelper's Existing list rather than the cache keys, matching what
            // DataUpdateHandler sends.
            return DataHelper<MenuItemData>.Existing;
        }
    }
}
