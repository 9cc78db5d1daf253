/*
 * Wraps a PrinterData record as a printer with a name, a default flag and the printing groups
 * whose IDs it stores.
 */
namespace Coffee.Business
{
	using System.Runtime.Serialization;
	using ProtoBuf;
	using Coffee.Common;
	using Coffee.Data;
	
	[ProtoContract, DataContract]
	public class Printer : BusinessData<Printer, PrinterData>
	{
		[ProtoMember(1), DataMember]
		public override ulong ID
		{
			get;
			protected set;
		}
		
		protected override PrinterData DefaultData
		{
			get { return PrinterData.Create(0, string.Empty, null, 0, false, GlobalSettings.BeginOfTime, GlobalSettings.BeginOfTime); }
		}

		public PrintingGroup[] Groups
		{
			get
			{
				// Without stored IDs an empty array is returned, not null; otherwise each ID is
				// looked up in order, one PrintingGroup.Get call per entry.
				if(Data.GroupIDs == null)
					return new PrintingGroup[0];
				
				var groups = new PrintingGroup[Data.GroupIDs.Length];
				for(int i = 0; i < groups.Length; i++)
					groups[i] = PrintingGroup.Get(Data.GroupIDs[i]);
				
				return groups;
			}
		}
		
		public bool IsDefault
		{
			get { return Data.IsDefault; }
		}
		
		public string Name
		{
			get { return Data.Name; }
		}
	}
}
