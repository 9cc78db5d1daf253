/*
 * Protobuf message that asks the update provider for one chunk of a package: the platform and
 * version, the byte offset to start at, and the most bytes wanted. The fields are numbered 1 to 4
 * for the wire format. The private parameterless constructor lets protobuf-net create instances
 * when deserializing.
 */
using System;
using ProtoBuf;

namespace Coffee.Data
{
    [ProtoContract]
    internal class GetBinaryRequest
    {
        [ProtoMember(1)]
        public Platforms Platform
        {
            get;
            private set;
        }

        [ProtoMember(2)]
        public string Version
        {
            get;
            private set;
        }

        [ProtoMember(3)]
        public long Offset
        {
            get;
            private set;
        }

        [ProtoMember(4)]
        public long Limit
        {
            get;
            private set;
        }

        private GetBinaryRequest()
        {
        }

        public GetBinaryRequest(Platforms platform, string version, long offset, long limit)
        {
            this.Platform = platform;
            this.Version = version;
            this.Offset = offset;
            this.Limit = limit;
        }
    }
}
