/*
 * Packs an order and the items to add to it into one message that can be serialized with both
 * ProtoBuf and data contracts. When the message is built, it records the order's last update time
 * as a checkpoint.
 */
using System;
using System.Runtime.Serialization;
using Coffee.Business;
using Coffee.Common;
using ProtoBuf;
using Shark.Components;

namespace Coffee.Data
{
    [ProtoContract, DataContract]
    public class OrderedItemAddData
    {
        [ProtoMember(1), DataMember]
        public Order Order { get; private set; }
        [ProtoMember(2), DataMember]
        public OrderingItem[] Items { get; private set; }
        [ProtoMember(3), DataMember]
        public DateTime CheckPoint { get; private set; }

        private OrderedItemAddData() { }

        public bool IsValid => Order != null && Order.Available && Items != null && Items.Length > 0 && Order.TableID != 0;

        public OrderedItemAddData(Order order, OrderingItem[] items)
        {
            Order = order;
            // A null order gets GlobalSettings.BeginOfTime as its checkpoint instead of throwing,
            // and IsValid then reports the data as invalid.
            CheckPoint = order == null ? GlobalSettings.BeginOfTime : order.LastUpdate;
            Items = items;
        }
    }
}
