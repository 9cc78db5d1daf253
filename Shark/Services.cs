using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Shark.Common;
using Shark.Components;
using Shark.Extensions;

namespace Shark
{
    /// <summary>
    /// Handle service instance management
    /// </summary>
    public sealed class Services
    {
        private Services() { }

        /// <summary>
        /// These three maps are always locked in the order ID, key, type, in both Register and
        /// UnregisterAll, so the two methods cannot deadlock against each other.
        /// </summary>
        private static Dictionary<int, Service> LookupIDInfo = new Dictionary<int, Service>();
        private static Dictionary<ServiceKey, Service> LookupKeyInfo = new Dictionary<ServiceKey, Service>();
        private static Dictionary<Type, Service> LookupTypeInfo = new Dictionary<Type, Service>();

        /// <summary>
        /// A service is identified by its name together with its request data type, so one name can
        /// be registered once for each data type.
        /// </summary>
        private struct ServiceKey
        {
            public string Name;
            public Type Data;

            public ServiceKey(string name, Type data)
            {
                Name = name;
                Data = data;
            }
        }

        /// <summary>
        /// IDs start at 1 because 0 is the return value for a failed registration.
        /// </summary>
        private static int NextServiceID = 1;

        /// <summary>
        /// Register new service handler
        /// </summary>
        /// <param name="name">Unique service name</param>
        /// <param name="handler">Class Type of T:Shark.Components.ServiceHandler that expected to be processor of this service</param>
        /// <returns>New service instance ID. Zero value represents unsuccessful registration and an existing registration exists.</returns>
        public static int Register(string name, Type handler)
        {
            // prepare new class service id
            int serviceID = 0;

            Monitor.Enter(LookupIDInfo);
            try
            {
                Monitor.Enter(LookupKeyInfo);
                try
                {
                    Monitor.Enter(LookupTypeInfo);
                    try
                    {

                        // incorrect service class
                        if (handler == null)
                        {
                            Log<Services>.Error("[Registering] Attempt to register null as Shark Service [" + name + "]");
                            return serviceID;
                        }

                        // incorrect service name
                        if (name == null || name == string.Empty)
                        {
                            Log<Services>.Error("[Registering] Attempt to register Shark Service with null or empty name [" + handler.AssemblyQualifiedName + "]");
                            return serviceID;
                        }

                        // does not implement IServiceHanlder
                        if (handler.GetInterface(typeof(Shark.Components.IServiceHandler).Name) != typeof(Shark.Components.IServiceHandler))
                        {
                            Log<Services>.Error("[Registering] Registered type is not implemented as Shark Service [" + handler.AssemblyQualifiedName + "]");
                            return serviceID;
                        }

                        // find the first generic handler type
                        Type sHandlerType = handler.BaseType;
                        // The walk goes up the base types until it reaches a closed
                        // ServiceHandler<,>; the first generic argument of that type is the data
                        // type used in the lookup key.
                        while (sHandlerType != null && !(sHandlerType.IsGenericType && sHandlerType.GetGenericTypeDefinition() == typeof(Shark.Components.ServiceHandler<,>)))
                            sHandlerType = sHandlerType.BaseType;

                        if (sHandlerType == null)
                        {
                            Log<Services>.Error("[Registering] Registered type is not derived from Shark ServiceHandler [" + handler.AssemblyQualifiedName + "]");
                            return serviceID;
                        }


                        // new unique search keyz
                        ServiceKey key = new ServiceKey(name, sHandlerType.GetGenericArguments()[0]);

                        // Registering the same handler again under the same key returns the
                        // existing ID, while a different handler under that key is refused with 0.
                        if (LookupKeyInfo.ContainsKey(key))
                        {
                            if (handler != LookupKeyInfo[key].HandlerType)
                            {
                                Log<Services>.Error("[Registering] Duplicated registration information between " +
                                    " registered type [" + LookupKeyInfo[key].HandlerType.AssemblyQualifiedName + "]" +
                                    " and registering type [" + handler.AssemblyQualifiedName + "]");

                                return 0;
                            }

                            Log<Services>.Information("[Registering] Type [" + handler.AssemblyQualifiedName + "] is already registered as Shark Service, no futher registration is required");
                            return LookupKeyInfo[key].ID;
                        }


                        try
                        {
                            // GetConstructor returns null when there is no public parameterless
                            // constructor, and calling Invoke on it throws the
                            // NullReferenceException caught below.
                            Shark.Components.IServiceHandler sInstance = (Shark.Components.IServiceHandler)handler.GetConstructor(new Type[] { }).Invoke(new object[] { });
                            Service service = new Service(NextServiceID, name, sInstance);

                            // success to create an instance
                            LookupIDInfo[NextServiceID] = service;
                            LookupKeyInfo[key] = service;

                            Log<Services>.Information("[Registering] Shark Service [ID: " + NextServiceID.ToString("0000") + " Name:" + name + "] is registered to Type [" + handler.FriendlyName() + "]");

                            // The counter only advances after a successful registration, so the
                            // returned ID is the value it had before the increment.
                            NextServiceID++;
                            return NextServiceID - 1;

                        }
                        catch (NullReferenceException e)
                        {
                            Log<Services>.Error("[Registering] Type [" + handler.AssemblyQualifiedName + "] does not have public parameterless constructor\n" + e.ToString());
                        }

                        return 0;
                    }
                    finally
                    {
                        Monitor.Exit(LookupTypeInfo);
                    }
                }
                finally
                {
                    Monitor.Exit(LookupKeyInfo);
                }
            }
            finally
            {
                Monitor.Exit(LookupIDInfo);
            }

        }

