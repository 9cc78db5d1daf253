/*
 * Answers a Fee request with the cached FeeData stored under that fee's ID.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;

namespace Coffee.Services
{
  public class FeeGetHandler : ServiceHandler<Fee, FeeData>
  {
    protected override FeeData Process(ServiceRequestInfo<Fee> info)
    {
      return Cache<ulong, FeeData>.Get(info.Data.ID);
    }
  }
}
