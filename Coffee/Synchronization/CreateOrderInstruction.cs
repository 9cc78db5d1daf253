/*
 * Wraps one new order as a synchronization instruction. The order is stored as given, with no
 * check for null.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace Coffee.Synchronization
{
    [DataContract]
    [ProtoContract]
    public class CreateOrderInstruction : SyncInstruction
    {
        [DataMember]
        [ProtoMember(1)]
        public Coffee.Data.OrderData Order { get; private set; }

        private CreateOrderInstruction()
        {
        }

        public CreateOrderInstruction(Coffee.Data.OrderData order)
        {
            this.Order = order;
        }
    }
}
