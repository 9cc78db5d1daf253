/*
 * Describes a named menu group with its creation and last-update times. Values are set once
 * through Create, and Clone builds a new instance through the same factory.
 */
namespace Coffee.Data
{
  using ProtoBuf;
  using System;
  using System.Runtime.Serialization;

  [DataContract]
  [ProtoContract]
  public class MenuGroupData : ITimeBasedData, IIndexedData, ICloneable<MenuGroupData>
  {
    /// <summary>
    /// The ProtoMember numbers are the protobuf wire tags, so changing one breaks reading data
    /// written under the old number.
    /// </summary>
    [ProtoMember(1)]
    [DataMember]
    public ulong ID { get; private set; }

    [ProtoMember(2)]
    [DataMember]
    public string Name { get; private set; }

    [ProtoMember(3)]
    [DataMember]
    public DateTime CreationTime { get; private set; }

    [ProtoMember(4)]
    [DataMember]
    public DateTime LastUpdate { get; private set; }

    private MenuGroupData()
    {
    }

    public static MenuGroupData Create(ulong id,
      string name, DateTime creationTime, DateTime lastUpdate)
    {
      MenuGroupData instance = new MenuGroupData();
      instance.ID = id;
      instance.Name = name;
      instance.CreationTime = creationTime;
      instance.LastUpdate = lastUpdate;

      return instance;
    }

    public MenuGroupData Clone()
    {
      return MenuGroupData.Create(this.ID, this.Name, this.CreationTime, this.LastUpdate);
    }
  }
}
