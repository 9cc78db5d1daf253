/*
 * Gives a menu group's Name after ToASCII as its text; missing group data gives an empty string.
 */
using Shark.Components;
using Coffee.Data;
using Coffee.Common;

namespace Coffee.Services
{
    public class MenuGroupToStringHandler : ServiceHandler<MenuGroupData, string>
    {
        protected override string Process(ServiceRequestInfo<MenuGroupData> info)
        {
            if (info.Data == null)
                return string.Empty;

            return info.Data.Name.ToASCII();
        }
    }
}
