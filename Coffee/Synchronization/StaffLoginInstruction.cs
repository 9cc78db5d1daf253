/*
 * Records that a staff member logged in and when, as a synchronization instruction. The staff
 * member can be given as a data object or as a raw ID.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;
using Coffee.Data;

namespace Coffee.Synchronization
{
    [DataContract]
    [ProtoContract]
    public class StaffLoginInstruction : SyncInstruction
    {
        [DataMember]
        [ProtoMember(1)]
        public ulong StaffID { get; private set; }

        [DataMember]
        [ProtoMember(2)]
        public DateTime LoginTime { get; private set; }

        private StaffLoginInstruction()
        {

        }

        public StaffLoginInstruction(StaffData staff, DateTime loginTime)
        {
            // A missing staff object is stored as StaffID 0 instead of throwing, so the receiving
            // side sees zero whenever no staff object was given.
            if (staff == null)
                this.StaffID = 0;
            else
                this.StaffID = staff.ID;

            this.LoginTime = loginTime;
        }

        public StaffLoginInstruction(ulong id, DateTime loginTime)
        {
            this.StaffID = id;
            this.LoginTime = loginTime;
        }
    }
}
