/*
 * Describes an online delivery order: contact details, delivery address, fee, distance and time,
 * the total price and the ordered items. Create is the only way to fill it, and nothing checks the
 * values against each other, so TotalPrice is stored as given rather than computed from Items.
 */
namespace Coffee.Data
{
  using ProtoBuf;
  using System;
  using System.Runtime.Serialization;

  [DataContract]
  [ProtoContract]
  public class OnlineOrderData
  {
    [ProtoMember(1)]
    [DataMember]
    public ulong ID { get; private set; }

    [ProtoMember(2)]
    [DataMember]
    public string ContactNumber { get; private set; }

    [ProtoMember(3)]
    [DataMember]
    public string ContactName { get; private set; }

    [ProtoMember(4)]
    [DataMember]
    public string DeliveryAddress { get; private set; }

    [ProtoMember(5)]
    [DataMember]
    public Price DeliveryFee { get; private set; }

    [ProtoMember(6)]
    [DataMember]
    public Price TotalPrice { get; private set; }

    [ProtoMember(7)]
    [DataMember]
    public OrderedItemData[] Items { get; private set; }

    [ProtoMember(8)]
    [DataMember]
    public double Distance { get; private set; }

    [ProtoMember(9)]
    [DataMember]
    public DateTime DeliveryTime { get; private set; }

    private OnlineOrderData()
    {
    }

    /// <summary>
    /// contactName comes before contactNumber here, the reverse of their tags. Because items is
    /// params, a call with no items stores an empty array, while an explicit null stores null.
    /// </summary>
    public static OnlineOrderData Create(ulong id, string contactName, string contactNumber,
      string deliveryAddress, Price deliveryFee, Price totalPrice, double distance, DateTime deliveryTime, params OrderedItemData[] items)
    {
      OnlineOrderData instance = new OnlineOrderData();
      instance.ID = id;
      instance.ContactName = contactName;
      instance.ContactNumber = contactNumber;
      instance.DeliveryAddress = deliveryAddress;
      instance.Items = items;
      instance.DeliveryFee = deliveryFee;
      instance.TotalPrice = totalPrice;
      instance.Distance = distance;
      instance.DeliveryTime = deliveryTime;
      return instance;
    }
  }
}
