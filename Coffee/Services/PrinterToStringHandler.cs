/*
 * Gives a printer's Name after ToASCII as its display text.
 */
using Shark.Components;
using Coffee.Data;
using Coffee.Common;

namespace Coffee.Services
{
    public class PrinterToStringHandler : ServiceHandler<PrinterData, string>
    {
        protected override string Process(ServiceRequestInfo<PrinterData> info)
        {
            return info.Data.Name.ToASCII();
        }
    }
}
