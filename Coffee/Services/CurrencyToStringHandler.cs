/*
 * Gives a currency's Name, unchanged, as its text; missing data gives null rather than an empty
 * string.
 */
using Shark.Components;
using Coffee.Data;

namespace Coffee.Services
{
    public class CurrencyToStringHandler : ServiceHandler<CurrencyData, string>
    {
        protected override string Process(ServiceRequestInfo<CurrencyData> info)
        {
            if (info.Data == null)
                return null;

            return info.Data.Name;
        }
    }
}
