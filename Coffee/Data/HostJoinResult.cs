using Shark.Common;

using Coffee.Data;
using ProtoBuf;

namespace Coffee.Data
{
    /// <summary>
    /// Host response to a join request from one of its clients.
    /// </summary>
    [ProtoContract]
    public class HostJoinResult
    {
        /// <summary>
        /// Gets the client token identifier that host placed.
        /// </summary>
        [ProtoMember(1)]
        internal int TokenID { get; private set; }

        /// <summary>
        /// Gets the client session that host generated.
        /// </summary>
        [ProtoMember(2)]
        internal string Session { get; private set; }

        /// <summary>
        /// ProtoBuf creates the instance through this parameterless constructor and then fills both
        /// members through their private setters.
        /// </summary>
        private HostJoinResult()
        {
        }

        internal HostJoinResult(int tokenID, string session)
        {
            this.TokenID = tokenID;
            this.Session = session;
        }
    }
}
