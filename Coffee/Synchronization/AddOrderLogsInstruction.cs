/*
 * Carries a batch of order logs as one synchronization instruction. The batch can be passed as
 * separate arguments, as an array, or as a list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;
using Coffee.Data;

namespace Coffee.Synchronization
{
    [DataContract]
    [ProtoContract]
    public class AddOrderLogsInstruction : SyncInstruction
    {
        [DataMember]
        [ProtoMember(1)]
        public OrderLog[] Logs { get; private set; }

        private AddOrderLogsInstruction()
        {

        }

        /// <summary>
        /// Stores the given array reference itself, so changing that array afterwards also changes
        /// what gets sent.
        /// </summary>
        public AddOrderLogsInstruction(params OrderLog[] logs)
        {
            this.Logs = logs;
        }

        public AddOrderLogsInstruction(List<OrderLog> logs)
        {
            // Copies the list into a new array. A null list leaves Logs null instead of giving an
            // empty array.
            this.Logs = logs == null ? null : logs.ToArray();
        }
    }
}
