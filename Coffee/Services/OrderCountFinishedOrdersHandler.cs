/*
 * Forwards the date to the host's Host.CountFinishedOrders service and returns its count, with 0
 * passed as the default.
 */
using Coffee.Business;
using Coffee.Networking;
using Shark.Components;
using System;

namespace Coffee.Services
{
  public class OrderCountFinishedOrdersHandler : ServiceHandler<DateTime, int>
  {
    protected override int Process(ServiceRequestInfo<DateTime> info)
    {
      return Client.Request("Host.CountFinishedOrders", info.Data, 0);
    }
  }
}
