/*
 * Wraps a payload of any type with the credential and credential type that come with it, forming
 * one serializable request.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace Coffee.Data
{
    [ProtoContract]
    [DataContract]
    public sealed class RequestData<T>
    {
        #region Constructors
        [DataMember] [ProtoMember( 1 )] public string          CredentialID   { get; private set; }
        [DataMember] [ProtoMember( 2 )] public CredentialTypes CredentialType { get; private set; }
        [DataMember] [ProtoMember( 3 )] public T               Data           { get; private set; }

        private RequestData( ) { }

        /// <summary>
        /// Stores the arguments as given, so data may be null.
        /// </summary>
        public RequestData( string credential, CredentialTypes type, T data )
        {
            CredentialID = credential;
            CredentialType = type;
            Data = data;
        }
        #endregion /Constructors
    }
}
