using System;

namespace Coffee.Data
{
    /// <summary>
    /// Flags: one order may carry several states at once, for example Serving | FeeApplied.
    /// </summary>
    [Flags]
    public enum OrderStates
    {
        Unknown = 0x0000,

        Serving = 0x0001,

        Moved = 0x0002,

        Canceled = 0x0004,

        Merged = 0x0008,

        Splitted = 0x0010,

        Finished = 0x0020,

        FeeApplied = 0x0040,

        ItemAdded = 0x0080,

        ItemRemoved = 0x0100,

        ValueChanged = 0x0200,

        Lost = 0x0400,

        Online = 0x0800,

        Waiting = 0x1000,

        Delivering = 0x2000,

        Accepted = 0x4000,

        /// <summary>
        /// Highest bit of the sixteen above; the states below take the bits over it.
        /// </summary>
        Paid = 0x8000,
        // States the host's split, merge and table handlers set and read: bits of their own.
        Printed = 0x10000,
        Prebilled = 0x20000,
        Billed = 0x40000,
        CheckoutRequired = 0x80000,
        // Other names used for the declared states.
        None = Unknown,
        Open = Serving,
        CASHIERABLE = Serving,
        Cancelled = Canceled,
        Close = Canceled,
        Blank = Merged,
        Transferred = Splitted,
        Completed = Finished,
        CASHIERED = Finished,
        Checkout = Finished,
        ExtraFeeUpdated = FeeApplied,
        Edited = ItemAdded,
        Changed = ValueChanged,
        HasChange = ValueChanged,
        CheckoutPriceChanged = ValueChanged,
        DELIVERING = Delivering,
    }
}
