/*
 * Pairs a client ID with a staff member for registration, with both members numbered for protobuf.
 */
using System;
using Coffee.Business;

namespace Coffee.Data
{
	using Coffee.Common;

	using ProtoBuf;

	using System.Runtime.Serialization;

	[DataContract]
	[ProtoContract]
	public class StaffRegisterData
	{
		[ProtoMember(1)]
		public Int32 ClientID { get; private set; }

		[ProtoMember(2)]
		public Staff Staff { get; private set; }

		private StaffRegisterData() { }

		public Boolean IsValid
		{
			// Valid only with an available staff member and a ClientID above 2800, so 2800 fails
			// and 2801 passes.
			get { return this.Staff != null && this.Staff.Available && this.ClientID > 2800; }
		}

		public StaffRegisterData(Int32 ID, Staff staff)
		{
			this.ClientID = ID;
			this.Staff = staff;
		}
	}
}
