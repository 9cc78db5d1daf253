/*
 * Carries an ordered item and a decimal scale value for it. It can be serialized by protobuf and
 * by data contracts, and IsValid gates its use.
 */
namespace Coffee.Data
{
	using System;

	using Coffee.Common;
	using Coffee.Business;
	using Coffee.Synchronization;

	using System.Runtime.Serialization;
	using ProtoBuf;

	[DataContract]
    [ProtoContract]
    public class OrderedItemScaleUpdateData
    {
	    [DataMember]
	    [ProtoMember(1)]
		public OrderedItem Item { get; private set; }

		[DataMember]
		[ProtoMember(2)]
		public decimal Scale { get; private set; }

	    /// <summary>
	    /// Parameterless constructor for serializers; code callers use the two-argument
	    /// constructor.
	    /// </summary>
	    private OrderedItemScaleUpdateData() { }

		public Boolean IsValid
		{
			// The item and its order must both exist and be available, and each null check comes
			// before its Available read.
			get { return this.Item != null && this.Item.Available && this.Item.Order != null && this.Item.Order.Available; }
		}

	    public OrderedItemScaleUpdateData(OrderedItem item, decimal scale)
	    {
            this.Item = item;
			this.Scale = scale;
	    }
    }
}
