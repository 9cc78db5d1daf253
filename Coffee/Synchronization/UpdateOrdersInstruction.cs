/*
 * Carries a batch of orders to update as one synchronization instruction. The given array is
 * stored without a copy.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace Coffee.Synchronization
{
    [DataContract]
    [ProtoContract]
    public class UpdateOrdersInstruction : SyncInstruction
    {
        [DataMember]
        [ProtoMember(1)]
        public Coffee.Data.OrderData[] Orders { get; private set; }

        private UpdateOrdersInstruction()
        {
        }

        public UpdateOrdersInstruction(params Coffee.Data.OrderData[] order)
        {
            this.Orders = order;
        }
    }
}
