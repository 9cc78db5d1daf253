/*
 * Returns the TableGroupData held in the ulong-keyed cache under the requested table group's ID.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;

namespace Coffee.Services
{
  public class TableGroupGetHandler : ServiceHandler<TableGroup, TableGroupData>
  {
    protected override TableGroupData Process(ServiceRequestInfo<TableGroup> info)
    {
      return Cache<ulong, TableGroupData>.Get(info.Data.ID);
    }
  }
}
