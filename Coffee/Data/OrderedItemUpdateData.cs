/*
 * Carries one pending change to an ordered item. Each constructor sets the item and one kind of
 * change, either fees, a scale or a note, and leaves the other fields null or 0m. IsValid reports
 * whether the item and its order still exist and are available.
 */
namespace Coffee.Data
{
	using Coffee.Business;

	public class OrderedItemUpdateData
	{
		public OrderedItem Item
		{
			get;
			private set;
		}
		
		public AppliedFee ExtraFee
		{
			get;
			private set;
		}
		
		public AppliedFee Discount
		{
			get;
			private set;
		}

		public string NoteText
		{
			get;
			private set;
		}
		
		public decimal Scale
		{
			get;
			private set;
		}

		public OrderedItemUpdateData(OrderedItem item, AppliedFee extraFee, AppliedFee discount)
		{
			this.Item = item;
			this.Scale = 0m;
			this.ExtraFee = extraFee;
			this.Discount = discount;
			this.NoteText = null;
		}
		
		public OrderedItemUpdateData(OrderedItem item, decimal scale)
		{
			this.Item = item;
			this.Scale = scale;
			this.ExtraFee = null;
			this.Discount = null;
			this.NoteText = null;
		}

		public OrderedItemUpdateData(OrderedItem item, string noteText)
		{
			this.Item = item;
			this.Scale = 0m;
			this.ExtraFee = null;
			this.Discount = null;
			this.NoteText = noteText;
		}
		
		public bool IsValid
		{
			// Checks run left to right, so a null item or order stops before Available is read.
			get { return Item != null && Item.Available && Item.Order != null && Item.Order.Available; }
		}
	}
}
