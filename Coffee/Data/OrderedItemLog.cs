/*
 * Records one action taken on an ordered item: the item ID, the staff ID, the action, when it
 * happened and an optional message, with protobuf field numbers 1 to 5 and DataContract members.
 * Values are set only through the Create overloads, because the setters are private. The overloads
 * take the values from item and staff objects, from raw IDs, or from the item's own last-change
 * fields.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Coffee.Data
{
    [DataContract]
    [ProtoContract]
    public class OrderedItemLog
    {
        [DataMember]
        [ProtoMember(1)]
        public ulong ItemID { get; private set; }

        [DataMember]
        [ProtoMember(2)]
        public ulong StaffID { get; private set; }

        [DataMember]
        [ProtoMember(3)]
        public OrderedItemActions Action { get; private set; }

        [DataMember]
        [ProtoMember(4)]
        public DateTime ActionTime { get; private set; }

        [DataMember]
        [ProtoMember(5)]
        public String Message { get; private set; }

        /// <summary>
        /// Private so callers must use Create, while protobuf-net can still build an instance
        /// through it.
        /// </summary>
        private OrderedItemLog()
        {
        }

        /// <summary>
        /// Returns null, not an exception, when either the item or the staff object is missing.
        /// </summary>
        public static OrderedItemLog Create(OrderedItemData item, StaffData staff, OrderedItemActions action, DateTime actionTime, string message = null)
        {
            if (item == null || staff == null)
                return null;

            var log = new OrderedItemLog();

            log.ItemID = item.ID;
            log.StaffID = staff.ID;
            log.Action = action;
            log.ActionTime = actionTime;
            log.Message = message;

            return log;
        }

        /// <summary>
        /// Takes the IDs as given with no checks, so it works even when only the IDs are known and
        /// no data objects are loaded.
        /// </summary>
        public static OrderedItemLog Create(ulong itemID, ulong staffID, OrderedItemActions action, DateTime actionTime, string message = null)
        {
            var log = new OrderedItemLog();

            log.ItemID = itemID;
            log.StaffID = staffID;
            log.Action = action;
            log.ActionTime = actionTime;
            log.Message = message;

            return log;
        }

        /// <summary>
        /// Copies the staff ID and the time from the item's LastStaffID and LastUpdate, so the item
        /// must already carry the change being logged. A null item gives null.
        /// </summary>
        public static OrderedItemLog Create(OrderedItemData item, OrderedItemActions action, string message = null)
        {
            if (item == null)
                return null;

            var log = new OrderedItemLog();

            log.ItemID = item.ID;
            log.StaffID = item.LastStaffID;
            log.Action = action;
            log.ActionTime = item.LastUpdate;
            log.Message = message;

            return log;
        }
    }
}
