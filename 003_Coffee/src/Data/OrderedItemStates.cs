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

        Online = 0x0100
    }
}
