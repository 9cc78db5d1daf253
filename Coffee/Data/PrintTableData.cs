/*
 * Describes a table to print: header texts, rows, and per-column wrap, ellipsis and alignment
 * settings, plus border flags and cell spacing.
 */
namespace Coffee.Data
{
  using ProtoBuf;
  using System.Drawing;
  using System.Runtime.Serialization;

  [DataContract]
  [ProtoContract]
  public class PrintTableData
  {
    [ProtoMember(1)]
    [DataMember]
    public string[] Columns { get; set; }

    [ProtoMember(2)]
    [DataMember]
    public PrintTableRowData[] Rows { get; set; }

    [ProtoMember(3)]
    [DataMember]
    public bool[] ColWraps { get; set; }

    [ProtoMember(4)]
    [DataMember]
    public bool[] ColEllipsis { get; set; }

    [ProtoMember(5)]
    [DataMember]
    public StringAlignment[] ColAligns { get; set; }

    [ProtoMember(6)]
    [DataMember]
    public bool DrawHeaderBorder { get; set; }

    [ProtoMember(7)]
    [DataMember]
    public bool DrawBodyBorder { get; set; }

    [ProtoMember(8)]
    [DataMember]
    public float CellSpacing { get; set; }

    public PrintTableData()
    {
      // Starting with empty arrays keeps a new instance free of nulls, and both border flags end
      // false with zero spacing. DataContract deserialization does not run this constructor, so
      // the arrays can still be null on that path.
      this.Columns = new string[] { };
      this.Rows = new PrintTableRowData[] { };
      this.ColWraps = new bool[] { };
      this.ColEllipsis = new bool[] { };
      this.ColAligns = new StringAlignment[] { };
      this.DrawBodyBorder = false;
      this.DrawBodyBorder = false;
      this.CellSpacing = 0.0F;
    }
  }
}
