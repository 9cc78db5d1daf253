/*
 * Returns the MenuItemData held in the ulong-keyed cache under the requested menu item's ID.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;

namespace Coffee.Services
{
  public class MenuItemGetHandler : ServiceHandler<MenuItem, MenuItemData>
  {
    protected override MenuItemData Process(ServiceRequestInfo<MenuItem> info)
    {
      return Cache<ulong, MenuItemData>.Get(info.Data.ID);
    }
  }
}
