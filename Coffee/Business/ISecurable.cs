namespace Coffee.Business
{
    /// <summary>
    /// A business object that a client may change only while it holds the lock that guards it.
    /// </summary>
    public interface ISecurable
    {
        /// <summary>
        /// Whether the client still has to take the lock before it may change the object.
        /// </summary>
        bool NeedsLock(int clientID);
    }
}
