/*
 * Defines the request sent during synchronization: the application version, a map of waiting
 * package IDs and the instruction packages being sent. It also defines SyncID, the pair of shop ID
 * and package ID that identifies a package. SyncID sorts by shop and then by package. It can also
 * be turned into a 22-character text form and parsed back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;
using Shark.Networking;

namespace Coffee.Synchronization
{
    [ProtoContract]
    [DataContract]
    public class SyncRequest
    {
        [DataMember]
        [ProtoMember(1)]
        public Dictionary<UInt64, List<UInt64>> WaitingPackages { get; private set; }

        [DataMember]
        [ProtoMember(2)]
        public SyncInstructionPackage[] InstructionPackages { get; private set; }

        [DataMember]
        [ProtoMember(3)]
        public string ApplicationVersion { get; private set; }

        private SyncRequest()
        {

        }

        public SyncRequest(string applicationVersion, Dictionary<UInt64, List<UInt64>> waitingPackages, SyncInstructionPackage[] instructionPackages)
        {
            this.WaitingPackages = waitingPackages;
            this.InstructionPackages = instructionPackages;
            this.ApplicationVersion = applicationVersion;
        }
    }

    [ProtoContract]
    [DataContract]
    public class SyncID : IComparable<SyncID>
    {
        [DataMember]
        [ProtoMember(1)]
        public UInt64 ShopID { get; private set; }

        [DataMember]
        [ProtoMember(2)]
        public UInt64 PackageID { get; private set; }

        private SyncID()
        {

        }

        public SyncID(UInt64 shopID, UInt64 packageID)
        {
            this.ShopID = shopID;
            this.PackageID = packageID;
        }

        /// <summary>
        /// Compares ShopID first and PackageID only on a tie. For example, (1, 500) sorts before
        /// (2, 3), and (2, 3) before (2, 7).
        /// </summary>
        public int CompareTo(SyncID otherID)
        {
            if (this.ShopID > otherID.ShopID)
                return 1;
            else if (this.ShopID < otherID.ShopID)
                return -1;

            if (this.PackageID > otherID.PackageID)
                return 1;
            else if (this.PackageID < otherID.PackageID)
                return -1;

            return 0;
        }

        /// <summary>
        /// Copies both 64-bit values into 16 bytes in the machine's native byte order. 16 bytes
        /// encode to 24 Base64 characters ending in "==", and removing that padding leaves 22. "/"
        /// is then swapped for "_", while "+" is left as it is.
        /// </summary>
        public override string ToString()
        {
            Byte[] id = new Byte[16];
            UInt64[] ids = new UInt64[2];
            ids[0] = this.ShopID;
            ids[1] = this.PackageID;
            System.Buffer.BlockCopy(ids, 0, id, 0, 16);

            return Convert.ToBase64String(id).Replace("==", "").Replace("/", "_");
        }

        /// <summary>
        /// Reverses ToString by adding back the "==" and turning "_" into "/". Text that is not
        /// valid Base64 makes FromBase64String throw FormatException, and so does a decoded length
        /// other than 16 bytes.
        /// </summary>
        public static SyncID Parse(string id)
        {
            Byte[] ids = Convert.FromBase64String((id + "==").Replace("_", "/"));
            if (ids.Length != 16)
                throw new FormatException();

            UInt64[] rids = new UInt64[2];
            System.Buffer.BlockCopy(ids, 0, rids, 0, 16);

            return new SyncID(rids[0], rids[1]);
        }
    }
}
