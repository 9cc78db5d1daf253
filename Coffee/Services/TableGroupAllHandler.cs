/*
 * Returns every table group ID ordered by group name, sorting the Values array taken from the
 * cache by swapping entries.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;
using System;
namespace Coffee.Services
{
    public class TableGroupAllHandler : ServiceHandler<TableGroup, ulong[]>
    {
        protected override ulong[] Process(ServiceRequestInfo<TableGroup> info)
        {
            var data = Cache<ulong, TableGroupData>.Values;
            var result = new ulong[data.Length];
            // Each outer pass moves the smallest remaining name to position i and records its ID.
            // The loop stops one short of the end.
            for (int i = 0; i < data.Length - 1; i++)
            {
                for (int j = i + 1; j < data.Length; j++)
                {
                    if (String.Compare(data[i].Name, data[j].Name) > 0)
                    {
                        var temp = data[i];
                        data[i] = data[j];
                        data[j] = temp;
                    }
                }
                result[i] = data[i].ID;
            }
            // The final ID is written here, and only when there is at least one group, since index
            // -1 would throw.
            if (data.Length > 0)
                result[data.Length - 1] = data[data.Length - 1].ID;
            return result;
        }
    }
}
