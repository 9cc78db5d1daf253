/*
 * Describes a table by its group, state and timestamps, plus a lock holder and a lock-change time
 * that stay writable after creation.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Coffee.Data
{
    [ProtoContract]
    [DataContract]
    public class TableData : ITimeBasedData, IIndexedData, ICloneable<TableData>
    {
        #region Constructors
        [DataMember] [ProtoMember( 1 )] public ulong        ID          { get; private set; }
        [DataMember] [ProtoMember( 2 )] public string       Name        { get; private set; }
        [DataMember] [ProtoMember( 3 )] public ulong        GroupID     { get; private set; }
        [DataMember] [ProtoMember( 4 )] public TableStates State       { get; private set; }
        [DataMember] [ProtoMember( 5 )] public DateTime     CreationTime { get; private set; }
        [DataMember] [ProtoMember( 6 )] public DateTime     LastUpdate   { get; private set; }
        /// <summary>
        /// Locker and LastLockChanged have public setters, unlike the rest, so they can be updated
        /// on an existing object.
        /// </summary>
        [DataMember] [ProtoMember( 7 )] public string       Locker      { get; set; }
        [DataMember] [ProtoMember( 8 )] public DateTime     LastLockChanged { get; set; }

        private TableData( ) { }

        /// <summary>
        /// Leaves Locker null and sets LastLockChanged to the lastUpdate value.
        /// </summary>
        public static TableData Create( ulong id, string name, ulong group, TableStates state, DateTime creationTime, DateTime lastUpdate )
        {
            return new TableData
            {
                ID          = id,
                Name        = name,
                GroupID     = group,
                State       = state,
                CreationTime = creationTime,
                LastUpdate  = lastUpdate,
                LastLockChanged = lastUpdate
            };
        }
#endregion

        /// <summary>
        /// Unlike Create, copies Locker and LastLockChanged from this object, so the clone of a
        /// locked table shows the same holder and lock time.
        /// </summary>
        public TableData Clone( )
        {
            return new TableData
            {
                ID          = ID,
                Name        = Name,
                GroupID     = GroupID,
                State       = State,
                CreationTime = CreationTime,
                LastUpdate  = LastUpdate,
                Locker      = Locker,
                LastLockChanged = LastLockChanged
            };
        }
    }
}
