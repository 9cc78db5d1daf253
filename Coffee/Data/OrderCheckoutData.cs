/*
 * Snapshot of an order taken for checkout, serializable by both protobuf and DataContract,
 * recording the item count and both prices alongside a print flag so a receiver can tell whether
 * the order changed since.
 */
using Coffee.Business;

namespace Coffee.Data
{
	[ProtoBuf.ProtoContract]
	[System.Runtime.Serialization.DataContract]
	public class OrderCheckoutData
	{
		[System.Runtime.Serialization.DataMember, ProtoBuf.ProtoMember(1)]
		public Order			Order { get; private set; }
		[System.Runtime.Serialization.DataMember, ProtoBuf.ProtoMember(2)]
		public int				ItemCount { get; private set; }
		[System.Runtime.Serialization.DataMember, ProtoBuf.ProtoMember(3)]
		public Price			TotalPrice { get; private set; }
		[System.Runtime.Serialization.DataMember, ProtoBuf.ProtoMember(4)]
		public Price			CheckoutPrice { get; private set; }

		[System.Runtime.Serialization.DataMember, ProtoBuf.ProtoMember(5)]
		public bool				Print { get; private set; }

		private OrderCheckoutData()
		{

		}

		/// <summary>
		/// True only while the order exists and is available and its item count, checkout price and
		/// total price still equal the captured values; for example, an item added after
		/// construction makes Items.Length differ from ItemCount.
		/// </summary>
		public bool IsValid
		{
			get { return Order != null && Order.Available && (Order.Items.Length == ItemCount) && Order.CheckoutPrice == CheckoutPrice && Order.TotalPrice == TotalPrice; }
		}

		public OrderCheckoutData(Order order, bool print)
		{
			Order			= order;
			ItemCount		= order.Items.Length;
			TotalPrice		= order.TotalPrice;
			CheckoutPrice	= order.CheckoutPrice;
			Print			= print;
		}
	}
}
