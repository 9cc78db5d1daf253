/*
 * Groups print table fragments under a page ID for serialization.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace Coffee.Data
{
    [DataContract]
    [ProtoContract]
    public class PrintPageData
    {
        #region Constructors
        [DataMember] [ProtoMember( 1 )] public ulong          ID        { get; private set; }
        [DataMember] [ProtoMember( 2 )] public PrintTableData[] Fragments { get; private set; }

        private PrintPageData( ) { }

        /// <summary>
        /// Keeps the array it receives, so a caller that passes its own array shares it with this
        /// object.
        /// </summary>
        public PrintPageData( ulong id, params PrintTableData[] fragments )
        {
            ID        = id;
            Fragments = fragments;
        }
        #endregion /Constructors
    }
}
