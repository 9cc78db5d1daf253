using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Coffee.Data
{
    /// <summary>
    /// Data Transfer object for StaffGrossAmountRequests
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class StaffGrossAmountRequestData
    {
        /// <summary>
        /// Staff ID
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public UInt64 StaffID { get; private set; }

        /// <summary>
        /// Time interval start
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public DateTime FromTime { get; private set; }

        /// <summary>
        /// Time interval end
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public DateTime ToTime { get; private set; }

        /// <summary>
        /// Private Constructor for Protobuf.NET
        /// </summary>
        private StaffGrossAmountRequestData()
        {

        }

        /// <summary>
        /// Creates the Data Transfer Object
        /// </summary>
        /// <param name="staffID">Staff ID</param>
        /// <param name="fromTime">Time interval start</param>
        /// <param name="toTime">Time interval end</param>
        public StaffGrossAmountRequestData(UInt64 staffID, DateTime fromTime, DateTime toTime)
        {
            // Set fields
            this.StaffID = staffID;
            // The range order is not checked; a FromTime later than ToTime is stored as given.
            this.FromTime = fromTime;
            this.ToTime = toTime;
        }
    }
}
