/*
 * Holds an ordered item in an earlier layout that has no Scale field and keeps its notes as a
 * string array. It converts implicitly to OrderedItemData. From Price onward its tags sit one
 * lower than OrderedItemData's, because Scale takes tag 5 there.
 */
namespace Coffee.Data
{
  using ProtoBuf;
  using System;
  using System.Linq;
  using System.Runtime.Serialization;

  [ProtoContract]
  [DataContract]
  public class OldOrderedItemData
  {
    [ProtoMember(1)]
    [DataMember]
    public ulong ID { get; private set; }

    [ProtoMember(2)]
    [DataMember]
    public ulong OrderID { get; set; }

    [ProtoMember(3)]
    [DataMember]
    public ulong MenuItemID { get; private set; }

    [ProtoMember(4)]
    [DataMember]
    public string Name { get; private set; }

    [ProtoMember(5)]
    [DataMember]
    public Price Price { get; private set; }

    [ProtoMember(6)]
    [DataMember]
    public OrderedItemStates State { get; set; }

    [ProtoMember(7)]
    [DataMember]
    public AppliedFee ExtraFee { get; set; }

    [ProtoMember(8)]
    [DataMember]
    public AppliedFee Discount { get; set; }

    [ProtoMember(9)]
    [DataMember]
    public AppliedFee[] Fees { get; private set; }

    [ProtoMember(10)]
    [DataMember]
    public DateTime CreationTime { get; private set; }

    [ProtoMember(11)]
    [DataMember]
    public DateTime LastUpdate { get; set; }

    [ProtoMember(12)]
    [DataMember]
    public ulong FirstStaffID { get; private set; }

    [ProtoMember(13)]
    [DataMember]
    public ulong LastStaffID { get; set; }

    [ProtoMember(14)]
    [DataMember]
    public string[] Notes { get; private set; }

    private OldOrderedItemData()
    {
    }

    /// <summary>
    /// Reads every member of data, so data must not be null. Scale becomes 1 and the notes are
    /// joined with ", ", then OrderedItemData's NoteText setter re-splits and title-cases them. For
    /// example, {"no ice", "extra shot"} becomes "no ice, extra shot" and ends as {"No Ice", "Extra
    /// Shot"}.
    /// </summary>
    public static implicit operator OrderedItemData(OldOrderedItemData data)
    {
      return OrderedItemData.Create(data.ID, data.OrderID, data.MenuItemID, data.Name,
        1, data.Price, data.FirstStaffID, data.LastStaffID, data.State, data.Fees,
        data.ExtraFee, data.Discount,
        data.Notes == null ? string.Empty : string.Join(", ", data.Notes),
        data.CreationTime, data.LastUpdate);
    }
  }
}
