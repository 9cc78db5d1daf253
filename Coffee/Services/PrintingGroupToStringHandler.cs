/*
 * Gives a printing group's Name after ToASCII as its display text.
 */
using Shark.Components;
using Coffee.Data;
using Coffee.Common;

namespace Coffee.Services
{
    public class PrintingGroupToStringHandler : ServiceHandler<PrintingGroupData, string>
    {
        protected override string Process(ServiceRequestInfo<PrintingGroupData> info)
        {
            return info.Data.Name.ToASCII();
        }
    }
}
