/*
 * Carries the IDs of the printers to delete as one synchronization instruction. The IDs array is
 * stored as given.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Coffee.Synchronization
{
    [DataContract]
    [ProtoContract]
    public class DeletePrintersInstruction : SyncInstruction
    {
        [DataMember]
        [ProtoMember(1)]
        public UInt64[] IDs { get; private set; }

        private DeletePrintersInstruction()
        {
        }

        public DeletePrintersInstruction(params UInt64[] ids)
        {
            this.IDs = ids;
        }
    }
}
