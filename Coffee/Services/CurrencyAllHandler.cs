/*
 * Answers a currency listing request with the keys of the currency data cache and ignores the
 * request content.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;
namespace Coffee.Services
{
    public class CurrencyAllHandler : ServiceHandler<Currency, ulong[]>
    {
        protected override ulong[] Process(ServiceRequestInfo<Currency> info)
        {
            return Cache<ulong, CurrencyData>.Keys;
        }
    }
}
