/*
 * Reports whether currency data changed through DataHelper since the previous call, then clears
 * the flag so later calls see only newer updates.
 */
using Shark;
using Shark.Components;
using Shark.Networking;

using Coffee.Data;
using Coffee.Business;
using Coffee.Common;

namespace Coffee.Services
{
    public class CurrencyIsUpdatedHandler : ServiceHandler<Currency, bool>
    {
        protected override bool Process(ServiceRequestInfo<Currency> info)
        {
            var result = DataHelper<CurrencyData>.IsUpdated;
            DataHelper<CurrencyData>.IsUpdated = false;

            return result;
        }
    }
}
