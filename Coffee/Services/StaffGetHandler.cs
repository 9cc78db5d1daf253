/*
 * Answers a Staff request with the StaffData cached under that staff member's ID.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;

namespace Coffee.Services
{
  public class StaffGetHandler : ServiceHandler<Staff, StaffData>
  {
    protected override StaffData Process(ServiceRequestInfo<Staff> info)
    {
      return Cache<ulong, StaffData>.Get(info.Data.ID);
    }
  }
}
