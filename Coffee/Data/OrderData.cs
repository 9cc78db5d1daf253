/*
 * Represents a table order with its state, staff, fees, note and prices. The Create overloads form
 * a chain from the entity-based form down to the full one, each filling in defaults on the way,
 * and Clone rebuilds an order through the full Create.
 */
namespace Coffee.Data
{
  using ProtoBuf;
  using System;
  using System.Runtime.Serialization;

  [DataContract]
  [ProtoContract]
  public class OrderData : ITimeBasedData, IIndexedData, ICloneable<OrderData>
  {
    /// <summary>
    /// LastUpdate, TableID, State, the staff IDs, NoteText, the fees and the prices have public
    /// setters and can change after Create, while ID, CreationTime and Fees cannot.
    /// </summary>
    [ProtoMember(1)]
    [DataMember]
    public DateTime CreationTime { get; private set; }

    [ProtoMember(2)]
    [DataMember]
    public DateTime LastUpdate { get; set; }

    [ProtoMember(3)]
    [DataMember]
    public ulong ID { get; private set; }

    [ProtoMember(4)]
    [DataMember]
    public AppliedFee ExtraFee { get; set; }

    [ProtoMember(5)]
    [DataMember]
    public AppliedFee Discount { get; set; }

    [ProtoMember(6)]
    [DataMember]
    public AppliedFee[] Fees { get; private set; }

    [ProtoMember(7)]
    [DataMember]
    public ulong TableID { get; set; }

    [ProtoMember(8)]
    [DataMember]
    public OrderStates State { get; set; }

    [ProtoMember(9)]
    [DataMember]
    public ulong FirstStaffID { get; set; }

    [ProtoMember(10)]
    [DataMember]
    public ulong LastStaffID { get; set; }

    [ProtoMember(11)]
    [DataMember]
    public string NoteText { get; set; }

    [ProtoMember(12)]
    [DataMember]
    public Price TotalPrice { get; set; }

    [ProtoMember(13)]
    [DataMember]
    public Price CheckoutPrice { get; set; }

    private OrderData()
    {
    }

    /// <summary>
    /// The full form assigns every member from its arguments without checks.
    /// </summary>
    public static OrderData Create(ulong id, ulong tableID,
      OrderStates state, AppliedFee[] fees, AppliedFee extraFee, AppliedFee discount, ulong firstStaffID, ulong lastStaffID, string notes,
      Price totalPrice, Price checkoutPrice, DateTime creationTime, DateTime lastUpdate)
    {
      OrderData instance = new OrderData();
      instance.ID = id;
      instance.TableID = tableID;
      instance.ExtraFee = extraFee;
      instance.Discount = discount;
      instance.State = state;
      instance.Fees = fees;
      instance.FirstStaffID = firstStaffID;
      instance.LastStaffID = lastStaffID;
      instance.CreationTime = creationTime;
      instance.LastUpdate = lastUpdate;
      instance.NoteText = notes;
      instance.TotalPrice = totalPrice;
      instance.CheckoutPrice = checkoutPrice;
      return instance;
    }

    /// <summary>
    /// Starts a new order with state Serving, the same staff as first and last, null TotalPrice and
    /// CheckoutPrice, and LastUpdate equal to creationTime.
    /// </summary>
    public static OrderData Create(ulong id, ulong tableID,
      AppliedFee[] fees, AppliedFee extraFee, AppliedFee discount, ulong staffID, string notes, DateTime creationTime)
    {
      return OrderData.Create(id, tableID, OrderStates.Serving, fees, extraFee, discount, staffID, staffID, notes, null, null, creationTime, creationTime);
    }

    /// <summary>
    /// Adds an empty fee array and a null extra fee and discount before delegating.
    /// </summary>
    public static OrderData Create(ulong id, ulong tableID,
      ulong staffID, string notes, DateTime creationTime)
    {
      return OrderData.Create(id, tableID, new AppliedFee[] { }, null, null, staffID, notes, creationTime);
    }

    /// <summary>
    /// Returns null, instead of throwing, when either table or staff is null; otherwise only their
    /// IDs are kept.
    /// </summary>
    public static OrderData Create(ulong id, TableData table,
      StaffData staff, string notes, DateTime creationTime)
    {
      if (table == null || staff == null)
        return null;
      return OrderData.Create(id, table.ID, staff.ID, notes, creationTime);
    }

    public OrderData Clone()
    {
      // Fees is passed on as the same array, so the clone and the original share it, while
      // ExtraFee, Discount and both prices go through their Clone helpers.
      return OrderData.Create(this.ID, this.TableID, this.State, this.Fees, AppliedFee.Clone(this.ExtraFee),
        AppliedFee.Clone(this.Discount), this.FirstStaffID, this.LastStaffID, this.NoteText,
        Price.Clone(this.TotalPrice), Price.Clone(this.CheckoutPrice), this.CreationTime, this.LastUpdate);
    }
  }
}
