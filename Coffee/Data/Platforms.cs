/*
 * Platform codes carried in update messages and used to choose a package's file extension.
 */
using ProtoBuf;

namespace Coffee.Data
{
    [ProtoContract]
    public enum Platforms
    {
        Unknown = 0,
        WindowsPC = 1,
        Android = 2,
    }
}
