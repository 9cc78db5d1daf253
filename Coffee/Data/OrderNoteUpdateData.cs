/*
 * Payload pairing an order with note text for both the protobuf and DataContract serializers; the
 * private parameterless constructor lets serializers create instances.
 */
using System.Runtime.Serialization;
using Coffee.Business;

namespace Coffee.Data
{
	[ProtoBuf.ProtoContract]
	[DataContract]
	public class OrderNoteUpdateData
	{
		private OrderNoteUpdateData ()
		{}

		public OrderNoteUpdateData (Order order, string noteText)
		{
			Order = order;
			NoteText = noteText;
		}

		[ProtoBuf.ProtoMember(1)]
		[DataMember]
		public Order Order
		{
			get;
			private set;
		}

		[ProtoBuf.ProtoMember(2)]
		[DataMember]
		public string NoteText
		{
			get;
			private set;
		}

		public bool IsValid
		{
			get
			{
				// NoteText is not checked, so null or empty text still counts as valid.
				return Order != null && Order.Available;
			}
		}
	}
}
