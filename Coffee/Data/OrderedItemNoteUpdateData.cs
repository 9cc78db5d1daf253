/*
 * Carries an ordered item and the note text to set on it. It can be serialized by protobuf and by
 * data contracts under member numbers 1 and 2.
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
    public class OrderedItemNoteUpdateData
    {
		[DataMember]
		[ProtoMember(1)]
		public OrderedItem Item { get; private set; }

		[DataMember]
		[ProtoMember(2)]
		public String NoteText { get; private set; }

        private OrderedItemNoteUpdateData() { }

		public Boolean IsValid
		{
			// Only the item is checked here, not its order, so a null or empty NoteText still
			// counts as valid.
			get { return this.Item != null && this.Item.Available; }
		}

        public OrderedItemNoteUpdateData(OrderedItem item, String noteText)
        {
            this.Item = item;
            this.NoteText = noteText;
        }
    }
}
