/*
 * Builds one note update from the item at index 0 and the note text at index 1 and sends it to the
 * host's note service. It stores the returned items locally when Host.Started is false and returns
 * whether the host replied.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using Shark.Components;

namespace Coffee.Services
{
    public class SingleOrderedItemNoteUpdateHandler : ServiceHandler<object[], bool>
    {
        protected override bool Process(ServiceRequestInfo<object[]> info)
        {
            var data = new[] { new OrderedItemNoteUpdateData((OrderedItem)info.Data[0], (string)info.Data[1]) };

            var rsp = Client.Request<OrderedItemNoteUpdateData[], OrderedItemData[]>("Host.UpdateOrderedItemNotes", data, null);

            if (rsp != null && !Host.Started)
                DataHelper<OrderedItemData>.Update(rsp);

            return rsp != null;
        }
    }
}
