/*
 * Carries a query for finished orders of one day, paged by Limit and Offset, serializable through
 * both protobuf and DataContract.
 */
using System;
using System.Runtime.Serialization;
using Serializable = System.SerializableAttribute;
using ProtoBuf;

using Coffee.Common;

namespace Coffee.Data
{
    [ProtoContract, DataContract]
    public class FinishedOrderQueryData
    {
        [DataMember, ProtoMember(1)]
        public DateTime Day { get; private set; }

        [DataMember, ProtoMember(2)]
        public int Limit { get; private set; }

        [DataMember, ProtoMember(3)]
        public int Offset { get; private set; }

        /// <summary>
        /// Used by the serializers, which fill the private setters.
        /// </summary>
        private FinishedOrderQueryData() { }

        public FinishedOrderQueryData(DateTime day, int limit, int offset)
        {
            Day = day;
            Limit = limit;
            Offset = offset;
        }
    }
}
