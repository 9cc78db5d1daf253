namespace Shark.Components
{
    /// <summary>
    /// Base class for generic data package to request a service.
    /// </summary>
    public abstract class ServiceRequestInfo
    {
        /// <summary>
        /// The internal constructor means that only ServiceRequestInfo&lt;T&gt; can derive from
        /// this class outside the assembly.
        /// </summary>
        internal ServiceRequestInfo()
        {
        }
    }

    /// <summary>
    /// Generic data package to request a service process.
    /// </summary>
    public class ServiceRequestInfo<T> : ServiceRequestInfo
    {
        private T data;
        /// <summary>
        /// data to be processed
        /// </summary>
        public T Data { get { return data; } }

        /// <summary>
        /// service requesting wrapper
        /// </summary>
        /// <param name="data">data to be processed</param>
        public ServiceRequestInfo(T data)
        {
            // The data is set only here and cannot be replaced after construction.
            this.data = data;
        }
    }
}
