/*
 * Exposes a read-only 64-bit unsigned identifier for indexed records.
 */
using System;
using ProtoBuf;

namespace Coffee.Data
{
    public interface IIndexedData
    {
        UInt64 ID { get; }
    }
}
