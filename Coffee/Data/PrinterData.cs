/*
 * Describes a printer with its name, a list of group IDs, paper width, whether it is the default,
 * and timestamps. Every member is set through Create and is read-only afterwards, and Clone
 * rebuilds an instance through Create.
 */
namespace Coffee.Data
{
  using ProtoBuf;
  using System;
  using System.Runtime.Serialization;

  [DataContract]
  [ProtoContract]
  public class PrinterData : IIndexedData, ITimeBasedData, ICloneable<PrinterData>
  {
    [DataMember]
    [ProtoMember(1)]
    public ulong ID { get; private set; }

    [DataMember]
    [ProtoMember(2)]
    public string Name { get; private set; }

    [DataMember]
    [ProtoMember(3)]
    public ulong[] GroupIDs { get; private set; }

    [DataMember]
    [ProtoMember(4)]
    public bool IsDefault { get; private set; }

    [DataMember]
    [ProtoMember(5)]
    public uint PaperWidth { get; private set; }

    [DataMember]
    [ProtoMember(6)]
    public DateTime CreationTime { get; private set; }

    [DataMember]
    [ProtoMember(7)]
    public DateTime LastUpdate { get; private set; }

    private PrinterData()
    {
    }

    /// <summary>
    /// paperWidth comes before isDefault here, although IsDefault has the lower tag, so arguments
    /// must be passed by position to this signature.
    /// </summary>
    public static PrinterData Create(ulong id, string name, ulong[] groupIDs, uint paperWidth,
      bool isDefault, DateTime creationTime, DateTime lastUpdate)
    {
      PrinterData instance = new PrinterData();
      instance.ID = id;
      instance.Name = name;
      instance.PaperWidth = paperWidth;
      instance.GroupIDs = groupIDs;
      instance.IsDefault = isDefault;
      instance.CreationTime = creationTime;
      instance.LastUpdate = lastUpdate;

      return instance;
    }

    public PrinterData Clone()
    {
      // GroupIDs is passed as the same array, so the clone shares it with the original.
      return PrinterData.Create(this.ID, this.Name, this.GroupIDs, this.PaperWidth,
        this.IsDefault, this.CreationTime, this.LastUpdate);
    }
  }
}
