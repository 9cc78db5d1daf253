/*
 * Returns the CurrencyData held in the shared ulong-keyed cache under the requested Currency's ID.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;

namespace Coffee.Services
{
  public class CurrencyGetHandler : ServiceHandler<Currency, CurrencyData>
  {
    protected override CurrencyData Process(ServiceRequestInfo<Currency> info)
    {
      return Cache<ulong, CurrencyData>.Get(info.Data.ID);
    }
  }
}
