/*
 * Defines two request messages that can be serialized both as data contracts and with protobuf:
 * one asks to merge one order into another, and one asks to set a single state on a batch of
 * ordered items. The private parameterless constructors are there for the serializers, and callers
 * use the public ones. The private setters keep the values fixed once a message is built. A
 * receiver checks IsValid before acting on either message.
 */
using ProtoBuf;
using Coffee.Business;
using System.Runtime.Serialization;
using Coffee.Services;
using Shark;

namespace Coffee.Data
{
    [DataContract]
    [ProtoContract]
    public class OrderMergeData
    {
        [DataMember]
        [ProtoMember(1)]
        public Order Source
        {
            get;
            private set;
        }

        [DataMember]
        [ProtoMember(2)]
        public Order Target
        {
            get;
            private set;
        }

        private OrderMergeData() { }

        /// <summary>
        /// Both orders must exist, sit on a real table (TableID above zero) and be available, and
        /// they must differ, so merging an order into itself fails on the ID check.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return
                    Source != null &&
                    Source.TableID > 0 &&
                    Target != null &&
                    Target.TableID > 0 &&
                    Source.Available &&
                    Target.Available &&
                    Source.ID != Target.ID;
            }
        }

        public OrderMergeData(Order source, Order target)
        {
            Source = source;
            Target = target;
        }
    }

    [DataContract]
    [ProtoContract]
    public class OrderedItemStateAddData
    {
        [DataMember]
        [ProtoMember(1)]
        public OrderedItem[] Items
        {
            get;
            private set;
        }

        [DataMember]
        [ProtoMember(2)]
        public OrderedItemStates State
        {
            get;
            private set;
        }

        private OrderedItemStateAddData() { }

        public bool IsValid
        {
            get
            {
                // A null or empty batch counts as invalid, not as a request that does nothing.
                if (Items == null || Items.Length == 0)
                    return false;

                for (int i = 0; i < Items.Length; i++)
                {
                    // One null or unavailable item, or an item whose order is missing or
                    // unavailable, makes the whole batch invalid.
                    if (Items[i] == null || !Items[i].Available || Items[i].Order == null || !Items[i].Order.Available)
                        return false;
                }

                return true;
            }
        }

        public OrderedItemStateAddData(OrderedItemStates state, params OrderedItem[] items)
        {
            Items = items;
            State = state;
        }
    }
}
