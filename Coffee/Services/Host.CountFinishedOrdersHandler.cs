/*
 * Host side of Host.CountFinishedOrders: counts the finished orders for the given date on behalf
 * of a resolved staff member.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using Shark.Components;
using System;

namespace Coffee.Services
{
  public class HostCountFinishedOrdersHandler : CoffeePrivateLanServiceHandler<DateTime, int>
  {
    protected override int Process(Staff staff, int client, DateTime data)
    {
      // Staff lacking ReportOrders get 0, the same answer as a date with no finished orders.
      if (!staff.IsAny(StaffPermissions.ReportOrders))
        return 0;

      return HostHelper.CountFinishedOrders(data);
    }
  }
}
