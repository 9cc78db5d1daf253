/*
 * Exposes read-only creation and last-update timestamps for a record.
 */
using System;

namespace Coffee.Data
{
    public interface ITimeBasedData
    {
        DateTime CreationTime { get; }

        DateTime LastUpdate { get; }
    }
}
