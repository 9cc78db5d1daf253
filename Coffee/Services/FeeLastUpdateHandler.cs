/*
 * Returns DataHelper's last update time for fee data; the Fee in the request is ignored.
 */
using System;
using Shark.Components;
using Coffee.Data;
using Coffee.Business;
using Coffee.Common;

namespace Coffee.Services
{
    public class FeeLastUpdateHandler : ServiceHandler<Fee, DateTime>
    {
        protected override DateTime Process(ServiceRequestInfo<Fee> info)
        {
            return DataHelper<FeeData>.LastUpdate;
        }
    }
}
