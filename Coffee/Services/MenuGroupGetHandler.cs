/*
 * Returns the MenuGroupData held in the ulong-keyed cache under the requested menu group's ID.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;

namespace Coffee.Services
{
  public class MenuGroupGetHandler : ServiceHandler<MenuGroup, MenuGroupData>
  {
    protected override MenuGroupData Process(ServiceRequestInfo<MenuGroup> info)
    {
      return Cache<ulong, MenuGroupData>.Get(info.Data.ID);
    }
  }
}
