/*
 * Describes moving an order from one table to another and decides whether that move may go ahead.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Serializable = System.SerializableAttribute;
using ProtoBuf;

using Coffee.Common;

namespace Coffee.Data
{
    [DataContract, ProtoContract]
    public class OrderMoveData
    {
        [DataMember, ProtoMember(1)]
        public Business.Order Order { get; private set; }

        [DataMember, ProtoMember(2)]
        public Business.Table From { get; private set; }

        [DataMember, ProtoMember(3)]
        public Business.Table To { get; private set; }

        private OrderMoveData() { }

        /// <summary>
        /// The leading test is the ternary condition: the same ID at both ends with From offline
        /// gives false. Otherwise the order and both tables must be available, table IDs positive,
        /// To empty and From holding this order.
        /// </summary>
        public bool IsValid => From != null && To != null && !From.IsOnline && From.ID == To.ID ? false : (
            Order != null && Order.Available &&
            From != null && From.ID > 0 && From.Available &&
            To != null && To.ID > 0 && To.Available && To.Order == null &&
            From.Order != null && From.Order.ID == Order.ID);

        public OrderMoveData(Business.Order order, Business.Table from, Business.Table to)
        {
            Order = order;
            From = from;
            To = to;
        }
    }
}
