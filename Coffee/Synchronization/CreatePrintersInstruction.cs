using System.Runtime.Serialization;
using ProtoBuf;

namespace Coffee.Synchronization
{
    using System.Runtime.Serialization;
    using ProtoBuf;

    /// <summary>
    /// Represents instruction for creating new Printer(s) (data must be present)
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class CreatePrintersInstruction : SyncInstruction
    {
        /// <summary>
        /// Printers to be created
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public Coffee.Data.PrinterData[] Printers { get; private set; }

        /// <summary>
        /// Private Constructor for Protobuf.NET
        /// </summary>
        private CreatePrintersInstruction()
        {

        }

        /// <summary>
        /// Create an instruction containing printers to be created
        /// </summary>
        /// <param name="printers">The printers to be created</param>
        public CreatePrintersInstruction(params Coffee.Data.PrinterData[] printers)
        {
            // The array is kept by reference, and null is allowed.
            this.Printers = printers;
        }
    }
}
