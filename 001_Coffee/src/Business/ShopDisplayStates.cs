namespace Coffee.Business
{
    /// <summary>
    /// Values follow member order from 0, so reordering changes stored or serialized states.
    /// </summary>
    public enum ShopDisplayStates
    {
        Toasting,
        ShopLogin,
        StaffLogin,
        Waiting,
        Workspace,
    }
}
