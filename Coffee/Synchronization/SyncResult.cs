/*
 * Returns the outcome of a synchronization: the IDs of the packages that succeeded, plus the last
 * update time for each kind of record. Only Succeed, LastConfigurationUpdate and LastStaffUpdate
 * are marked DataMember. The other times carry only protobuf field numbers, so a DataContract
 * serializer leaves them out. Values are set once by the constructor.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;
using Coffee.Data;

namespace Coffee.Synchronization
{
    [DataContract]
    [ProtoContract]
    public class SyncResult
    {
        [DataMember]
        [ProtoMember(1)]
        public SyncID[] Succeed { get; private set; }

        [DataMember]
        [ProtoMember(2)]
        public DateTime LastConfigurationUpdate { get; private set; }

        [DataMember]
        [ProtoMember(3)]
        public DateTime LastStaffUpdate { get; private set; }

        /// <summary>
        /// From here on, each property has a ProtoMember only and no DataMember, so these values
        /// travel only through protobuf-net.
        /// </summary>
        [ProtoMember(4)]
        public DateTime LastFeeUpdate { get; private set; }

        [ProtoMember(5)]
        public DateTime LastCurrencyUpdate { get; private set; }

        [ProtoMember(6)]
        public DateTime LastTableUpdate { get; private set; }

        [ProtoMember(7)]
        public DateTime LastOrderUpdate { get; private set; }

        [ProtoMember(8)]
        public DateTime LastMenuItemUpdate { get; private set; }

        [ProtoMember(9)]
        public DateTime LastMenuGroupUpdate { get; private set; }

        [ProtoMember(10)]
        public DateTime LastTableGroupUpdate { get; private set; }

        [ProtoMember(11)]
        public DateTime LastOrderedItemUpdate { get; private set; }

        [ProtoMember(12)]
        public DateTime LastNoteUpdate { get; private set; }

        [ProtoMember(13)]
        public DateTime LastPrinterUpdate { get; private set; }

        [ProtoMember(14)]
        public DateTime LastPrintingGroupUpdate { get; private set; }

        [ProtoMember(15)]
        public DateTime LastQueuedOrderUpdate { get; private set; }

        private SyncResult()
        {

        }

        /// <summary>
        /// The parameters come in a different order from the properties: config, fee, currency,
        /// staff, table, table group, order, ordered item, menu item, menu group, note, printer,
        /// printing group. All of them are DateTime, so swapped arguments still compile; callers
        /// must follow this order exactly.
        /// </summary>
        public SyncResult(SyncID[] succeed, DateTime lastConfig, DateTime lastFeeUpdate, DateTime lastCurrencyUpdate, DateTime lastStaffUpdate, DateTime lastTableUpdate, DateTime lastTableGroupUpdate, DateTime lastOrderUpdate, DateTime lastOrderedItemUpdate, DateTime lastMenuItemUpdate, DateTime lastMenuGroupUpdate, DateTime lastNoteUpdate, DateTime lastPrinterUpdate, DateTime lastPrintingGroupUpdate)
        {
            this.Succeed = succeed;
            this.LastCurrencyUpdate = lastCurrencyUpdate;
            this.LastConfigurationUpdate = lastConfig;
            this.LastFeeUpdate = lastFeeUpdate;
            this.LastStaffUpdate = lastStaffUpdate;
            this.LastTableUpdate = lastTableUpdate;
            this.LastTableGroupUpdate = lastTableGroupUpdate;
            this.LastOrderUpdate = lastOrderUpdate;
            this.LastOrderedItemUpdate = lastOrderedItemUpdate;
            this.LastMenuItemUpdate = lastMenuItemUpdate;
            this.LastMenuGroupUpdate = lastMenuGroupUpdate;
            this.LastNoteUpdate = lastNoteUpdate;
            this.LastPrinterUpdate = lastPrinterUpdate;
            this.LastPrintingGroupUpdate = lastPrintingGroupUpdate;
        }
    }
}
