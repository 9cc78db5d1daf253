/*
 * Answers a Table request with the TableData cached under that table's ID.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;

namespace Coffee.Services
{
  public class TableGetHandler : ServiceHandler<Table, TableData>
  {
    protected override TableData Process(ServiceRequestInfo<Table> info)
    {
      return Cache<ulong, TableData>.Get(info.Data.ID);
    }
  }
}
