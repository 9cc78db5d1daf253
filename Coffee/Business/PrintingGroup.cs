/*
 * Business object for a printing group. Name and Description are read from its PrintingGroupData
 * record on each access, and Printers asks the "PrintingGroup.Printers" service for its printers,
 * with an empty array as the fallback.
 */
using System.Runtime.Serialization;
using Coffee.Common;
using Coffee.Data;
using ProtoBuf;


namespace Coffee.Business
{
	[DataContract]
	[ProtoContract]
	public class PrintingGroup: BusinessData<PrintingGroup, PrintingGroupData>
	{
		[DataMember]
		[ProtoMember(1)]
		public override ulong ID { get; protected set; }

		protected override PrintingGroupData DefaultData
		{
			get { return PrintingGroupData.Create(0, string.Empty, string.Empty, GlobalSettings.BeginOfTime, GlobalSettings.BeginOfTime); }
		}

		public Printer[] Printers
		{
			get { return Call<Printer[]>("PrintingGroup.Printers", new Printer[0]); }
		}

		public string Name
		{
			get { return Data.Name; }
		}

		public string Description
		{
			get { return Data.Description; }
		}
	}
}
