/*
 * Request to move ordered items from a source table to a target table, serializable through
 * protobuf members 1 to 3 and DataContract. Properties are set only by the public constructor or a
 * serializer, and IsValid checks the whole request.
 */
using Shark;
using System.Runtime.Serialization;
using Coffee.Business;

namespace Coffee.Data
{
	[ProtoBuf.ProtoContract]
	[DataContract]
	public class OrderSplitData
	{
		private OrderSplitData ()
		{}

		public OrderSplitData (Table source, Table target, OrderedItem [] items)
		{
			Source = source;
			Target = target;
			Items = items;
		}

		[ProtoBuf.ProtoMember(1)]
		[DataMember]
		public Table Source
		{
			get;
			private set;
		}

		[ProtoBuf.ProtoMember(2)]
		[DataMember]
		public Table Target
		{
			get;
			private set;
		}

		[ProtoBuf.ProtoMember(3)]
		[DataMember]
		public OrderedItem [] Items
		{
			get;
			private set;
		}

		public bool IsValid
		{
			get
			{
				// Both tables need positive IDs and must be available, the source must carry an
				// available order, and at least one item is required; the items themselves are not
				// inspected.
				return Source != null && Source.ID > 0 &&
						Target != null && Target.ID > 0 &&
						Source.Order != null &&
						Source.Available && Target.Available &&
						Source.Order.Available &&
						Items != null && Items.Length > 0;
			}
		}
	}
}
