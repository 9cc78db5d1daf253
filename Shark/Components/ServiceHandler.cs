using System;
using System.Linq;

namespace Shark.Components
{
    /// <summary>
    /// Construct T:Shark.Components.ServiceHandler to process data and produce result.
    /// </summary>
    public abstract class ServiceHandler<TData, TReturn> : IServiceHandler
    {

        /// <summary>
        /// Process the request data and produce the result. 
        /// </summary>
        /// <param name="info">Arguments for making a request</param>
        /// <returns>result from processed data or null</returns>
        protected abstract TReturn Process(ServiceRequestInfo<TData> info);

        /// <summary>
        /// Process the request data and produce the result. 
        /// </summary>
        /// <param name="info">Arguments for making a request</param>
        /// <returns>result from processed data or null</returns>
        public object Process(ServiceRequestInfo info)
        {
            // Both null and a request built for a different data type are rejected before the
            // typed overload runs, so Process(ServiceRequestInfo<TData>) never sees a null or a
            // mismatched argument.
            if (info == null || (info as ServiceRequestInfo<TData>) == null)
            {
                throw new InvalidServiceDataException(ServiceDataTypes.Input, info == null ? "Null service request arguments" : 
                    "Service request argument of type [" + info.GetType().AssemblyQualifiedName + "] is not delivered from [" + typeof(ServiceRequestInfo<TData>).AssemblyQualifiedName + "]");
            }

            // The result is kept as object so the output check below can test it against TReturn
            // after the call.
            object result;
            try
            {
                result = Process(info as ServiceRequestInfo<TData>);
            }
            catch (Exception e)
            {
                // Thread aborts and service exceptions, including InvalidServiceDataException,
                // pass through unchanged; any other exception is wrapped in a ServiceException so
                // callers only need to catch that one type.
                if (e is System.Threading.ThreadAbortException || e is ServiceException)
                    throw e;

                throw new ServiceException("Error detected while service is processing requested data (" + e.GetType().FullName + ")", e);
            }

            // A null result is allowed only when TReturn can hold null; for a value-type TReturn
            // such as int, a null result is rejected as invalid output.
            if ((result == null && default(TReturn) != null) || ((result != null) && !(result is TReturn)))
            {
                throw new InvalidServiceDataException(ServiceDataTypes.Output, "Type of data (" + 
                    (result == null ? "null" : result.GetType().AssemblyQualifiedName) + 
                    ") is not delivered from type " + typeof(TReturn).AssemblyQualifiedName);
            }

            return result;
        }

        /// <summary>
        /// Represent the type of Request data that being handled.
        /// </summary>
        public Type DataType
        {
            get
            {
                return typeof(TData);
            }
        }

        /// <summary>
        /// Represent the type of result being produced when handling request data.
        /// </summary>
        public Type ReturnType
        {
            get
            {
                return typeof(TReturn);
            }
        }
    }
}
