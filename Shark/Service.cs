/*
 * Wraps a service handler with a fixed ID and name, and offers type tests plus synchronous and
 * threaded request processing. Process forwards to the handler, logging any exception to the
 * Services error log before rethrowing. Process<TReturn> builds on it by casting the result, and
 * ProcessASync runs that typed path on a new thread and reports through a callback instead of
 * throwing.
 */
using System;
using System.Threading;
using Shark.Components;
using Shark.Common;

namespace Shark
{
    /// <summary>
    /// Built only through the internal constructor, so the ID, name and handler stay fixed
    /// afterwards.
    /// </summary>
    public sealed class Service
    {
        /// <summary>
        /// Handler
        /// </summary>
        IServiceHandler handler;
        /// <summary>
        /// Name
        /// </summary>
        string name;
		/// <summary>
		/// ID
		/// </summary>
		int id;

		public bool Is<T>()
		{
			return handler is T;
		}
        /// <summary>
        /// Matches when the handler's type equals T, derives from T, or has an interface found by
        /// T's simple name that is T itself.
        /// </summary>
        public bool Is(Type T)
        {
            return handler.GetType() == T ||
                handler.GetType().IsSubclassOf(T) ||
                handler.GetType().GetInterface(T.Name) == T;
        }
		/// <summary>
		/// Plain cast, which throws InvalidCastException when the handler is not a T.
		/// </summary>
		public T As<T>() 
		{
			return (T)handler;
		}
        public Type HandlerType
        {
            get
            {
                return handler.GetType();
            }
        }
        public Type DataType
        {
            get
            {
                return handler.DataType;
            }
        }
        public Type ReturnType
        {
            get
            {
                return handler.ReturnType;
            }
        }
        /// <summary>
        /// Name String of the Service
        /// </summary>
		public string Name
		{
			get { return name; }
		}
		public int ID
		{
			get { return id; }
		}

        public object Process(ServiceRequestInfo info)
        {
            try
            {
                return handler.Process(info);
            }
            catch (Exception err)
            {
                Log<Services>.Error("[Calling (ID:" + id + " Name:" + name + ")]\n" + err);
                throw err;
            }
        }
        public TReturn Process<TReturn>(ServiceRequestInfo info)
        {
            object retobj = Process(info);
            ServiceException err;
            try
            {
                // Unboxing needs the exact type. A boxed int result requested as long fails here
                // and becomes an InvalidServiceDataException.
                return (TReturn)retobj;
            }
            catch(InvalidCastException)
            {
                err = new InvalidServiceDataException(ServiceDataTypes.ResponseData,
                    "Service processing result of type [" + ReturnType.AssemblyQualifiedName +
                    "] could not be conveted to [" + typeof(TReturn).AssemblyQualifiedName + "]");
                Log<Services>.Error("[Calling (ID:" + id + " Name:" + name + ")]\n" + err);
                throw err;
            }
        }
        /// <summary>
        /// Returns at once. Results and errors reach only the callback, and with no callback both
        /// are discarded.
        /// </summary>
        public void ProcessASync<TReturn>(ServiceRequestInfo info, OnResponseHandler<TReturn> handler = null)
        {
            Thread t = new Thread(this.ProcessASyncThread<TReturn>);
            // The request and the callback travel as one object array because the thread start
            // delegate takes a single parameter.
            t.Start(new object[] { info, handler });
        }
        private void ProcessASyncThread<T>(object param)
        {
            object[] paramsarr = (object[])param;

            var info = (ServiceRequestInfo)paramsarr[0];
            var handler = (OnResponseHandler<T>)paramsarr[1];

            try
            {
                T t = Process<T>(info);
                if (handler != null) handler(t, null);
            }
            catch (ServiceException err)
            {
                // A ServiceException reaches the callback as is; any other exception from Process is
                // wrapped below.
                if (handler != null) handler(default(T), err);
            }
            catch (Exception ex)
            {
                // When the handler threw this exception, Process has already logged it once. It is
                // logged again here and then wrapped as a response-data error.
                ServiceException err = new InvalidServiceDataException(ServiceDataTypes.ResponseData,
                    "Service processing failed: " + ex.Message);
                Log<Services>.Error("[Calling (ID:" + id + " Name:" + name + ")]\n" + ex);
                if (handler != null) handler(default(T), err);
            }
        }

        internal Service(int id, string name, IServiceHandler handler)
        {
            this.id = id;
            this.name = name;
            this.handler = handler;
        }
    }
}
