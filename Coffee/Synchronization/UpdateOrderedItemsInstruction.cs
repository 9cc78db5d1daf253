/*
 * Defines the instruction that updates ordered items, plus an older item format that is not a
 * SyncInstruction. The older format becomes the current one through an implicit conversion, which
 * converts each item.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using Coffee.Data;

namespace Coffee.Synchronization
{
    [DataContract]
    [ProtoContract]
    public class UpdateOldOrderedItemsInstruction
    {
        [DataMember]
        [ProtoMember(1)]
        public OldOrderedItemData[] Items { get; private set; }

        private UpdateOldOrderedItemsInstruction()
        { }

        /// <summary>
        /// Uses the OldOrderedItemData to OrderedItemData cast on each item in turn, keeping the
        /// order. For example, 2 old items give 2 converted items.
        /// </summary>
        public static implicit operator UpdateOrderedItemsInstruction(UpdateOldOrderedItemsInstruction instruction)
        {
            // Treats a null Items array as length 0, so the result is an instruction with an empty
            // but non-null array.
            var newItems = new OrderedItemData[instruction.Items != null ? instruction.Items.Length : 0];

            for (int i = 0; i < newItems.Length; i++)
            {
                newItems[i] = (OrderedItemData)instruction.Items[i];
            }

            return new UpdateOrderedItemsInstruction(newItems);
        }
    }

    [DataContract]
    [ProtoContract]
    public class UpdateOrderedItemsInstruction : SyncInstruction
    {
        [DataMember]
        [ProtoMember(1)]
        public OrderedItemData[] Items { get; private set; }

        private UpdateOrderedItemsInstruction()
        {

        }

        public UpdateOrderedItemsInstruction(params OrderedItemData[] items)
        {
            this.Items = items;
        }
    }
}
