/*
 * Lists a table group's tables: Table.Get(0) first, then each cached table whose GroupID matches,
 * in cache order. IDs that Table.Get does not return are skipped, and missing group data gives an
 * empty array.
 */
using Shark.Components;
using Coffee.Data;
using Coffee.Business;
using Coffee.Common;
using System.Collections.Generic;

namespace Coffee.Services
{
    public class TableGroupTablesHandler : ServiceHandler<TableGroup, Table[]>
    {
        protected override Table[] Process(ServiceRequestInfo<TableGroup> info)
        {
            if (info.Data == null)
                return new Table[0];

            var tables = Cache<ulong, TableData>.Values;
            var list = new List<Table>();

            // The entry for ID 0 leads every non-empty result, whatever group it belongs to.
            list.Add(Table.Get(0));

            for (var i = 0; i < tables.Length; i++)
                if (tables[i].GroupID == info.Data.ID)
                {
                    var table = Table.Get(tables[i].ID);

                    if (table != null)
                        list.Add(table);
                }

            return list.ToArray();
        }
    }
}
