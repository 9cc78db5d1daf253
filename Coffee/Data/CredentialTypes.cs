/*
 * Kinds of credential, numbered from Unknown at zero through Admin.
 */
namespace Coffee.Data
{
    public enum CredentialTypes
    {
        Unknown = 0x00,
        Staff = 0x01,
        Shop = 0x02,
        User = 0x03,
        Device = 0x04,
        Admin = 0x05,
    }
}
