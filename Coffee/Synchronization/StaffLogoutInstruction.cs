/*
 * Records that a staff member logged out and when, as a synchronization instruction. It can be
 * built from a staff object or from a raw ID.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;
using Coffee.Data;

namespace Coffee.Synchronization
{
    [DataContract]
    [ProtoContract]
    public class StaffLogoutInstruction : SyncInstruction
    {
        [DataMember]
        [ProtoMember(1)]
        public ulong StaffID { get; private set; }

        [DataMember]
        [ProtoMember(2)]
        public DateTime LogoutTime { get; private set; }

        private StaffLogoutInstruction()
        {

        }

        public StaffLogoutInstruction(StaffData staff, DateTime logoutTime)
        {
            // A null staff object gives StaffID 0 rather than an exception, so any consumer must
            // be ready for an ID of zero.
            if (staff == null)
                this.StaffID = 0;
            else
                this.StaffID = staff.ID;

            this.LogoutTime = logoutTime;
        }

        public StaffLogoutInstruction(ulong id, DateTime logoutTime)
        {
            this.StaffID = id;
            this.LogoutTime = logoutTime;
        }
    }
}
