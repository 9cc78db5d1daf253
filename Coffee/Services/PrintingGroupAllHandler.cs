/*
 * Answers a printing group listing request with the keys of the printing group data cache and
 * ignores the request content.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;

namespace Coffee.Services
{
    public class PrintingGroupAllHandler : ServiceHandler<PrintingGroup, ulong[]>
    {
        protected override ulong[] Process(ServiceRequestInfo<PrintingGroup> info)
        {
            return Cache<ulong, PrintingGroupData>.Keys;
        }
    }
}
