/*
 * Answers a staff listing request with the keys of the staff data cache and ignores the request
 * content.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;

namespace Coffee.Services
{
    public class StaffAllHandler : ServiceHandler<Staff, ulong[]>
    {
        protected override ulong[] Process(ServiceRequestInfo<Staff> info)
        {
            return Cache<ulong, StaffData>.Keys;
        }
    }
}
