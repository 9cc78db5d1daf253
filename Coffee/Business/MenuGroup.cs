/*
 * Wraps a menu group record as a serializable business object whose ID is serialized, whose name
 * is read from the wrapped data, and whose items are fetched through a named call.
 */
using ProtoBuf;
using System.Runtime.Serialization;

using Coffee.Common;
using Coffee.Data;

namespace Coffee.Business
{
    [ProtoContract]
    [DataContract]
    public class MenuGroup : BusinessData<MenuGroup, MenuGroupData>
    {
        /// <summary>
        /// Protobuf tag 1 must stay unchanged, or previously serialized groups will not read back
        /// correctly.
        /// </summary>
        [ProtoMember(1), DataMember]
        public override ulong ID { get; protected set; }
        protected override MenuGroupData DefaultData
        {
            get { return MenuGroupData.Create(default(ulong), string.Empty, GlobalSettings.BeginOfTime, GlobalSettings.BeginOfTime); }
        }

        public MenuItem[] Items
        {
            get
            {
                return Call<MenuItem[]>("MenuGroup.Items", new MenuItem[0]);
            }
        }

        public string Name
        {
            get
            {
                return this.Data.Name;
            }
        }
    }
}
