/*
 * Returns the PrintingGroupData held in the ulong-keyed cache under the requested printing group's
 * ID.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;

namespace Coffee.Services
{
  public class PrintingGroupGetHandler : ServiceHandler<PrintingGroup, PrintingGroupData>
  {
    protected override PrintingGroupData Process(ServiceRequestInfo<PrintingGroup> info)
    {
      return Cache<ulong, PrintingGroupData>.Get(info.Data.ID);
    }
  }
}
