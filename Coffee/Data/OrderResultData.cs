/*
 * Reply object pairing order records with ordered-item records, serialized with DataContract and
 * protobuf. Every Create overload ends in the array-and-array one: lists become arrays, and single
 * records become one- or two-element arrays. A null list stays null rather than becoming an empty
 * array.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Coffee.Data
{
	[DataContract]
	[ProtoContract]
	public class OrderResultData
	{
		[DataMember]
		[ProtoMember(1)]
		public OrderData[] Orders { get; private set; }
		[DataMember]
		[ProtoMember(2)]
		public OrderedItemData[] Items { get; private set; }

		private OrderResultData() { }

		public static OrderResultData Create(OrderData[] orders, OrderedItemData[] items)
		{
			OrderResultData result = new OrderResultData();
			result.Orders = orders;
			result.Items = items;
			return result;
		}

		public static OrderResultData Create(List<OrderData> orders, OrderedItemData[] items)
		{
			return Create(orders == null ? null : orders.ToArray(), items);
		}

		public static OrderResultData Create(OrderData[] orders, List<OrderedItemData> items)
		{
			return Create(orders, items == null ? null : items.ToArray());
		}

		/// <summary>
		/// Converting the item list leads to the List-and-array overload, which converts the order
		/// list in turn.
		/// </summary>
		public static OrderResultData Create(List<OrderData> orders, List<OrderedItemData> items)
		{
			return Create(orders, items == null ? null : items.ToArray());
		}

		/// <summary>
		/// A null order still yields a one-element array holding null, not a null array.
		/// </summary>
		public static OrderResultData Create(OrderData order, List<OrderedItemData> items)
		{
			return Create(new OrderData[] { order }, items);
		}

		public static OrderResultData Create(OrderData order1, OrderData order2, List<OrderedItemData> items)
		{
			return Create(new OrderData[] { order1, order2 }, items);
		}

		public static OrderResultData Create(OrderData order, OrderedItemData item)
		{
			return Create(new OrderData[] { order }, new OrderedItemData[] { item });
		}
	}
}
