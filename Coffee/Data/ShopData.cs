/*
 * Holds a full snapshot of a shop's records in one object: tables, orders, ordered items, fees,
 * menu items and groups, table groups, staff, currencies, notes, printers, printing groups and the
 * configuration. Each collection has its own fixed protobuf field number from 1 to 14, so those
 * numbers must never be reused or renumbered. Create returns an empty instance with every property
 * null, and callers fill in only the parts they have.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Coffee.Data
{
    [DataContract]
    [ProtoContract]
    public class ShopData
    {
        [DataMember]
        [ProtoMember(1)]
        public TableData[] Tables { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public OrderData[] Orders { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public OrderedItemData[] OrderedItems { get; set; }

        [DataMember]
        [ProtoMember(4)]
        public FeeData[] Fees { get; set; }

        [DataMember]
        [ProtoMember(5)]
        public MenuItemData[] MenuItems { get; set; }

        [DataMember]
        [ProtoMember(6)]
        public MenuGroupData[] MenuGroups { get; set; }

        [DataMember]
        [ProtoMember(7)]
        public TableGroupData[] TableGroups { get; set; }

        [DataMember]
        [ProtoMember(8)]
        public StaffData[] Staffs { get; set; }

        [DataMember]
        [ProtoMember(9)]
        public CurrencyData[] Currencies { get; set; }

        [DataMember]
        [ProtoMember(10)]
        public NoteData[] Notes { get; set; }

        [DataMember]
        [ProtoMember(11)]
        public PrinterData[] Printers { get; set; }

        [DataMember]
        [ProtoMember(12)]
        public PrintingGroupData[] PrintingGroups { get; set; }

        [DataMember]
        [ProtoMember(13)]
        public ConfigurationData Configuration { get; set; }

        /// <summary>
        /// Maps each DataTypes value to an array of record IDs, kept apart from the record arrays
        /// above so that IDs can be listed without sending the full records.
        /// </summary>
        [DataMember]
        [ProtoMember(14)]
        public Dictionary<DataTypes, ulong[]> ExistingRecords { get; set; }

        private ShopData()
        {
        }

        /// <summary>
        /// The only public way to get an instance. Nothing is set up, so every array, the
        /// dictionary and Configuration start as null.
        /// </summary>
        public static ShopData Create()
        {
            return new ShopData();
        }
    }
}
