/*
 * Serializable request that carries an order with an extra fee and a discount for both
 * DataContract and protobuf; member numbers 1 to 3 fix the protobuf layout. IsValid requires a
 * non-null order that is Available.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using Coffee.Business;

namespace Coffee.Data
{
	[DataContract]
	[ProtoContract]
	public class OrderExtraFeeUpdateData
	{
		[DataMember]
		[ProtoMember(1)]
		public Business.Order Order { get; private set; }
		[DataMember]
		[ProtoMember(2)]
		public AppliedFee Extra { get; private set; }
		[DataMember]
		[ProtoMember(3)]
		public AppliedFee Discount { get; private set; }

		/// <summary>
		/// Parameterless constructor for the serializers.
		/// </summary>
		private OrderExtraFeeUpdateData() { }

		public bool IsValid
		{
			get { return Order != null && Order.Available; }
		}

		public OrderExtraFeeUpdateData(Business.Order order, AppliedFee extra, AppliedFee discount)
		{
			Order = order;
			Extra = extra;
			Discount = discount;
		}
	}
}
