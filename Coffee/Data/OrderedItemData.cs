/*
 * Represents one item within an order, with scale, price, state, fees, staff and notes. Notes are
 * stored as a normalized array, and NoteText turns them into and out of one comma-separated
 * string. The full Create sets notes through NoteText, so every Create and Clone path normalizes
 * them. The shorter Create overloads take values from a MenuItemData, an OrderData, a StaffData or
 * an OrderingItem and fill the rest with defaults.
 */
namespace Coffee.Data
{
  using ProtoBuf;
  using Shark.Common;
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using System.Runtime.Serialization;

  [ProtoContract]
  [DataContract]
  public class OrderedItemData : ITimeBasedData, IIndexedData, ICloneable<OrderedItemData>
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
    public decimal Scale { get; set; }

    [ProtoMember(6)]
    [DataMember]
    public Price Price { get; private set; }

    [ProtoMember(7)]
    [DataMember]
    public OrderedItemStates State { get; set; }

    [ProtoMember(8)]
    [DataMember]
    public AppliedFee ExtraFee { get; set; }

    [ProtoMember(9)]
    [DataMember]
    public AppliedFee Discount { get; set; }

    [ProtoMember(10)]
    [DataMember]
    public AppliedFee[] Fees { get; private set; }

    [ProtoMember(11)]
    [DataMember]
    public DateTime CreationTime { get; private set; }

    [ProtoMember(12)]
    [DataMember]
    public DateTime LastUpdate { get; set; }

    [ProtoMember(13)]
    [DataMember]
    public ulong FirstStaffID { get; private set; }

    [ProtoMember(14)]
    [DataMember]
    public ulong LastStaffID { get; set; }

    [ProtoMember(15)]
    [DataMember]
    public string[] Notes { get; private set; }

    private OrderedItemData()
    {
    }

    /// <summary>
    /// The getter joins Notes with ", " and gives an empty string when Notes is null.
    /// </summary>
    public string NoteText
    {
      get
      {
        if (this.Notes == null)
          return string.Empty;
        return string.Join(", ", this.Notes);
      }
      set
      {
        // Null, blank or comma-only input all end with an empty Notes array.
        if (value == null)
        {
          this.Notes = new string[] { };
          return;
        }
        value = value.Trim();
        if (value == string.Empty)
          this.Notes = new string[] { };
        // Each comma-separated piece is trimmed, skipped if empty, has inner runs of spaces
        // collapsed to one, and is title-cased; duplicates are dropped. For example, " no  ice,
        // ,extra shot, No Ice " gives {"No Ice", "Extra Shot"}.
        string[] notes = value.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
        if (notes == null || notes.Length == 0)
          this.Notes = new string[] { };
        List<string> noteList = new List<string>();
        for (int i = 0; i < notes.Length; i++)
        {
          string note = notes[i].Trim();
          if (note.Length == 0)
            continue;
          note = string.Join(" ", note.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries));
          // ToTitleCase leaves all-upper-case words unchanged and depends on the current culture,
          // so the stored text can differ between machines.
          note = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(note);
          // Contains compares case-sensitively, so "NO ICE" and "No Ice" are both kept.
          if (!noteList.Contains(note))
            noteList.Add(note);
        }
        this.Notes = noteList.ToArray();
      }
    }

    public static OrderedItemData Create(ulong id, ulong orderID, ulong menuItemID, string name,
    decimal scale, Price price, ulong firstStaffID, ulong lastStaffID, OrderedItemStates state,
    AppliedFee[] fees, AppliedFee extraFee, AppliedFee discount, string noteText,
    DateTime creationTime, DateTime lastUpdate)
    {
      OrderedItemData instance = new OrderedItemData();
      instance.ID = id;
      instance.OrderID = orderID;
      instance.MenuItemID = menuItemID;
      instance.Name = name;
      instance.Scale = scale;
      instance.Price = price;
      instance.FirstStaffID = firstStaffID;
      instance.LastStaffID = lastStaffID;
      instance.State = state;
      instance.ExtraFee = extraFee;
      instance.Discount = discount;
      instance.Fees = fees;
      instance.CreationTime = creationTime;
      instance.LastUpdate = lastUpdate;
      // NoteText is set through its setter, so the notes are normalized here rather than stored as
      // passed.
      instance.NoteText = noteText;

      return instance;
    }

    /// <summary>
    /// Copies the ID, the Name and the Price reference from the menu item; a null item gives null.
    /// </summary>
    public static OrderedItemData Create(ulong id, ulong orderID, MenuItemData item,
        decimal scale, ulong firstStaffID, ulong lastStaffID, OrderedItemStates state,
        AppliedFee[] fees, AppliedFee extraFee, AppliedFee discount, string noteText,
        DateTime creationTime, DateTime lastUpdate)
    {
      if (item == null)
        return null;
      return OrderedItemData.Create(id, orderID, item.ID, item.Name, scale, item.Price,
        firstStaffID, lastStaffID, state, fees, extraFee, discount, noteText, creationTime, lastUpdate);
    }

    /// <summary>
    /// A new item starts as Ordered, with a null extra fee and discount, one staff ID as both first
    /// and last, and LastUpdate equal to creationTime.
    /// </summary>
    public static OrderedItemData Create(ulong id, ulong orderID, MenuItemData item,
        decimal scale, ulong staffID, AppliedFee[] fees, string noteText, DateTime creationTime)
    {
      if (item == null)
        return null;
      return OrderedItemData.Create(id, orderID, item, scale, staffID, staffID,
        OrderedItemStates.Ordered, fees, null, null, noteText, creationTime, creationTime);
    }

    public static OrderedItemData Create(ulong id, OrderData order, MenuItemData item,
      decimal scale, StaffData staff, AppliedFee[] fees, string noteText, DateTime creationTime)
    {
      // Only order and staff are checked here; a null item gives null from the overload this one
      // delegates to.
      if (order == null || staff == null)
        return null;

      return OrderedItemData.Create(id, order.ID, item, scale, staff.ID, fees, noteText, creationTime);
    }

    public static OrderedItemData Create(ulong id, OrderData order, MenuItemData item, OrderingItem info,
      StaffData staff, AppliedFee[] fees, DateTime creationTime)
    {
      // Scale, ExtraFee, Discount and NoteText come from the OrderingItem, while the name and
      // price still come from the menu item.
      if (order == null || staff == null || item == null || info == null)
        return null;
      return OrderedItemData.Create(id, order.ID, item.ID, item.Name, info.Scale,
        item.Price, staff.ID, staff.ID, OrderedItemStates.Ordered, fees,
        info.ExtraFee, info.Discount, info.NoteText, creationTime, creationTime);
    }

    public OrderedItemData Clone()
    {
      // NoteText round-trips notes that are already normalized, and Fees is the same array as in
      // the original.
      return OrderedItemData.Create(this.ID, this.OrderID, this.MenuItemID, this.Name, this.Scale,
        Price.Clone(this.Price), this.FirstStaffID, this.LastStaffID, this.State, this.Fees,
        AppliedFee.Clone(this.ExtraFee), AppliedFee.Clone(this.Discount), this.NoteText,
        this.CreationTime, this.LastUpdate);
    }
  }
}
