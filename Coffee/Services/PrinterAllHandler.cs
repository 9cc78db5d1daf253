/*
 * Answers a printer listing request with the keys of the printer data cache and ignores the
 * request content.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;

namespace Coffee.Services
{
    public class PrinterAllHandler : ServiceHandler<Printer, ulong[]>
    {
        protected override ulong[] Process(ServiceRequestInfo<Printer> info)
        {
            return Cache<ulong, PrinterData>.Keys;
        }
    }
}
