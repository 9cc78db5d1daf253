using System;
using ProtoBuf;

namespace Coffee.Data
{
    [ProtoContract]
    public class UpdateInformationData
    {
        [ProtoMember(1)]
        public Int64 Size
        {
            get;
            private set;
        }

        [ProtoMember(2)]
        public String Version
        {
            get;
            private set;
        }

        [ProtoMember(3)]
        public Platforms Platform
        {
            get;
            private set;
        }

        private UpdateInformationData()
        {
        }

        /// <summary>
        /// Derived, not a proto member. A null Version yields just the extension.
        /// </summary>
        public String FileName
        {
            get
            {
                switch (Platform)
                {
                    case Platforms.Android:
                        return this.Version + ".apk";
                    case Platforms.WindowsPC:
                        return this.Version + ".zip";
                    // Unknown and any unlisted platform value fall back to ".bin".
                    default:
                        return this.Version + ".bin";
                }
            }
        }
    }
}
