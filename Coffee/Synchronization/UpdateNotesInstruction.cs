/*
 * Carries a batch of notes to update as one synchronization instruction. The notes array is stored
 * as given.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace Coffee.Synchronization
{
    [DataContract]
    [ProtoContract]
    public class UpdateNotesInstruction : SyncInstruction
    {
        [DataMember]
        [ProtoMember(1)]
        public Coffee.Data.NoteData[] Notes { get; private set; }

        private UpdateNotesInstruction()
        {

        }

        public UpdateNotesInstruction(params Coffee.Data.NoteData[] notes)
        {
            this.Notes = notes;
        }
    }
}
