namespace Coffee.Data
{
    /// <summary>
    /// Marks who a private request is made for (a staff member); the private service handlers
    /// resolve one from the request's credential before they process it.
    /// </summary>
    public interface ICredential
    {
    }
}
