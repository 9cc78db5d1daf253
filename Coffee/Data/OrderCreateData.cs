/*
 * Carries a table and the items to order on it, marked for both data-contract and protobuf
 * serialization, and checks whether the table can take a new order.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using Coffee.Business;

namespace Coffee.Data
{
    [DataContract, ProtoContract]
    public class OrderCreateData
    {
        [DataMember, ProtoMember(1)]
        public Table Table { get; private set; }

        [DataMember, ProtoMember(2)]
        public OrderingItem[] Items { get; private set; }

        /// <summary>
        /// Private, so code outside the class must use the two-argument constructor.
        /// </summary>
        private OrderCreateData() { }

        public bool IsValid
        {
            get
            {
                // Only the table is checked: it must be non-null, have a positive ID, be available
                // and have no order. Items are not inspected, and a null Table gives false instead
                // of throwing.
                return Table != null && Table.ID > 0 && Table.Available && Table.Order == null;
            }
        }

        public OrderCreateData(Table table, OrderingItem[] items)
        {
            Table = table;
            Items = items;
        }
    }
}
