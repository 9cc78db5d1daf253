/*
 * Day flags start at 0x0002, which leaves bit 0x0001 unused; All (0xFE) is the OR of the seven
 * days.
 */
using System;

namespace Coffee.Data
{
    [Flags]
    public enum WorkingDays
    {
        None      = 0x0000,
        Monday    = 0x0002,
        Tuesday   = 0x0004,
        Wednesday = 0x0008,
        Thursday  = 0x0010,
        Friday    = 0x0020,
        Saturday  = 0x0040,
        Sunday    = 0x0080,
        All       = 0x00FE
    }
}
