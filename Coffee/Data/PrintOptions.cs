/*
 * Flag set that chooses which parts of an order a printout includes; options combine with bitwise
 * OR.
 */
using System;

namespace Coffee.Data
{
    [Flags]
    public enum PrintOptions
    {
        Unknown = 0x0000,

        ShopInformation = 0x0001,

        StaffInformation = 0x0002,

        OrderStartTime = 0x0004,

        OrderEndTime = 0x0008,

        ItemName = 0x0010,

        ItemQuantity = 0x0020,

        ItemFee = 0x0040,

        ItemNote = 0x0080,

        ItemPrice = 0x0100,

        ItemSubtotal = 0x0200,

        /// <summary>
        /// Bit 0x0400 is skipped; no option uses it.
        /// </summary>
        OrderFee = 0x0800,

        BillHeader = 0x1000,

        BillFooter = 0x2000,

        BarCode = 0x4000,

        /// <summary>
        /// All is the OR of the fourteen named options: 0x03FF for the ten up to ItemSubtotal plus
        /// 0x7800 for the last four gives 0x7BFF.
        /// </summary>
        All = 0x7BFF,
        // Other names used for the declared options.
        ShopName = ShopInformation,
        Attenders = StaffInformation,
        ItemNames = ItemName,
        ItemScales = ItemQuantity,
        ItemScaledFees = ItemFee,
        ItemNotes = ItemNote,
        ItemScaledPrice = ItemPrice,
        ItemSubtotals = ItemSubtotal,
        IndividualOrderFees = OrderFee,
    }
}
