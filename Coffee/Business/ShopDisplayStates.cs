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
        // Set by the client before the first poll, so any state counts as a change.
        None = 5,
        // Set by the client after a shop logout, so the next poll handles whatever state comes.
        NotLoggedIn = 6,
        // Names the client uses for the declared states.
        ShopNotLoggedIn = ShopLogin,
        LoginRequired = ShopLogin,
        Disconnected = ShopLogin,
        WaitingStaffLogin = StaffLogin,
        Authenticated = StaffLogin,
        Loading = Waiting,
        Busy = Waiting,
        Information = Toasting,
        DevMode = Toasting,
        KickedOut = Workspace,
    }
}
