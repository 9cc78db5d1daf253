/*
 * Holds a printing group's id, name, description, creation time and last update time as a
 * serializable record whose properties can only be set inside the class. The private constructor
 * leaves Create as the way callers build instances, and Clone passes the current values back
 * through Create to get a separate object with the same fields.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Coffee.Data
{
    [ProtoContract]
    [DataContract]
    public class PrintingGroupData : ITimeBasedData, IIndexedData, ICloneable<PrintingGroupData>
    {
        #region ID
        [DataMember]
        [ProtoMember(1)]
        public ulong ID { get; private set; }
        #endregion

        #region Name
        [DataMember]
        [ProtoMember(2)]
        public string Name { get; private set; }
        #endregion

        #region Description
        [ProtoMember(3)]
        [DataMember]
        public string Description { get; private set; }
        #endregion

        #region CreationTime
        [DataMember]
        [ProtoMember(4)]
        public DateTime CreationTime { get; private set; }
        #endregion

        #region LastUpdate
        [ProtoMember(5)]
        [DataMember]
        public DateTime LastUpdate { get; private set; }
        #endregion

        #region Constructors
        /// <summary>
        /// The body is empty because Create fills every field right after construction.
        /// </summary>
        private PrintingGroupData()
        {
        }
        #endregion

        #region Create
        public static PrintingGroupData Create(ulong id, string name, string description, DateTime creationTime, DateTime lastUpdate)
        {
            PrintingGroupData result = new PrintingGroupData();
            result.ID = id;
            result.Name = name;
            result.Description = description;
            result.CreationTime = creationTime;
            result.LastUpdate = lastUpdate;
            return result;
        }
        #endregion

        public PrintingGroupData Clone()
        {
            return Create(ID, Name, Description, CreationTime, LastUpdate);
        }
    }
}
