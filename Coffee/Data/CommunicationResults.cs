namespace Coffee.Data
{
    /// <summary>
    /// Stored as a byte. Zero means no result was set.
    /// </summary>
    public enum CommunicationResults : byte
    {
        Unknown = 0x00,
        NotPermitted = 0x01,
        InvalidCredential = 0x02,
        InvalidRequest = 0x03,
        OK = 0x04,
        RequestFailed = 0x05,
        InvalidServiceID = 0x06,
        // Other names used for the declared results: every success name is OK.
        DataObtained = OK,
        Okay = OK,
        Success = OK,
        InsufficientPermission = NotPermitted,
        StaffNotVerified = InvalidCredential,
        InvalidInput = InvalidRequest,
    }
}
