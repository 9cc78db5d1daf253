using System;
using System.Linq;

namespace Shark.Components
{
    /// <summary>
    /// Exception throwed when an input or output of the service process is failled on validation
    /// </summary>
    public class InvalidServiceDataException : ServiceException
    {
        /// <summary>
        /// This records whether the process input or the process output failed validation.
        /// </summary>
        private ServiceDataTypes type;
        /// <summary>
        /// Special the failled data type for process input and process output
        /// </summary>
        public ServiceDataTypes DataType { get { return type; } }

        /// <summary>
        /// Default contructor
        /// </summary>
        /// <param name="type">failed data type on validaton from process input or process output</param>
        public InvalidServiceDataException(ServiceDataTypes type)
        {
            this.type = type;
        }

        /// <summary>
        /// Default constructor with exception message
        /// </summary>
        /// <param name="type">failed data type on validaton from process input or process output</param>
        /// <param name="message">exception message</param>
        public InvalidServiceDataException(ServiceDataTypes type, string message) : base(message)
        {
            this.type = type;
        }

        /// <summary>
        /// Exception constructor with exception message and inner exception
        /// </summary>
        /// <param name="type">failed data type on validaton from process input or process output</param>
        /// <param name="message">exception message</param>
        /// <param name="innerException">inner exception</param>
        public InvalidServiceDataException(ServiceDataTypes type, string message, Exception innerException) : base(message, innerException)
        {
            this.type = type;
        }
    }


}
