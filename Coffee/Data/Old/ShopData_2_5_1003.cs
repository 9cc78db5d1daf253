/*
 * Holds one snapshot of shop records as arrays plus a configuration, with printers held in their
 * own PrinterData_2_5_1003 type, marked for both protobuf and data-contract serialization.
 */
using System;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;
using ProtoBuf;
using Shark;
namespace Coffee.Data.Old
{
	[ProtoContract]
	[DataContract]
	public class ShopData_2_5_1003
	{
		/// <summary>
		/// The protobuf form identifies members by these numbers (1 to 14), so each must stay
		/// unique and unchanged.
		/// </summary>
		[ProtoMember(1)]
	    [DataMember]
		public TableData[] Tables { get; set; }

		[DataMember]
		[ProtoMember(2)]
		public OrderData[] Orders { get; set; }

		[ProtoMember(3)]
		[DataMember]
		public OrderedItemData[] OrderedItems { get; set; }

		[DataMember]
		[ProtoMember(4)]
		public FeeData[] Fees { get; set; }

		[DataMember]
		[ProtoMember(5)]
		public MenuItemData[] MenuItems { get; set; }

		[ProtoMember(6)]
		[DataMember]
		public MenuGroupData[] MenuGroups { get; set; }

		[DataMember]
	    [ProtoMember(7)]
	    public TableGroupData[] TableGroups { get; set; }

		[DataMember]
		[ProtoMember(8)]
		public StaffData[] Staffs { get; set; }
		
		[ProtoMember(9)]
		[DataMember]
		public CurrencyData[] Currencies { get; set; }

		[ProtoMember(10)]
		[DataMember]
		public NoteData[] Notes { get; set; }

		[DataMember]
		[ProtoMember(11)]
		public PrinterData_2_5_1003[] Printers { get; set; }

		[ProtoMember(12)]
		[DataMember]
		public PrintingGroupData[] PrintingGroups { get; set; }

		[ProtoMember(13)]
		[DataMember]
		public ConfigurationData Configuration { get; set; }

		/// <summary>
		/// Keys are DataTypes values, so a singular alias such as Table lands on the same key as
		/// Tables.
		/// </summary>
		[ProtoMember(14)]
		[DataMember]
		public System.Collections.Generic.Dictionary<DataTypes, UInt64[]> ExistingRecords { get; set; }

		private ShopData_2_5_1003() {}
		
		/// <summary>
		/// With the constructor private, Create is the only public way to build an instance.
		/// </summary>
		public static ShopData_2_5_1003 Create()
		{
			return new ShopData_2_5_1003();
		}
	}
}
