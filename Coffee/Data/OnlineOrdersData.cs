/*
 * Wraps a batch of online orders with a cancelable period, and adds a row type that lets print
 * tables carry string arrays through protobuf. Both types carry protobuf attributes only, not
 * DataContract ones.
 */
namespace Coffee.Data
{
  [ProtoBuf.ProtoContract]
  public class OnlineOrdersData
  {
    [ProtoBuf.ProtoMember(1)]
    public OnlineOrderData[] Orders { get; private set; }

    [ProtoBuf.ProtoMember(2)]
    public uint CancelablePeriod { get; private set; }

    private OnlineOrdersData()
    {
    }

    public OnlineOrdersData(OnlineOrderData[] orders, uint cancelablePeriod)
    {
      this.Orders = orders;
      this.CancelablePeriod = cancelablePeriod;
    }
  }

  [ProtoBuf.ProtoContract]
  public class PrintTableRowData
  {
    [ProtoBuf.ProtoMember(1)]
    private string[] Columns { get; set; }

    public PrintTableRowData()
    {
    }

    /// <summary>
    /// A null row, or a row without columns, converts to an empty array, so callers never get null
    /// back.
    /// </summary>
    public static implicit operator string[](PrintTableRowData data)
    {
      if (data != null && data.Columns != null)
        return data.Columns;
      return new string[] { };
    }

    /// <summary>
    /// Keeps the given array itself, including null.
    /// </summary>
    public static implicit operator PrintTableRowData(string[] data)
    {
      PrintTableRowData instance = new PrintTableRowData();
      instance.Columns = data;
      return instance;
    }
  }
}
