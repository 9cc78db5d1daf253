using System;

namespace Coffee.Data
{
    /// <summary>
    /// Bit flags that may be combined.
    /// </summary>
    [Flags]
    public enum FeeTypes
    {
        Unknown = 0x0000,
        Item = 0x0001,
        Order = 0x0002,
        AfterExtraFee = 0x0004,
        BeforeExtraFee = 0x0008,
        // The fee kinds: what a fee applies to, and whether it comes before or after the extra fee
        // and discount of that item or order.
        None = Unknown,
        DrinkFee = Item | BeforeExtraFee,
        ExtraFee = Item | BeforeExtraFee,
        AfterItemExtra = Item | BeforeExtraFee,
        DrinkNonFee = Item | AfterExtraFee,
        Discount = Item | AfterExtraFee,
        BeforeItemExtra = Item | AfterExtraFee,
        TableBased = Order,
        TotalFee = Order | BeforeExtraFee,
        OrderExtra = Order | BeforeExtraFee,
        AfterExtra = Order | BeforeExtraFee,
        TotalNonFee = Order | AfterExtraFee,
        OrderDiscount = Order | AfterExtraFee,
        BeforeExtra = Order | AfterExtraFee,
    }
}
