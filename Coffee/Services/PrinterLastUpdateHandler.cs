/*
 * Returns the stored last-update time of printer data. The Printer argument is not read, and
 * ClientHelper.ClearCache resets the value to BeginOfTime.
 */
using System;
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;

namespace Coffee.Services
{
    public class PrinterLastUpdateHandler : ServiceHandler<Printer, DateTime>
    {
        protected override DateTime Process(ServiceRequestInfo<Printer> info)
        {
            return DataHelper<PrinterData>.LastUpdate;
        }
    }
}