        /// <summary>
        /// This empties all lookup maps but leaves NextServiceID as it is, so later registrations
        /// get new IDs and never reuse old ones.
        /// </summary>
        internal static void UnregisterAll()
        {
            Monitor.Enter(LookupIDInfo);
            try
            {
                Monitor.Enter(LookupKeyInfo);
                try
                {
                    Monitor.Enter(LookupTypeInfo);
                    try
                    {
                        LookupIDInfo.Clear();
                        LookupKeyInfo.Clear();
                        LookupTypeInfo.Clear();
                    }
                    finally
                    {
                        Monitor.Exit(LookupTypeInfo);
                    }
                }
                finally
                {
                    Monitor.Exit(LookupKeyInfo);
                }
            }
            finally
            {
                Monitor.Exit(LookupIDInfo);
            }
        }

        /// <summary>
        /// Returns service instance of the specified id
        /// </summary>
        /// <param name="id"></param>
        public static Service Get(int id)
        {
            Monitor.Enter(LookupIDInfo);
            try
            {
                if (LookupIDInfo.ContainsKey(id))
                    return LookupIDInfo[id];
            }
            finally
            {
                Monitor.Exit(LookupIDInfo);
            }
            return null;
        }

        /// <summary>
        /// Returns service instance  of the specified name and data type
        /// </summary>
        /// <param name="name">name of a requested service</param>
        /// <param name="dataType">request handling data type</param>
        public static Service Get(String name, Type dataType)
        {
            // The lookup needs an exact match on the data type, so a request data type derived
            // from the registered one will not find the service.
            ServiceKey key = new ServiceKey(name, dataType);

            Monitor.Enter(LookupKeyInfo);
            try
            {
                if (LookupKeyInfo.ContainsKey(key))
                    return LookupKeyInfo[key];
            }
            finally
            {
                Monitor.Exit(LookupKeyInfo);
            }
            return null;
        }

