/*
 * Gives a table's Name after ToASCII as its display text.
 */
using Shark.Components;
using Coffee.Data;
using Coffee.Common;

namespace Coffee.Services
{
    public class TableToStringHandler : ServiceHandler<TableData, string>
    {
        protected override string Process(ServiceRequestInfo<TableData> info)
        {
            return info.Data.Name.ToASCII();
        }
    }
}
