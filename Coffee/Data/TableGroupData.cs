/*
 * Describes a named group of tables, flagged as online-only or not, with creation and last-update
 * times. Values are set once through Create, and Clone copies them through Create.
 */
namespace Coffee.Data
{
  using ProtoBuf;
  using System;
  using System.Runtime.Serialization;

  [DataContract]
  [ProtoContract]
  public class TableGroupData : ITimeBasedData, IIndexedData, ICloneable<TableGroupData>
  {
    [ProtoMember(1)]
    [DataMember]
    public ulong ID { get; private set; }

    [ProtoMember(2)]
    [DataMember]
    public string Name { get; private set; }

    [ProtoMember(3)]
    [DataMember]
    public bool IsOnlineOnly { get; private set; }

    [ProtoMember(4)]
    [DataMember]
    public DateTime CreationTime { get; private set; }

    [ProtoMember(5)]
    [DataMember]
    public DateTime LastUpdate { get; private set; }

    private TableGroupData()
    {
    }

    /// <summary>
    /// The online parameter becomes IsOnlineOnly, and all members are copied as given with no
    /// checks.
    /// </summary>
    public static TableGroupData Create(ulong id,
      string name, bool online, DateTime creationTime, DateTime lastUpdate)
    {
      TableGroupData instance = new TableGroupData();
      instance.ID = id;
      instance.Name = name;
      instance.IsOnlineOnly = online;
      instance.CreationTime = creationTime;
      instance.LastUpdate = lastUpdate;

      return instance;
    }

    public TableGroupData Clone()
    {
      // Every member is a value or an immutable string, so the clone shares nothing mutable with
      // the original.
      return TableGroupData.Create(this.ID, this.Name, this.IsOnlineOnly, this.CreationTime, this.LastUpdate);
    }
  }
}
