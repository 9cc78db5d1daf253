/*
 * Describes one currency by identifier, display name, conversion factor and format string, and
 * duplicates itself through Create.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Coffee.Data
{
    [ProtoContract]
    [DataContract]
    public class CurrencyData : ITimeBasedData, IIndexedData, ICloneable<CurrencyData>
    {
        #region Constructors
        [DataMember] [ProtoMember( 1 )] public ulong    ID           { get; private set; }
        [DataMember] [ProtoMember( 2 )] public string   Name         { get; private set; }
        [DataMember] [ProtoMember( 3 )] public decimal  Conversion   { get; private set; }
        [DataMember] [ProtoMember( 4 )] public DateTime CreationTime { get; private set; }
        [DataMember] [ProtoMember( 5 )] public DateTime LastUpdate   { get; private set; }
        /// <summary>
        /// Unlike the other properties, FormatString has a public setter, so it can change after
        /// creation.
        /// </summary>
        [DataMember] [ProtoMember( 6 )] public string   FormatString { get; set; }

        private CurrencyData( ) { }

        /// <summary>
        /// Returns null instead of an object when conversion is zero, so callers must check the
        /// result.
        /// </summary>
        public static CurrencyData Create( ulong id, string name, decimal conversion, string formatString, DateTime creationTime, DateTime lastUpdate )
        {
            if ( conversion == 0 )
                return null;

            return new CurrencyData
            {
                ID           = id,
                Name         = name,
                Conversion   = conversion,
                CreationTime = creationTime,
                LastUpdate   = lastUpdate,
                FormatString = formatString
            };
        }
        #endregion

        public override string ToString( )
        {
            return Name;
        }

        #region ICloneable Members
        /// <summary>
        /// Goes through Create, so an instance whose Conversion is zero clones to null. Create
        /// itself never builds such an instance.
        /// </summary>
        public CurrencyData Clone( )
        {
            return Create( ID, Name, Conversion, FormatString, CreationTime, LastUpdate );
        }
        #endregion /ICloneable Members
    }
}
