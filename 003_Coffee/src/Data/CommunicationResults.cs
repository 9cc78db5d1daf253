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
        OK = 0x04
    }
}
