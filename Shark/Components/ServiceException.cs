using System;

namespace Shark.Components
{
    /// <summary>
    /// Exception throwed if service failed on processing data
    /// </summary>
    public class ServiceException : Exception
    {
        /// <summary>
        /// The constructors are internal, so code outside this assembly can catch ServiceException
        /// but cannot throw it.
        /// </summary>
        internal ServiceException()
        {

        }

        internal ServiceException(string message) : base(message)
        {

        }

        internal ServiceException(string message, Exception innerException) : base(message, innerException)
        {

        }
    }


}
