/*
 * Turns pairs of item and note text into note update records and sends them to the host's note
 * service. When Host.Started is false, the returned items are stored locally; true means the host
 * replied.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using Shark.Components;

namespace Coffee.Services
{
    public class MultipleOrderedItemNoteUpdateHandler : ServiceHandler<object[][], bool>
    {
        protected override bool Process(ServiceRequestInfo<object[][]> info)
        {
            // Each inner array must hold the item at index 0 and the note string at index 1; other
            // types make the casts throw.
            var data = new OrderedItemNoteUpdateData[info.Data.Length];

            for (int i = 0; i < info.Data.Length; i++)
                data[i] = new OrderedItemNoteUpdateData((OrderedItem)info.Data[i][0], (string)info.Data[i][1]);

            var rsp = Client.Request<OrderedItemNoteUpdateData[], OrderedItemData[]>("Host.UpdateOrderedItemNotes", data, null);

            if (rsp != null && !Host.Started)
                DataHelper<OrderedItemData>.Update(rsp);

            return rsp != null;
        }
    }
}
