/*
 * Builds an order's text as its creation date in yyyy-MM-dd form, the table name after ToASCII,
 * and the order ID, joined by dashes. "N/A" stands in when Table.Get finds no table, and missing
 * order data gives an empty string.
 */
using Shark.Components;
using Coffee.Data;
using Coffee.Common;
using Coffee.Business;

namespace Coffee.Services
{
    public class OrderToStringHandler : ServiceHandler<OrderData, string>
    {
        protected override string Process(ServiceRequestInfo<OrderData> info)
        {
            if (info.Data == null)
                return string.Empty;

            var table = Table.Get(info.Data.TableID);

            return info.Data.CreationTime.ToString("yyyy-MM-dd") + "-"
                + (table == null ? "N/A" : table.Name.ToASCII()) + "-"
                + info.Data.ID;
        }
    }
}
