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
    }
}
