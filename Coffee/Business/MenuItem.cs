/*
 * Wraps a MenuItemData record as a sellable menu entry. Its properties read from Data, and the
 * menu group and printing group are looked up by the IDs stored there. ToOrderingItem packs the
 * record with a chosen extra fee, discount, scale and note into an OrderingItem.
 */
namespace Coffee.Business
{
	using Coffee.Common;
	using Coffee.Data;
	using ProtoBuf;
	using Shark;
	using System.Runtime.Serialization;
	
	[ProtoContract, DataContract]
	public partial class MenuItem : BusinessData<MenuItem, MenuItemData>
	{
		[ProtoMember(1), DataMember]
		public override ulong ID
		{
			get;
			protected set;
		}
		
		protected override MenuItemData DefaultData
		{
			get { return MenuItemData.Create(0, string.Empty, string.Empty, 0, 0, false, null, 0, GlobalSettings.BeginOfTime, GlobalSettings.BeginOfTime); }
		}
		
		public string Name
		{
			get { return Data.Name; }
		}
		
		public string SKU
		{
			get { return Data.SKU; }
		}
		
		public bool Scalable
		{
			get { return Data.Scalable; }
		}
		
		public Price Price
		{
			// The stored price is combined with the configured default currency through Price's ^
			// operator, and the configuration is read again on each call.
			get { return Data.Price ^ Configuration.DefaultCurrency; }
		}

		public MenuGroup Group
		{
			get { return MenuGroup.Get(Data.MenuGroupID); }
		}
		
		public PrintingGroup PrintingGroup
		{
			get { return PrintingGroup.Get(Data.PrintingGroupID); }
		}

		public OrderingItem ToOrderingItem(AppliedFee extraFee, AppliedFee discount, decimal scale, string note)
		{
			Staff staff = Staff.CurrentStaff;
			return OrderingItem.Create(Data, extraFee, discount, scale, note);
		}
	}
}
