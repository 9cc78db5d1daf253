/*
 * Returns DataHelper's last update time for table group data; the TableGroup in the request is not
 * read.
 */
using System;
using Shark.Components;
using Coffee.Data;
using Coffee.Business;
using Coffee.Common;

namespace Coffee.Services
{
    public class TableGroupLastUpdateHandler : ServiceHandler<TableGroup, DateTime>
    {
        protected override DateTime Process(ServiceRequestInfo<TableGroup> info)
        {
            return DataHelper<TableGroupData>.LastUpdate;
        }
    }
}
