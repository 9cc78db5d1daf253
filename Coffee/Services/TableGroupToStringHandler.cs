/*
 * Gives a table group's Name after ToASCII as its display text.
 */
using Shark.Components;
using Coffee.Data;
using Coffee.Common;

namespace Coffee.Services
{
    public class TableGroupToStringHandler : ServiceHandler<TableGroupData, string>
    {
        protected override string Process(ServiceRequestInfo<TableGroupData> info)
        {
            return info.Data.Name.ToASCII();
        }
    }
}
