/*
 * Records one action taken on an order: the order ID, the staff ID, the action, when it happened
 * and an optional message, with fixed protobuf field numbers 1 to 5 and DataContract members. The
 * setters are private, so values are set only through the three Create overloads. The overloads
 * differ in where they get their values: raw IDs, order and staff objects, or the order's own
 * last-change fields.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Coffee.Data
{
    [DataContract]
    [ProtoContract]
    public class OrderLog
    {
        [DataMember]
        [ProtoMember(1)]
        public ulong OrderID { get; private set; }

        [DataMember]
        [ProtoMember(2)]
        public ulong StaffID { get; private set; }

        [DataMember]
        [ProtoMember(3)]
        public OrderActions Action { get; private set; }

        [DataMember]
        [ProtoMember(4)]
        public DateTime ActionTime { get; private set; }

        [DataMember]
        [ProtoMember(5)]
        public String Message { get; private set; }

        /// <summary>
        /// Private so outside code must go through Create, while protobuf-net can still build an
        /// instance with it before filling the properties.
        /// </summary>
        private OrderLog()
        {
        }

        /// <summary>
        /// Does no checks at all, so zero IDs or a default time are stored exactly as given.
        /// </summary>
        public static OrderLog Create(ulong orderID, ulong staffID, OrderActions action, DateTime actionTime, string message = null)
        {
            var log = new OrderLog();

            log.OrderID = orderID;
            log.StaffID = staffID;
            log.Action = action;
            log.ActionTime = actionTime;
            log.Message = message;

            return log;
        }

        /// <summary>
        /// Returns null instead of throwing when either object is missing, so callers must check
        /// the result before sending it on.
        /// </summary>
        public static OrderLog Create(OrderData order, StaffData staff, OrderActions action, DateTime actionTime, string message = null)
        {
            if (order == null || staff == null)
                return null;

            var log = new OrderLog();

            log.OrderID = order.ID;
            log.StaffID = staff.ID;
            log.Action = action;
            log.ActionTime = actionTime;
            log.Message = message;

            return log;
        }

        /// <summary>
        /// Takes the staff ID and the time from the order's LastStaffID and LastUpdate, so the log
        /// shows whoever last changed the order and when. A null order gives null.
        /// </summary>
        public static OrderLog Create(OrderData order, OrderActions action, string message = null)
        {
            if (order == null)
                return null;

            var log = new OrderLog();

            log.OrderID = order.ID;
            log.StaffID = order.LastStaffID;
            log.Action = action;
            log.ActionTime = order.LastUpdate;
            log.Message = message;

            return log;
        }
    }
}
