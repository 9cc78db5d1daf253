/*
 * Gives an ordered item's Name after ToASCII as its text; missing ordered item data gives an empty
 * string.
 */
using Shark.Components;
using Coffee.Data;
using Coffee.Common;

namespace Coffee.Services
{
    public class OrderedItemToStringHandler : ServiceHandler<OrderedItemData, string>
    {
        protected override string Process(ServiceRequestInfo<OrderedItemData> info)
        {
            if (info.Data == null)
                return string.Empty;

            return info.Data.Name.ToASCII();
        }
    }
}
