/*
 * Ignores the request payload and returns the currency whose ID is configured as the default,
 * looked up through Currency.Get.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Networking;
using Coffee.Data;
using Shark;
using Shark.Components;

namespace Coffee.Services
{
    // Holt die Standardwährung
    public class CurrencyGetDefaultHandler : ServiceHandler<object, Currency>
    {
        protected override Currency Process(ServiceRequestInfo<object> info)
        {
            return Currency.Get(Configuration.Data.DefaultCurrencyID);
        }
    }
}
