/*
 * Stream serialization contract, with length-prefixed variants so several messages can share one
 * stream.
 */
using System;
using System.IO;

namespace Shark.Networking
{
    public interface ISerializer
    {
        void Serialize(Stream output, object data);
        void SerializeWithLengthPrefix<T>(Stream output, T data);
        object Deserialize(Stream input, Type type);
        T DeserializeWithLengthPrefix<T>(Stream input);
    }
}
