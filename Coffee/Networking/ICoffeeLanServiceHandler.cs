namespace Coffee.Networking
{
    /// <summary>
    /// Marks the services of the shop's LAN, which can also be reached by the host's UDP
    /// announcements.
    /// </summary>
    public interface ICoffeeLanServiceHandler
    {
    }
}
