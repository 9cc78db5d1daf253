/*
 * Carries a batch of ordered-item logs as one synchronization instruction. The batch is built from
 * separate arguments, an array or a list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;
using Coffee.Data;

namespace Coffee.Synchronization
{
    [DataContract]
    [ProtoContract]
    public class AddOrderedItemLogsInstruction : SyncInstruction
    {
        [DataMember]
        [ProtoMember(1)]
        public OrderedItemLog[] Logs { get; private set; }

        private AddOrderedItemLogsInstruction()
        {

        }

        public AddOrderedItemLogsInstruction(params OrderedItemLog[] logs)
        {
            // Keeps the caller's array reference with no copy, so later changes to that array show
            // up in Logs.
            this.Logs = logs;
        }

        public AddOrderedItemLogsInstruction(List<OrderedItemLog> logs)
        {
            // Copies the list with ToArray. A null list gives a null Logs, not an empty array.
            this.Logs = logs == null ? null : logs.ToArray();
        }
    }
}
