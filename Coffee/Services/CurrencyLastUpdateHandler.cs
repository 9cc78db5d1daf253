/*
 * Returns DataHelper's last update time for currency data; the Currency in the request is not
 * read.
 */
using System;
using Shark.Components;
using Coffee.Data;
using Coffee.Business;
using Coffee.Common;

namespace Coffee.Services
{
    public class CurrencyLastUpdateHandler : ServiceHandler<Currency, DateTime>
    {
        protected override DateTime Process(ServiceRequestInfo<Currency> info)
        {
            return DataHelper<CurrencyData>.LastUpdate;
        }
    }
}
