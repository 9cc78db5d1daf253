/*
 * Gives a staff member's Name after ToASCII; a null request or null staff data gives an empty
 * string.
 */
using Shark.Components;
using Coffee.Data;
using Coffee.Common;

namespace Coffee.Services
{
    public class StaffToStringHandler : ServiceHandler<StaffData, string>
    {
        protected override string Process(ServiceRequestInfo<StaffData> info)
        {
            if (info == null || info.Data == null)
                return string.Empty;

            return info.Data.Name.ToASCII();
        }
    }
}
