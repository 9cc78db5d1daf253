/*
 * Carries an ordered item together with its new extra fee and discount. It can be serialized by
 * protobuf and by data contracts under member numbers 1 to 3, and IsValid gates its use.
 */
namespace Coffee.Data
{
	using System;

	using Coffee.Common;
	using Coffee.Business;
	using Coffee.Synchronization;

	using System.Runtime.Serialization;

	using ProtoBuf;

    [ProtoContract]
    [DataContract]
    public class OrderedItemExtraFeeUpdateData
    {
		[DataMember]
		[ProtoMember(1)]
        public OrderedItem Item { get; private set; }
        
        [ProtoMember(2)]
        [DataMember]
        public AppliedFee ExtraFee { get; private set; }
        
        [DataMember]
        [ProtoMember(3)]
        public AppliedFee Discount { get; private set; }

        private OrderedItemExtraFeeUpdateData() { }

        public Boolean IsValid
        {
            // Each Available check runs only after its object is known to be non-null, so a
            // missing item or order gives false instead of throwing.
            get { return this.Item != null && this.Item.Available && this.Item.Order != null && this.Item.Order.Available; }
        }

        public OrderedItemExtraFeeUpdateData(OrderedItem item, AppliedFee extra, AppliedFee discount)
        {
            this.Item = item;
            this.ExtraFee = extra;
            this.Discount = discount;
        }
    }
}
