/*
 * Returns the stored last-update time of printing-group data. The PrintingGroup argument is not
 * read, and ClientHelper.ClearCache resets the value to BeginOfTime.
 */
using System;
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;

namespace Coffee.Services
{
    public class PrintingGroupLastUpdateHandler : ServiceHandler<PrintingGroup, DateTime>
    {
        protected override DateTime Process(ServiceRequestInfo<PrintingGroup> info)
        {
            return DataHelper<PrintingGroupData>.LastUpdate;
        }
    }
}
