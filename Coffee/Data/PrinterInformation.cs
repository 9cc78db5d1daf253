using ProtoBuf;

namespace Coffee.Data
{
    /// <summary>
    /// Represents a single printer
    /// </summary>
	[ProtoContract]
	public class PrinterInformation
	{
		#region Public Properties
		/// <summary>
		/// The printer's name
		/// </summary>
		[ProtoMember(1)]
		public string PrinterName { get; private set; }
		/// <summary>
		/// The printer's paper width (in inches)
		/// </summary>
		[ProtoMember(2)]
		public int PaperWidth { get; private set; }
		/// <summary>
		/// Indicates whether the printer is the Windows system default
		/// </summary>
		[ProtoMember(3)]
		public bool IsDefault { get; private set; }
		#endregion
		#region Constructors
		/// <summary>
		/// The parameterless constructor lets protobuf-net create instances; properties are only
		/// filled by deserialization.
		/// </summary>
		private PrinterInformation() { }
		#endregion
	}
}
