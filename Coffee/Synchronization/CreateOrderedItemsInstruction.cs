/*
 * Defines the instruction that creates ordered items, plus an older item format that does not
 * derive from SyncInstruction. The older format turns into the current one only through an
 * implicit conversion, which converts each item one by one.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using Coffee.Data;

namespace Coffee.Synchronization
{
    [DataContract]
    [ProtoContract]
    public class CreateOldOrderedItemsInstruction
    {
        [DataMember]
        [ProtoMember(1)]
        public OldOrderedItemData[] Items { get; private set; }

        private CreateOldOrderedItemsInstruction()
        { }

        /// <summary>
        /// Converts item by item with the OldOrderedItemData to OrderedItemData cast. For example,
        /// an old instruction with 3 items gives a new instruction with 3 converted items, in the
        /// same order.
        /// </summary>
        public static implicit operator CreateOrderedItemsInstruction(CreateOldOrderedItemsInstruction instruction)
        {
            // A null Items array becomes an empty array of length 0, so the loop below does
            // nothing and the result still holds a non-null Items.
            var newItems = new OrderedItemData[instruction.Items != null ? instruction.Items.Length : 0];

            for (int i = 0; i < newItems.Length; i++)
            {
                newItems[i] = (OrderedItemData)instruction.Items[i];
            }

            return new CreateOrderedItemsInstruction(newItems);
        }
    }

    [DataContract]
    [ProtoContract]
    public class CreateOrderedItemsInstruction : SyncInstruction
    {
        [DataMember]
        [ProtoMember(1)]
        public OrderedItemData[] Items { get; private set; }

        private CreateOrderedItemsInstruction()
        { }

        public CreateOrderedItemsInstruction(params OrderedItemData[] items)
        {
            this.Items = items;
        }
    }
}
