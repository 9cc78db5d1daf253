namespace Coffee.Data
{
    /// <summary>
    /// Zero is the default before any outcome is known.
    /// </summary>
    public enum LoginResultStates
    {
        Unknown = 0x00,
        Succeed = 0x01,
        UsernameError = 0x02,
        PasswordError = 0x03,
        AllocationError = 0x04,
        InvalidCredentialType = 0x05,
        InvalidCredential = 0x06,
        RequestFailed = 0x07
    }
}
