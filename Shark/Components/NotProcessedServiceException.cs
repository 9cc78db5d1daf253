using System;

namespace Shark.Components
{
    /// <summary>
    /// This exception is thrown if a request cannot be handled to the sending host
    /// </summary>
    public class NotProcessedServiceException : ServiceException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Shark.Components.NotProcessedServiceException"/> class.
        /// </summary>
        public NotProcessedServiceException() : base() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="Shark.Components.NotProcessedServiceException"/> class with a specified error message
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public NotProcessedServiceException(string message) : base(message) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="Shark.Components.NotProcessedServiceException"/> class with a specified error message 
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="innerException">The inner exception.</param>
        public NotProcessedServiceException(string message, Exception innerException) : base(message, innerException) { }
    }
}
