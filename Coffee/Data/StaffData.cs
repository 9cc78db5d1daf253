/*
 * Holds a staff member's name, password, permissions and timestamps as a serializable record that
 * is built and copied through Create.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Coffee.Data
{
    [DataContract]
    [ProtoContract]
    public class StaffData : ITimeBasedData, IIndexedData, ICloneable<StaffData>
    {
        [DataMember] [ProtoMember( 1 )] public ulong           ID           { get; private set; }

        [DataMember] [ProtoMember( 2 )] public string          Name         { get; private set; }
        /// <summary>
        /// Keeps the password exactly as the string passed to Create, and it is serialized along
        /// with the other members.
        /// </summary>
        [DataMember] [ProtoMember( 3 )] public string          Password     { get; private set; }

        [DataMember] [ProtoMember( 4 )] public StaffPermissions Permissions  { get; private set; }
        [DataMember] [ProtoMember( 5 )] public DateTime        CreationTime { get; private set; }
        [DataMember] [ProtoMember( 6 )] public DateTime        LastUpdate   { get; private set; }
        
        private StaffData( ) { }

        /// <summary>
        /// Stores each argument in the property of the same name, with no validation.
        /// </summary>
        public static StaffData Create( ulong id, string name, string password, StaffPermissions permissions, DateTime creationTime, DateTime lastUpdate )
        {
            return new StaffData( )
            {
                ID          = id,
                Name        = name,
                Password    = password,
                Permissions = permissions,
                CreationTime = creationTime,
                LastUpdate  = lastUpdate
            };
        }

        /// <summary>
        /// Copies every property through Create, so the clone keeps the same ID and timestamps.
        /// </summary>
        public StaffData Clone( )
        {
            return Create( ID, Name, Password, Permissions, CreationTime, LastUpdate );
        }
    }
}
