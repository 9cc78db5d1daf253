/*
 * Table state flags; TakenAway is another name for Online's bit 0x0020.
 */
namespace Coffee.Data
{
    using System;

    [Flags]
    public enum TableStates
    {
        Unknown     = 0x0000,
        Free        = 0x0001,
        Serving     = 0x0002,
        Locked      = 0x0004,
        Deleted     = 0x0008,
        Outdated    = 0x0010,
        Online      = 0x0020,
        TakenAway   = Online,
    }
}
