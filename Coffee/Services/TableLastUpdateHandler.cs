/*
 * Returns DataHelper's last update time for table data; the Table in the request is not read.
 */
using System;
using Shark.Components;
using Coffee.Data;
using Coffee.Business;
using Coffee.Common;

namespace Coffee.Services
{
    public class TableLastUpdateHandler : ServiceHandler<Table, DateTime>
    {
        protected override DateTime Process(ServiceRequestInfo<Table> info)
        {
            return DataHelper<TableData>.LastUpdate;
        }
    }
}
