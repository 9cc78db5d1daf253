using System;

namespace Coffee.Data
{
    /// <summary>
    /// Flags; an item can be Ordered and FeeApplied together.
    /// </summary>
    [Flags]
    public enum OrderedItemStates
    {
        Unknown = 0x0000,

        Ordered = 0x0001,

        Processing = 0x0002,

        Served = 0x0004,

        Moved = 0x0008,

        Canceled = 0x0010,

        FeeApplied = 0x0020,

        Finished = 0x0040,

        Lost = 0x0080,

        Online = 0x0100,
        // States the host's item and print handlers set and read: bits of their own.
        BarRequested = 0x0200,
        Printed = 0x0400,
        // Other names used for the declared states.
        Sent = Processing,
        DELIVERED = Served,
        Transfered = Moved,
        CANCELED = Canceled,
        Cancelled = Canceled,
        Completed = Canceled,
        CASHIERED = Finished,
        // Names the client uses.
        IsCancelled = Canceled,
        Deleted = Canceled,
        IsConfirmedByMSR = Finished,
    }
}
