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
        RequestFailed = 0x07,
        NotLoggedIn = 0x08,
        NotRegisteredStaff = 0x09,
        StaffSignedOut = 0x0A,
        // Other names used for the declared results: every success name is one value.
        Success = Succeed,
        Successful = Succeed,
        Ok = Succeed,
        PasswordNotCorrect = PasswordError,
        UseAnother = AllocationError,
        Fail = RequestFailed,
        WrongPIN = PasswordError,
    }
}
