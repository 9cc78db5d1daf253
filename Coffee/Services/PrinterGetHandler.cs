/*
 * Returns the PrinterData held in the ulong-keyed cache under the requested printer's ID.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;

namespace Coffee.Services
{
  public class PrinterGetHandler : ServiceHandler<Printer, PrinterData>
  {
    protected override PrinterData Process(ServiceRequestInfo<Printer> info)
    {
      return Cache<ulong, PrinterData>.Get(info.Data.ID);
    }
  }
}
