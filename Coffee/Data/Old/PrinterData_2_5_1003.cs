/*
 * Serializable printer record that holds a single group ID, marked for both protobuf-net and
 * DataContract serialization. It converts implicitly to and from PrinterData, which holds an array
 * of group IDs. Code builds instances through Create, which Clone and both conversions reuse, and
 * the private setters keep outside code from changing a record after it is made.
 */
using System;
using ProtoBuf;
using System.Runtime.Serialization;

namespace Coffee.Data.Old
{
    [DataContract]
    [ProtoContract]
    public class PrinterData_2_5_1003 : IIndexedData, ITimeBasedData, ICloneable<PrinterData_2_5_1003>
    {
        /// <summary>
        /// The ProtoMember numbers are the wire tags; renumbering one breaks decoding of data
        /// already stored or sent in this layout.
        /// </summary>
        [ProtoMember(1)]
        [DataMember]
        public ulong ID { get; private set; }
        [ProtoMember(2)]
        [DataMember]
        public String Name { get; private set; }
        [ProtoMember(3)]
        [DataMember]
        public ulong GroupID { get; private set; }
        [ProtoMember(4)]
        [DataMember]
        public bool IsDefault { get; private set; }
        [ProtoMember(5)]
        [DataMember]
        public UInt32 PaperWidth { get; private set; }

        [ProtoMember(6)]
        [DataMember]
        public DateTime CreationTime { get; private set; }
        [ProtoMember(7)]
        [DataMember]
        public DateTime LastUpdate { get; private set; }

        private PrinterData_2_5_1003()
        {
        }

        public static PrinterData_2_5_1003 Create(ulong id, String name, ulong groupID, uint paperWidth, Boolean isDefault, DateTime creationTime, DateTime lastUpdate)
        {
            var result = new PrinterData_2_5_1003();
            result.ID = id;
            result.Name = name;
            result.PaperWidth = paperWidth;
            result.GroupID = groupID;
            result.IsDefault = isDefault;
            result.CreationTime = creationTime;
            result.LastUpdate = lastUpdate;
            return result;
        }

        public PrinterData_2_5_1003 Clone()
        {
            return Create(ID, Name, GroupID, PaperWidth, IsDefault, CreationTime, LastUpdate);
        }

        public static implicit operator PrinterData(PrinterData_2_5_1003 data)
        {
            return PrinterData.Create(data.ID, data.Name, new[] { data.GroupID }, data.PaperWidth, data.IsDefault, data.CreationTime, data.LastUpdate);
        }

        public static implicit operator PrinterData_2_5_1003(PrinterData data)
        {
            // Only the first group is kept: GroupIDs {7, 9} becomes GroupID 7, and a null or empty
            // array becomes 0. Converting back passes the one-element array {7}.
            return Create(data.ID, data.Name, data.GroupIDs != null && data.GroupIDs.Length > 0 ? data.GroupIDs[0] : 0, data.PaperWidth, data.IsDefault, data.CreationTime, data.LastUpdate);
        }
    }
}
