/*
 * Byte-sized enumeration of communication kinds, with zero reserved for Unknown.
 */
namespace Shark.Networking
{
    internal enum CommunicationTypes : byte
    {
        Unknown = 0x00,
        SharkCommunicatorService = 0x01,
        SharkService = 0x02,
    }
}
