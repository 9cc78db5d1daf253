/*
 * Wraps one synchronization instruction for transfer. It stores the package ID, the shop ID, the
 * instruction's integer code and the instruction serialized to bytes. Create serializes the
 * instruction, and the code comes from the SyncInstructionContract registry. On the receiving
 * side, the first read of Instruction looks up the type for that code, deserializes the bytes,
 * caches the object and drops the bytes. A missing instruction or a failed serialization gives
 * null, so callers must check for it.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;
using ProtoBuf;
using Shark.Networking;

namespace Coffee.Synchronization
{
    [DataContract]
    [ProtoContract]
    public class SyncInstructionPackage
    {
        [DataMember]
        [ProtoMember(1)]
        public UInt64 ID { get; private set; }

        [ProtoMember(2)]
        [DataMember]
        public UInt64 ShopID { get; private set; }

        /// <summary>
        /// Cache for the deserialized instruction. It has no serializer attributes, so it is never
        /// sent; after transfer it stays null until Instruction is first read.
        /// </summary>
        private Object instruction;

        /// <summary>
        /// Private, but marked for both serializers, so the bytes travel with the package even
        /// though outside code cannot read them.
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        private Byte[] InstructionData { get; set; }

        [DataMember]
        [ProtoMember(4)]
        public Int32 InstructionCode { get; private set; }

        private SyncInstructionPackage()
        {
        }

        [ScriptIgnore]
        public SyncID SyncID
        {
            get
            {
                return new SyncID(this.ShopID, this.ID);
            }
        }

        public SyncInstruction Instruction
        {
            get
            {
                // The bytes are present only until the first successful read. Later reads skip
                // this block and return the cached object.
                if (this.InstructionData != null)
                {
                    MemoryStream stream = new MemoryStream(this.InstructionData);

                    try
                    {
                        // Deserialize data as the instruction type that is given by contract
                        if (Coffee.Synchronization.SyncInstructionContract.Get(InstructionCode) != null)
                        {
                            this.instruction = Communicator.Serializer.Deserialize(stream, Coffee.Synchronization.SyncInstructionContract.Get(InstructionCode));
                        }
                        else
                        {
                            // Consider it as [RAW] instruction
                            this.instruction = null;
                        }

                        stream.Close();
                    }
                    catch (SerializationException)
                    {
                        // Consider it as [RAW] instruction
                        stream.Close();
                        this.instruction = null;
                    }

                    // Clears the bytes whether or not the instruction could be read, so a failed
                    // read is final: later reads return null and do not retry.
                    this.InstructionData = null;

                    // Make sure the instruction object is of type SyncInstruction
                    if (this.instruction != null && !(this.instruction is SyncInstruction))
                    {
                        this.instruction = null;
                    }
                }

                // The checks above leave either null or a SyncInstruction here, so this cast
                // cannot fail.
                return (SyncInstruction)this.instruction;
            }
        }

        private SyncInstructionPackage(UInt64 id, UInt64 shopID, Int32 instructionCode, Byte[] instructionData)
        {
            this.ID = id;
            this.ShopID = shopID;

            this.InstructionCode = instructionCode;
            this.InstructionData = instructionData;
        }

        /// <summary>
        /// Returns null for a null instruction or a SerializationException. An instruction type
        /// with no registered code is still packaged, with InstructionCode 0.
        /// </summary>
        public static SyncInstructionPackage Create(UInt64 id, UInt64 shopID, Coffee.Synchronization.SyncInstruction instruction)
        {
            if (instruction == null)
                return null;

            // Serialize the instruction
            MemoryStream stream = new MemoryStream();
            try
            {
                Communicator.Serializer.Serialize(stream, instruction);
            }
            catch (SerializationException)
            {
                return null;
            }

            // ToArray copies the stream's bytes, so closing the stream afterwards does not affect
            // the package.
            SyncInstructionPackage package = new SyncInstructionPackage(id, shopID, instruction.InstructionCode, stream.ToArray());

            stream.Close();

            return package;
        }
    }
}
