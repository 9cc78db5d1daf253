/*
 * Describes a fee by its type, group index, percentage and fixed amount, and by a window of
 * months, days, hours and applying weekdays in which it holds. Create forwards to the private full
 * constructor, and Clone feeds that same constructor the current values. Every property has a
 * private setter, so changing a fee means building a new object.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Coffee.Data
{
#pragma warning disable 1591
    [DataContract]
    [ProtoContract]
    public class FeeData : ITimeBasedData, IIndexedData, ICloneable<FeeData>
    {
        #region Constructors
        [DataMember] [ProtoMember( 1 )] [SuppressMessage( "ReSharper", "InconsistentNaming" )] public ulong      ID              { get; private set; }
        [DataMember] [ProtoMember( 2 )] public string  Name            { get; private set; }
        [DataMember] [ProtoMember( 3 )] public uint    GroupIndex      { get; private set; }
        [DataMember] [ProtoMember( 4 )] public FeeTypes Type            { get; private set; }
        [DataMember] [ProtoMember( 5 )] public decimal PercentageValue { get; private set; }
        [DataMember] [ProtoMember( 6 )] public Price   FixedValue      { get; private set; }
        [DataMember] [ProtoMember( 7 )] public uint    StartMonth      { get; private set; }
        [DataMember] [ProtoMember( 8 )] public uint    EndMonth        { get; private set; }
        [DataMember] [ProtoMember( 9 )] public uint    StartDay        { get; private set; }
        [DataMember] [ProtoMember( 10 )] public uint    EndDay          { get; private set; }
        [DataMember] [ProtoMember( 11 )] public double  StartHour       { get; private set; }
        [DataMember] [ProtoMember( 12 )] public double  EndHour         { get; private set; }
        [DataMember] [ProtoMember( 13 )] public WorkingDays ApplyingDays    { get; private set; }
        [DataMember] [ProtoMember( 14 )] public DateTime CreationTime    { get; private set; }
        [DataMember] [ProtoMember( 15 )] public DateTime LastUpdate      { get; private set; }

        private FeeData( ) { }

        /// <summary>
        /// The parameter order puts type before groupIndex, while their tags are 4 and 3. Values
        /// are stored as given, with no range checks on months, days or hours.
        /// </summary>
        private FeeData( ulong id, string name, FeeTypes type, uint groupIndex, decimal percentageValue, Price fixedValue, uint startMonth, uint endMonth, uint startDay, uint endDay, double startHour, double endHour, WorkingDays applyingDays, DateTime creationTime, DateTime lastUpdate )
        {
            ID              = id;
            Name            = name;
            PercentageValue = percentageValue;
            FixedValue      = fixedValue;
            GroupIndex      = groupIndex;
            StartMonth      = startMonth;
            EndMonth        = endMonth;
            StartDay        = startDay;
            EndDay          = endDay;
            StartHour       = startHour;
            EndHour         = endHour;
            Type            = type;
            ApplyingDays    = applyingDays;
            CreationTime    = creationTime;
            LastUpdate      = lastUpdate;
        }
        #endregion /Constructors

        #region Static Functions
        /// <summary>
        /// Thin wrapper over the private constructor, with the same argument order.
        /// </summary>
        public static FeeData Create( ulong id, string name, FeeTypes type, uint groupIndex, decimal percentageValue, Price fixedValue, uint startMonth, uint endMonth, uint startDay, uint endDay, double startHour, double endHour, WorkingDays applyingDays, DateTime creationTime, DateTime lastUpdate )
        {
            return new FeeData( id, name, type, groupIndex, percentageValue, fixedValue, startMonth, endMonth, startDay, endDay, startHour, endHour, applyingDays, creationTime, lastUpdate );
        }
        #endregion /Static Functions

        #region ICloneable Members
        /// <summary>
        /// Passes FixedValue through Price.Clone instead of handing over the same reference. Every
        /// other member is passed on as it stands.
        /// </summary>
        public FeeData Clone( )
        {
            return new FeeData( ID, Name, Type, GroupIndex, PercentageValue, Price.Clone( FixedValue ), StartMonth, EndMonth, StartDay, EndDay, StartHour, EndHour, ApplyingDays, CreationTime, LastUpdate );
        }
        #endregion /ICloneable Members
    }

#pragma warning restore 1591
}
