using System;

namespace Coffee.Data
{
    /// <summary>
    /// Flags; a staff member may hold several roles.
    /// </summary>
    [Flags]
    public enum StaffPermissions
    {
        Unknown = 0x0000,
        OrderTaker = 0x0001,
        Runner = 0x0002,
        Bartender = 0x0004,
        Cashier = 0x0008,
        Manager = 0x0010,
        Security = 0x0020,
        Online = 0x0040,
    }
}
