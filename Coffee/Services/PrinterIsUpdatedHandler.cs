/*
 * Reports whether printer data changed through DataHelper since the previous call, then clears the
 * flag so later calls see only newer updates.
 */
using Shark;
using Shark.Components;
using Shark.Networking;

using Coffee.Data;
using Coffee.Business;
using Coffee.Common;

namespace Coffee.Services
{
    public class PrinterIsUpdatedHandler : ServiceHandler<Printer, bool>
    {
        protected override bool Process(ServiceRequestInfo<Printer> info)
        {
            var result = DataHelper<PrinterData>.IsUpdated;
            DataHelper<PrinterData>.IsUpdated = false;

            return result;
        }
    }
}
