namespace Shark.Networking
{
    /// <summary>
    /// Marks a service handler whose service can be called by other machines through the
    /// <see cref="Communicator"/>; services without it stay local.
    /// </summary>
    public interface INetworkCompatible
    {
    }
}
