/*
 * Returns every table ID ordered by table name. It swaps entries in the Values array it gets from
 * the cache until the names are in order.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;
using System;

namespace Coffee.Services
{
    public class TableAllhandler : ServiceHandler<Table, ulong[]>
    {
        protected override ulong[] Process(ServiceRequestInfo<Table> info)
        {
            var data = Cache<ulong, TableData>.Values;
            var result = new ulong[data.Length];
            // After each outer pass, data[i] holds the smallest remaining name, so its ID can be
            // written straight away. The last entry is handled after the loop.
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
            // This guards the empty case, where the loop does not run and index -1 would throw.
            if (data.Length > 0)
                result[data.Length - 1] = data[data.Length - 1].ID;
            return result;
        }
    }
}
