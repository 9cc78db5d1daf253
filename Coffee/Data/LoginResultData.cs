/*
 * Reports the outcome of a login as a state, together with the credential and subject identifiers
 * that go with it.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace Coffee.Data
{
    [DataContract]
    [ProtoContract]
    public class LoginResultData
    {
        #region Constructors
        [DataMember] [ProtoMember( 1 )] public string           CredentialID { get; private set; }
        
        [DataMember] [ProtoMember( 2 )] public ulong            SubjectID    { get; private set; }

        [DataMember] [ProtoMember( 3 )] public LoginResultStates State        { get; private set; }

        private LoginResultData( ) { }

        /// <summary>
        /// Stores the three values as given, with nothing tying the identifiers to the state.
        /// Arguments come state first, unlike the tag order.
        /// </summary>
        public static LoginResultData Create( LoginResultStates state, string credentialID, ulong subjectID )
        {
            return new LoginResultData
            {
                State = state,
                CredentialID = credentialID,
                SubjectID = subjectID
            };
        }
        #endregion /Constructors
    }
}
