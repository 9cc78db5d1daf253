/*
 * Implements ISerializer with protobuf-net, plus generic Serialize and Deserialize overloads the
 * interface does not require. Each method makes one protobuf-net call and rewraps ProtoException,
 * InvalidOperationException and NotSupportedException as SerializationException, keeping the
 * original as inner exception, so callers handle one exception type. Other exception types pass
 * through unchanged. The length-prefixed methods use a fixed 32-bit prefix, so writer and reader
 * must both use the prefixed pair.
 */
using System;
using System.IO;
using ProtoBuf;
using ProtoBuf.Meta;
using Shark.Components;
using System.Runtime.Serialization;

namespace Shark.Networking
{
    public class ProtoBufSerializer : ISerializer
    {
        public void Serialize(Stream output, object data)
        {
            try
            {
                // With no type parameter, the contract is chosen from the object passed in.
                Serializer.NonGeneric.Serialize(output, data);
            }
            catch (ProtoException exc)
            {
                throw new SerializationException("Could not serialize data with protocol buffer", exc);
            }
            catch (InvalidOperationException exc)
            {
                throw new SerializationException("Could not serialize data with protocol buffer", exc);
            }
            catch (NotSupportedException exc)
            {
                throw new SerializationException("Could not serialize data with protocol buffer", exc);
            }
        }

        /// <summary>
        /// Generic overload outside ISerializer, reachable only through a ProtoBufSerializer
        /// reference; it writes no length prefix.
        /// </summary>
        public void Serialize<T>(Stream output, T data)
        {
            try
            {
                Serializer.Serialize(output, data);
            }
            catch (ProtoException exc)
            {
                throw new SerializationException("Could not serialize data with protocol buffer", exc);
            }
            catch (InvalidOperationException exc)
            {
                throw new SerializationException("Could not serialize data with protocol buffer", exc);
            }
            catch (NotSupportedException exc)
            {
                throw new SerializationException("Could not serialize data with protocol buffer", exc);
            }
        }

        public void SerializeWithLengthPrefix<T>(Stream output, T data)
        {
            try
            {
                // Fixed32 writes a four-byte length before the message body, so a reader on a
                // shared stream knows where each message ends; an unprefixed Deserialize on that
                // stream would misread those four bytes as message data.
                Serializer.SerializeWithLengthPrefix(output, data, PrefixStyle.Fixed32);
            }
            catch (ProtoException exc)
            {
                throw new SerializationException("Could not serialize data with protocol buffer", exc);
            }
            catch (InvalidOperationException exc)
            {
                throw new SerializationException("Could not serialize data with protocol buffer", exc);
            }
            catch (NotSupportedException exc)
            {
                throw new SerializationException("Could not serialize data with protocol buffer", exc);
            }
        }

        /// <summary>
        /// The type must be given because protobuf bytes carry no type name; naming a different
        /// type than was written yields wrong values or a SerializationException.
        /// </summary>
        public object Deserialize(Stream input, Type type)
        {
            try
            {
                // protobuf-net takes the type first and the stream second, the reverse of this
                // method's parameter order.
                return Serializer.NonGeneric.Deserialize(type, input);
            }
            catch (ProtoException exc)
            {
                throw new SerializationException("Could not deserialize data with protocol buffer", exc);
            }
            catch (InvalidOperationException exc)
            {
                throw new SerializationException("Could not deserialize data with protocol buffer", exc);
            }
            catch (NotSupportedException exc)
            {
                throw new SerializationException("Could not deserialize data with protocol buffer", exc);
            }
        }

        /// <summary>
        /// Protobuf messages are not self-delimiting, so this reads to the end of the stream, which
        /// should hold exactly one unprefixed message.
        /// </summary>
        public T Deserialize<T>(Stream input)
        {
            try
            {
                return Serializer.Deserialize<T>(input);
            }
            catch (ProtoException exc)
            {
                throw new SerializationException("Could not deserialize data with protocol buffer", exc);
            }
            catch (InvalidOperationException exc)
            {
                throw new SerializationException("Could not deserialize data with protocol buffer", exc);
            }
            catch (NotSupportedException exc)
            {
                throw new SerializationException("Could not deserialize data with protocol buffer", exc);
            }
        }

        public T DeserializeWithLengthPrefix<T>(Stream input)
        {
            try
            {
                // Reads the four-byte length, then exactly that many bytes, so repeated calls pull
                // successive messages written by SerializeWithLengthPrefix.
                return Serializer.DeserializeWithLengthPrefix<T>(input, PrefixStyle.Fixed32);
            }
            catch (ProtoException exc)
            {
                throw new SerializationException("Could not deserialize data with protocol buffer", exc);
            }
            catch (InvalidOperationException exc)
            {
                throw new SerializationException("Could not deserialize data with protocol buffer", exc);
            }
            catch (NotSupportedException exc)
            {
                throw new SerializationException("Could not deserialize data with protocol buffer", exc);
            }
        }
    }
}
