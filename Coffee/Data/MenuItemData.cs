/*
 * Describes one menu item: its group and printing group by ID, whether it is scalable, its Price,
 * SKU, processing time and timestamps. Instances come only from Create, and the private
 * constructor and private setters keep the values fixed after that. Clone rebuilds an instance
 * through Create.
 */
namespace Coffee.Data
{
  using ProtoBuf;
  using System;
  using System.Runtime.Serialization;

  [DataContract]
  [ProtoContract]
  public class MenuItemData : ITimeBasedData, IIndexedData, ICloneable<MenuItemData>
  {
    [ProtoMember(1)]
    [DataMember]
    public ulong ID { get; private set; }

    [ProtoMember(2)]
    [DataMember]
    public string Name { get; private set; }

    [ProtoMember(3)]
    [DataMember]
    public ulong MenuGroupID { get; private set; }

    [ProtoMember(4)]
    [DataMember]
    public ulong PrintingGroupID { get; private set; }

    [ProtoMember(5)]
    [DataMember]
    public bool Scalable { get; private set; }

    [ProtoMember(6)]
    [DataMember]
    public Price Price { get; private set; }

    [ProtoMember(7)]
    [DataMember]
    public string SKU { get; private set; }

    [ProtoMember(8)]
    [DataMember]
    public uint ProcessingTime { get; private set; }

    [ProtoMember(9)]
    [DataMember]
    public DateTime CreationTime { get; private set; }

    [ProtoMember(10)]
    [DataMember]
    public DateTime LastUpdate { get; private set; }

    private MenuItemData()
    {
    }

    /// <summary>
    /// The parameter order (id, sku, name, ...) differs from the tag order, where Name is tag 2 and
    /// SKU tag 7, so callers must match arguments by position to this signature.
    /// </summary>
    public static MenuItemData Create(ulong id, string sku, string name,
      ulong group, ulong printingGroup, bool scalable, Price price, uint processingTime,
      DateTime creationTime, DateTime lastUpdate)
    {
      MenuItemData instance = new MenuItemData();
      instance.ID = id;
      instance.SKU = sku;
      instance.Name = name;
      instance.MenuGroupID = group;
      instance.PrintingGroupID = printingGroup;
      instance.Scalable = scalable;
      instance.Price = price;
      instance.ProcessingTime = processingTime;
      instance.CreationTime = creationTime;
      instance.LastUpdate = lastUpdate;

      return instance;
    }

    public MenuItemData Clone()
    {
      // Price goes through Price.Clone, while the other members are copied as values or immutable
      // strings.
      return MenuItemData.Create(this.ID, this.SKU, this.Name, this.MenuGroupID, this.PrintingGroupID,
        this.Scalable, Price.Clone(this.Price), this.ProcessingTime, this.CreationTime, this.LastUpdate);
    }
  }
}
