/*
 * Business object for a table group. Name and IsOnlineOnly are read from its TableGroupData record
 * on each access, and Tables comes from the "TableGroup.Tables" service, or an empty array on its
 * fallback path.
 */
using System.Runtime.Serialization;
using Coffee.Common;
using Coffee.Data;
using ProtoBuf;


namespace Coffee.Business
{
	[DataContract]
	[ProtoContract]
	public class TableGroup: BusinessData<TableGroup, TableGroupData>
	{
		[DataMember]
		[ProtoMember(1)]
		public override ulong ID { get; protected set; }

		protected override TableGroupData DefaultData
		{
			get { return TableGroupData.Create(0, string.Empty, false, GlobalSettings.BeginOfTime, GlobalSettings.BeginOfTime); }
		}

		public Table[] Tables
		{
			get { return Call<Table[]>("TableGroup.Tables", new Table[0]); }
		}

		public string Name
		{
			get { return Data.Name; }
		}

		public bool IsOnlineOnly
		{
			get { return Data.IsOnlineOnly; }
		}
	}
}
