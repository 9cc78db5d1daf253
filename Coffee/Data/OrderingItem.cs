/*
 * Describes an item a client asks to add to an order: a menu item ID, an optional extra fee and
 * discount, a scale and note text. OrderedItemData.Create reads these values when it builds the
 * stored item.
 */
namespace Coffee.Data
{
  using ProtoBuf;
  using System.Runtime.Serialization;

  [ProtoContract]
  [DataContract]
  public class OrderingItem
  {
    [ProtoMember(1)]
    [DataMember]
    public ulong MenuItemID { get; private set; }

    [ProtoMember(2)]
    [DataMember]
    public AppliedFee ExtraFee { get; set; }

    [ProtoMember(3)]
    [DataMember]
    public AppliedFee Discount { get; set; }

    [ProtoMember(4)]
    [DataMember]
    public string NoteText { get; set; }

    [ProtoMember(5)]
    [DataMember]
    public decimal Scale { get; set; }

    private OrderingItem()
    {
    }

    public static OrderingItem Create(ulong menuItemID, AppliedFee extraFee, AppliedFee discount, decimal scale, string noteText)
    {
      OrderingItem instance = new OrderingItem();
      instance.MenuItemID = menuItemID;
      instance.Discount = discount;
      instance.ExtraFee = extraFee;
      instance.NoteText = noteText;
      instance.Scale = scale;
      return instance;
    }

    /// <summary>
    /// A null menu item gives null rather than an item with ID zero.
    /// </summary>
    public static OrderingItem Create(MenuItemData menuItem, AppliedFee extraFee, AppliedFee discount, decimal scale, string noteText)
    {
      if (menuItem == null)
        return null;
      return OrderingItem.Create(menuItem.ID, extraFee, discount, scale, noteText);
    }

    /// <summary>
    /// Leaves the extra fee and discount null, and also returns null for a null menu item.
    /// </summary>
    public static OrderingItem Create(MenuItemData menuItem, decimal scale, string noteText)
    {
      return OrderingItem.Create(menuItem, null, null, scale, noteText);
    }
  }
}