        /// <summary>
        /// Returns all services of the specified name
        /// </summary>
        /// <param name="name">name of a requested service</param>
        public static Service[] Get(String name)
        {
            List<Service> list = new List<Service>();
            // This scans every key under the lock; the result is an empty array when no service
            // has the name.
            Monitor.Enter(LookupKeyInfo);
            try
            {
                foreach (KeyValuePair<ServiceKey, Service> p in LookupKeyInfo)
                {
                    if (p.Key.Name == name)
                        list.Add(p.Value);
                }

            }
            finally
            {
                Monitor.Exit(LookupKeyInfo);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Find and returns a service instance that handler data type of DataType and have name of name
        /// </summary>
        /// <param name="name">name of a requested service</param>
        /// <typeparam name="DataType"> request handling data type which must be inherited or equaled to registered service DataType</typeparam>
        public static Service Get<DataType>(string name)
        {
            return Get(name, typeof(DataType));
        }

        /// <summary>
        /// Process data using a service instance that handler type is specified type and have specified name.
        /// </summary>
        /// <typeparam name="TData">Requesting data type</typeparam>
        /// <typeparam name="TResult">Expected result type</typeparam>
        /// <param name="name">requesting service name</param>
        /// <param name="data">data package required for processing</param>
        /// <param name="onFail">result to be return if process failed or data validation is failed.</param>
        public static TResult Process<TData, TResult>(string name, ServiceRequestInfo<TData> data, TResult onFail = default(TResult))
        {
            if (name == null)
                return onFail;

            Service service = Get<TData>(name);
            // The registered return type must be TResult itself or a subclass of it; when no
            // service matches, onFail is returned and nothing is processed.
            if (service == null || (service.ReturnType != typeof(TResult) && !(service.ReturnType.IsSubclassOf(typeof(TResult)))))
                return onFail;

            try
            {
                // Only ServiceException is turned into onFail; any other exception, including a
                // failed cast, reaches the caller.
                return (TResult)service.Process(data);
            }
            catch (ServiceException)
            {
                return onFail;
            }

        }

        /// <summary>
        /// Asynchronously process data using a service instance that handler type is specified type and have specified name.
        /// </summary>
        /// <typeparam name="TData">Requesting data type</typeparam>
        /// <typeparam name="TResult">Expected result type</typeparam>
        /// <param name="name">requesting service name</param>
        /// <param name="data">data package required for processing</param>
        /// <param name="onFail">result to be return if process failed or data validation is failed.</param>
        public static void ProcessASync<TData, TResult>(string name, ServiceRequestInfo<TData> data, TResult onFail = default(TResult), OnSimpleResponseHandler<TResult> handler = null)
        {
            if (name == null)
                return;

            // Each call starts its own new thread, and the arguments are packed into an array
            // because ParameterizedThreadStart takes a single object.
            Thread thread = new Thread(ProcessASyncThread<TData, TResult>);
            thread.Start(new object[] { name, data, onFail, handler });
        }

        private static void ProcessASyncThread<TData, TResult>(object param)
        {
            if (param == null)
                return;

            // The unpack order must match the array built in ProcessASync: name, data, onFail,
            // handler.
            object[] list = (object[])param;
            string name = (string)list[0];
            ServiceRequestInfo<TData> data = (ServiceRequestInfo<TData>)list[1];
            TResult onFail = (TResult)list[2];
            OnSimpleResponseHandler<TResult> handler = (OnSimpleResponseHandler<TResult>)list[3];

            // The handler gets onFail when processing fails, so a callback cannot tell a failure
            // apart from a result equal to onFail.
            TResult result = Process<TData, TResult>(name, data, onFail);
            if (handler != null)
                handler(result);
        }

        /// <summary>
        /// Returns all current registered services
        /// </summary>
        public static Service[] All
        {
            get
            {
                Monitor.Enter(LookupIDInfo);
                try
                {
                    Service[] services = new Service[LookupIDInfo.Count];
                    LookupIDInfo.Values.CopyTo(services, 0);

                    return services;
                }
                finally
                {
                    Monitor.Exit(LookupIDInfo);
                }
            }
        }


    }
}
