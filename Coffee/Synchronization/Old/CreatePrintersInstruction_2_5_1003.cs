namespace Coffee.Synchronization.Old
{
    using System.Runtime.Serialization;
    using ProtoBuf;

    /// <summary>
    /// Represents instruction for creating new Printer(s) (data must be present)
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class CreatePrintersInstruction_2_5_1003 : SyncInstruction
    {
        /// <summary>
        /// Printers to be created
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public Coffee.Data.Old.PrinterData_2_5_1003[] Printers { get; private set; }

        /// <summary>
        /// Private Constructor for Protobuf.NET
        /// </summary>
        private CreatePrintersInstruction_2_5_1003()
        {

        }

        /// <summary>
        /// Create an instruction containing printers to be created
        /// </summary>
        /// <param name="printers">The printers to be created</param>
        public CreatePrintersInstruction_2_5_1003(params Coffee.Data.Old.PrinterData_2_5_1003[] printers)
        {
            // Stored as passed; null is allowed.
            this.Printers = printers;
        }
    }
}
