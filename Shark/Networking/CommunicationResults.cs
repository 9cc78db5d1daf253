namespace Shark.Networking
{
    /// <summary>
    /// Sent as one byte, so values must stay in 0–255 and keep their numbers for peers to agree.
    /// </summary>
    public enum CommunicationResults : byte
    {
        /// <summary>
        /// Zero is the default of an unset value, so it marks a result that was never set, not
        /// success.
        /// </summary>
        Unknown = 0, // Unknown communication result
        OK = 1, // Communication was successfull
        NotConnected = 2, // Could not establish connection
        ConnectionError = 3, // Communication interrupted for connectivity reasons
        UnrecognizedService = 4, // Service was not found by the target machine
        RequestIsNotTransportable = 5, // Could not send the request
        ResponseIsNotTransportable = 6, // Could not send the response
        MalformedRequestData = 7, // Target machine was unable to process the data
        MalformedResponseData = 8, // The response on the target machine was not returnable
        ServiceProcessingError = 9, // Service processing error on target machine
        NotProcessed = 10, // The service was not processed on target machine
        FailedBecauseOfSecurity = 11, // Refused locally: the credential was not accepted
        FailedBecauseOfOperation = 12, // Refused locally: the service could not perform the operation
        Success = OK,
        Successful = OK,
        Exception = ServiceProcessingError,
        Error = Unknown,
    }
}
