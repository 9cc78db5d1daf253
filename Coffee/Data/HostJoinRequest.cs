/*
 * Protobuf message with a joining host's port, a time and a primary flag; the private
 * parameterless constructor serves deserialization while the setters stay private.
 */
using System;

namespace Coffee.Data
{
	[ProtoBuf.ProtoContract]
	public class HostJoinRequest
	{
		[ProtoBuf.ProtoMember(1)]
		internal int				Port			{ get; private set; }
		[ProtoBuf.ProtoMember(2)]
		internal DateTime			Time			{ get; private set; }
		[ProtoBuf.ProtoMember(3)]
		internal bool				IsPrimary		{ get; private set; }

		private HostJoinRequest()
		{
		}

		internal HostJoinRequest(int port, DateTime time, bool isPrimary)
		{
			Port			= port;
			Time			= time;
			IsPrimary		= isPrimary;
		}
	}
}
