#region References
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using Shark.Common;
using Shark.Components;
using Shark.Extensions;
#endregion

namespace Shark.Networking
{
    /// <summary>
    /// Communicator provides services listing, answering remote request and communication facilities.
    /// It a Singleton and implements IAutomation interface to control its execution loop.
    /// </summary>
    public sealed class Communicator : SingleThreadedWorker, IAutomation
    {
        /// <summary>
        /// Keeps the list of services registered by remote machines, the first key is the address of remote machine,
        /// and the second key is the name of service.
        /// </summary>
        private static Dictionary<string, Dictionary<string, int>> PartnerServiceList = new Dictionary<string, Dictionary<string, int>>();

        /// <summary>
        /// Keeps track of all Communicator's instances in the same process with listening port as their key.
        /// </summary>
        private static Dictionary<int, Communicator> Instances = new Dictionary<int, Communicator>();

        /// <summary>
        /// Communicator is a singleton
        /// </summary>
        private static Communicator Singleton = null;

        /// <summary>
        /// Use DNS to resolve local IP addresses
        /// </summary>
        private static bool UseDnsToResolveLocalAddresses = true;

        /// <summary>
        /// Use NetworkInterface to resolve local IP addresses
        /// </summary>
        private static bool UseNetworkInterfaceToResolveLocalAddresses = true;

        /// <summary>
        /// Used for multi-thread synchronization
        /// </summary>
        static object Locker = new object();

        /// <summary>
        /// Used to serialize and deserialize data exchanged between endpoints
        /// </summary>
        private static ISerializer serializer = new ProtoBufSerializer();
        
        /// <summary>
        /// The serializer Communicator use to serialize and deserialize objects
        /// </summary>
        public static ISerializer Serializer
        {
            get { return serializer; }
            set { if (value != null) serializer = value; }
        }

        /// <summary>
        /// Largest request data in bytes that a peer may send; a longer one is refused unread
        /// </summary>
        private const long MaxRequestLength = 64 * 1024 * 1024;

        /// <summary>
        /// Time in millieseconds for network connection to open
        /// </summary>
        public static int ConnectionTimeout { get; set; }
        
        /// <summary>
        /// Port must be published before instance is started
        /// </summary>
        private static int port = 2802;

        /// <summary>
        /// The port to listen for incoming connections
        /// </summary>
        public static int Port
        {
            get { return port; }
            set
            {
                if (!IsRunning)
                {
                    port = value;
                    return;
                }

                if (port != value)
                {
                    Log<Communicator>.Warning("[Instance " + port + "] Attempt to change listening port of running instance is not allowed");    
                }
            }
        }

        /// <summary>
        /// The local address to listen on; any address unless set before the instance starts.
        /// </summary>
        public static IPAddress ListenAddress { get; set; }

        /// <summary>
        /// Run listerner.
        /// </summary>
        private static TcpListener listener = null;

        /// <summary>
        /// Initializes default connection timeout
        /// </summary>
        static Communicator()
        {
            ConnectionTimeout = 10000;
            ListenAddress = IPAddress.Any;
        }

        /// <summary>
        /// Object construction is restricted to its method
        /// </summary>
        public Communicator()
        {
            lock (Locker)
            {
                if (Singleton == null)
                    Singleton = this;
                else
                    throw new InvalidOperationException("Shark Communicator is designed to work as automation only");
            }
        }

        #region IAutomation

        /// <summary>
        /// IAutomation interface start implementation
        /// </summary>
        void IAutomation.Start()
        {
            base.Start();
        }

        /// <summary>
        /// IAutomation interface stop implementation
        /// </summary>
        void IAutomation.Stop()
        {
            base.Stop();
        }

        /// <summary>
        /// IAutomation interface IsRunning implementation
        /// </summary>
        bool IAutomation.IsRunning
        {
            get { return base.IsRunning; }
        }

        #endregion

        #region SingleThreadedWorker implementation

        /// <summary>
        /// SingleThreadedWorker start up implementation
        /// </summary>
        protected override void Startup()
        {
            try
            {
                Log<Communicator>.Information("Instance start listening on port " + port);
                listener = new TcpListener(ListenAddress, port);
                listener.Start();
                
                lock (Instances)
                    Instances[port] = this;
            }
            catch (SocketException)
            {
                Log<Communicator>.Information("Instance failed to listen on port " + port);
                listener = null;
                port++;
            }
        }

        /// <summary>
        /// SingleThreadedWorker work once implementation
        /// </summary>
        protected override void WorkOnce()
        {
            if (listener == null)
            {
                Startup();
            }
            else if (listener.Pending())
            {
                Socket client = listener.AcceptSocket();
                Thread clientThread = new Thread(OnRequestedThread);
                clientThread.Start(client);
            }
            else
            {
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// SingleThreadedWorker shut down implementation
        /// </summary>
        protected override void Shutdown()
        {
            try
            {
                if (listener != null)
                {
                    listener.Stop();

                    lock (Instances)
                        if (Instances.ContainsKey(port) && Instances[port] == this)
                            Instances.Remove(port);

                    Log<Communicator>.Information("Instance stopped listening on port " + port);
                }
            }
            catch (SocketException)
            {
                Log<Communicator>.Information("Error detected while instance try to stop listen on port " + port);
            }
            finally
            {
                listener = null;
            }
        }

        #endregion

        /// <summary>
        /// Communicator's IsRunning property
        /// </summary>
        public static new bool IsRunning
        {
            get { return Singleton != null && ((SingleThreadedWorker) Singleton).IsRunning && listener != null; }
        }

        /// <summary>
        /// Communicator's Start method
        /// </summary>
        public static new void Start()
        {
            if (Singleton != null)
                ((SingleThreadedWorker) Singleton).Start();
        }

        /// <summary>
        /// Communicator's Stop method
        /// </summary>
        public static new void Stop()
        {
            if (Singleton != null)
                ((SingleThreadedWorker) Singleton).Stop();
        }

        #region Command answereing

        /// <summary>
        /// Answer task 
        /// </summary>
        /// <param name="param">Task's parameters (Socket client)</param>
        private void OnRequestedThread(object param)
        {
            Socket client = (Socket)param;
            IPEndPoint remote;
            NetworkStream stream;
            
            try
            {
                // read while the connection is sound: Mono has no remote end point once it broke
                remote = client.RemoteEndPoint as IPEndPoint;
            }
            catch (SocketException)
            {
                // broken before this thread started: drop it
                Log<Communicator>.Error("[response] Connection error");
                client.Close();
                return;
            }

            try
            {
                stream = new NetworkStream(client);
            }
            catch (IOException)
            {
                Log<Communicator>.Error("[" + remote.Address + "] [response] Connection error");
                client.Close();
                return;                
            }

            MemoryStream serialized = new MemoryStream();
            bool keepalive = true;

            try
            {
                client.NoDelay = true;
                
                BinaryReader reader = new BinaryReader(stream);

                int id = reader.ReadInt32();
                CommunicationTypes type = (CommunicationTypes)reader.ReadByte();
                
                object result;
                CommunicationResults status;

                switch (type)
                {
                    case CommunicationTypes.SharkCommunicatorService:

                        switch (id)
                        {
                            case CommunicatorServices.IsSharkCommunicator: //ask Networking.Communicator if its the one
                                result = CommunicatorServices.IsSharkCommunicatorHandler();
                                status = CommunicationResults.OK;
                                break;
                            case CommunicatorServices.GetSharkServiceList: //ask remote host for CommunicatorServices.List
                                result = CommunicatorServices.GetSharkServiceListHandler();
                                status = CommunicationResults.OK;
                                break;
                            default:
                                result = null;
                                status = CommunicationResults.UnrecognizedService;
                                break;
                        }
                        
                        break;
                    case CommunicationTypes.SharkService:

                        Service service = Services.Get(id);
                        result = null;
                        status = CommunicationResults.Unknown;

                        object obj = null;

                        if (service != null && service.Is<INetworkCompatible>())
                        {
                            long requestLength = reader.ReadInt64();

                            if (requestLength > MaxRequestLength)
                                status = CommunicationResults.MalformedRequestData;
                            else if (requestLength > -1)
                            {
                                while (serialized.Length < requestLength)
                                {
                                    byte[] data = reader.ReadBytes((int)Math.Min(81920, requestLength - serialized.Length));
                                    if (data.Length == 0)
                                        throw new EndOfStreamException();
                                    serialized.Write(data, 0, data.Length);
                                }

                                serialized.Position = 0;
                        
                                try
                                {
                                    obj = serializer.Deserialize(serialized, service.DataType);
                                }
                                catch (SerializationException e)
                                {
                                    Log<Communicator>.Error("[" + remote.Address + "] [response] Malformed request data (SRV:[" + service.HandlerType.AssemblyQualifiedName + "])\n" + e);
                                    status = CommunicationResults.MalformedRequestData;
                                }
                        
                                serialized.Close();
                                serialized = new MemoryStream();
                            }

                            if (status == CommunicationResults.Unknown)
                            {
                                try
                                {
                                    Type requestInfoType = typeof(NetworkServiceRequestInfo<>).MakeGenericType(service.DataType);

                                    ConstructorInfo ci = requestInfoType.GetConstructor(new Type[] {typeof (IPEndPoint), service.DataType});
                                    ServiceRequestInfo serviceRequestInfo = (ServiceRequestInfo) ci.Invoke(new[] {remote, obj});

                                    result = service.Process(serviceRequestInfo);
                                    status = CommunicationResults.OK;
                                }
                                catch (InvalidServiceDataException invalidServiceDataException)
                                {
                                    Log<Communicator>.Error("[" + remote.Address + "] [response] Malformed " + invalidServiceDataException.DataType + " (SRV:[" + service.HandlerType.AssemblyQualifiedName + "])");
                                    status = (invalidServiceDataException.DataType == ServiceDataTypes.Request) ? CommunicationResults.MalformedRequestData : CommunicationResults.MalformedResponseData;
                                }
                                catch (NotProcessedServiceException notProcessedServiceException)
                                {
                                    Log<Communicator>.Error("[" + remote.Address + "] [response] Service refused to process request with reason: " + notProcessedServiceException.Message + " (SRV:[" + service.HandlerType.AssemblyQualifiedName + "])");
                                    status = CommunicationResults.NotProcessed;
                                }
                                catch (ServiceException serviceException)
                                {
                                    Log<Communicator>.Error("[" + remote.Address + "] [response] Error detected while service processing requested data (" + serviceException.InnerException.GetType().FullName + ") (SRV:[" + service.HandlerType.AssemblyQualifiedName + "] REQ:[" + ((obj == null) ? "null" : obj.GetType().AssemblyQualifiedName) + "])");
                                    status = CommunicationResults.ServiceProcessingError;
                                }
                            }
                        }
                        else
                        {
                            Log<Communicator>.Error("[" + remote.Address + "] [response] Unrecognized service or service is not a network service (SID:" + id + ")");
                            status = CommunicationResults.UnrecognizedService;
                        }
                        
                        break;
                    default:
                        result = null;
                        status = CommunicationResults.UnrecognizedService;
                        break;
                }

                try
                {
                    serializer.Serialize(serialized, result);
                }
                catch (SerializationException e)
                {
                    Log<Communicator>.Error("[" + remote.Address + "] [response] Could not serialize response data\n" + e);
                    status = CommunicationResults.ResponseIsNotTransportable;
                }
                BinaryWriter writer = new BinaryWriter(stream);
                writer.Write((byte)status);
                     
                if (result != null)
                {
                    writer.Write(serialized.Length);
                    serialized.WriteTo(stream);
                }
                else
                {
                    writer.Write((long)-1);
                }
                writer.Flush();
                
            }
            catch (IOException)
            {
                keepalive = false;
                Log<Communicator>.Error("[" + remote.Address + "] [response] Connection error");
            }
            catch (SocketException)
            {
                keepalive = false;
                Log<Communicator>.Error("[" + remote.Address + "] [response] Connection error");
            }
            
            serialized.Close();

            stream.Close();
            
            if (keepalive)
                Thread.Sleep(1000);

            client.Close();
        }

        #endregion

        #region Sender side

        /// <summary>
        /// Async begin connect callback 
        /// </summary>
        private static void BeginConnectCallback(IAsyncResult result)
        {
            TcpClient session = result.AsyncState as TcpClient;

            try
            {
                session.EndConnect(result);

                if (session.Client == null || !session.Connected)
                {
                    Log<Communicator>.Error("[connect] Could not open connection");
                    session.Close();
                }
            }
            catch (SocketException)
            {
                Log<Communicator>.Error("[connect] Could not open connection");
                session.Close();
            }
            catch (ObjectDisposedException)
            {
                // The request gave up on this connection and closed it before the connect ended.
            }
        }

        /// <summary>
        /// Valid request ID are given by target machine, however local_machine.shark is always 1
        /// </summary>
        /// <typeparam name="T">Type of response</typeparam>
        /// <param name="target">Machine to send reqest to</param>
        /// <param name="serviceID">Requested service ID</param>
        /// <param name="type">Type of communication: see CommunicationTypes</param>
        /// <param name="data">Data submitted with request must be respect network serializable rules</param>
        /// <param name="result">Received response data</param>
        /// <returns>Returns CommunicationResults. If it is different from CommunicationResults.OK result is not set</returns>
        private static CommunicationResults Request<T>(IPEndPoint target, int serviceID, CommunicationTypes type, object data, out T result)
        {
            result = default(T);

            if (target == null)
            {
                Log<Communicator>.Error("[request] Attempt to send request to undefined target (SID:" + serviceID + " REQ:[" + ((data != null) ? data.GetType().AssemblyQualifiedName : "null") + "] RES:[" + typeof(T).AssemblyQualifiedName + "])");
                return CommunicationResults.NotConnected;
            }
            
            if (serviceID == 0)
            {
                Log<Communicator>.Error("[" + target + "] [request] Attempt to send request to unrecognized service (SID:0 REQ:[" + ((data == null) ? "null" : data.GetType().AssemblyQualifiedName) + "] RES:[" + typeof(T).AssemblyQualifiedName + "])");
                result = default(T);
                return CommunicationResults.UnrecognizedService;
            }
            
            // request to local instance but in the same process
            bool selfrequest = false;

            if (IsLocalAddress(target.Address))
            {
                lock (Instances)
                    if (Instances.ContainsKey(target.Port))
                        selfrequest = true;
            }

            if (selfrequest && type == CommunicationTypes.SharkService)
            {
                Service service = Services.Get(serviceID);

                if (service == null || !service.Is<INetworkCompatible>())
                {
                    Log<Communicator>.Error("[self] Unrecognized Service or service is not a network service (SID:" + serviceID + " REQ:[" + ((data == null) ? "null" : data.GetType().AssemblyQualifiedName) + "] RES:[" + typeof(T).AssemblyQualifiedName + "])");
                    return CommunicationResults.UnrecognizedService;
                }

                if (data == null && Nullable.GetUnderlyingType(service.DataType) == null)
                {
                    Log<Communicator>.Error("[self] Malformed request data (SID:" + serviceID + " REQ:[" + ((data == null) ? "null" : data.GetType().AssemblyQualifiedName) + "] RES:[" + typeof(T).AssemblyQualifiedName + "])");
                    return CommunicationResults.MalformedRequestData;
                }

                if (data != null && data.GetType() != service.DataType && !data.GetType().IsSubclassOf(service.DataType))
                {
                    Log<Communicator>.Error("[self] Malformed request data (SID:" + serviceID + " REQ:[" + ((data == null) ? "null" : data.GetType().AssemblyQualifiedName) + "] RES:[" + typeof(T).AssemblyQualifiedName + "])");
                    return CommunicationResults.MalformedRequestData;
                }

                try
                {
                    Type requestInfoType = typeof(NetworkServiceRequestInfo<>).MakeGenericType(service.DataType);

                    ConstructorInfo ci = requestInfoType.GetConstructor(new Type[] {typeof (IPEndPoint), service.DataType});
                    ServiceRequestInfo serviceRequestInfo = (ServiceRequestInfo) ci.Invoke(new[] {target, data});
                    result = (T) service.Process(serviceRequestInfo);

                    return CommunicationResults.OK;
                }
                catch (InvalidServiceDataException invalidServiceDataException)
                {
                    Log<Communicator>.Error("[self] " + invalidServiceDataException.DataType + " is not registered as requested service's data (SRV:[" + service.HandlerType.AssemblyQualifiedName + "] REQ:[" + ((data == null) ? "null" : data.GetType().AssemblyQualifiedName) + "] RES:[" + typeof(T).AssemblyQualifiedName + "])");
                    return (invalidServiceDataException.DataType == ServiceDataTypes.Request) ? CommunicationResults.MalformedRequestData : CommunicationResults.MalformedResponseData;
                }
                catch (NotProcessedServiceException notProcessedServiceException)
                {
                    Log<Communicator>.Error("[self] Service refused to process request with reason: " + notProcessedServiceException.Message + " (SRV:[" + service.HandlerType.AssemblyQualifiedName + "] REQ:[" + ((data == null) ? "null" : data.GetType().AssemblyQualifiedName) + "] RES:[" + typeof(T).AssemblyQualifiedName + "])");
                    return CommunicationResults.NotProcessed;
                }
                catch (ServiceException serviceException)
                {
                    Log<Communicator>.Error("[self] Error detected while service processing requested data (" + serviceException.InnerException.GetType().FullName + ") (SRV:[" + service.HandlerType.AssemblyQualifiedName + "] REQ:[" + ((data == null) ? "null" : data.GetType().AssemblyQualifiedName) + "] RES:[" + typeof(T).AssemblyQualifiedName + "])");
                    return CommunicationResults.ServiceProcessingError;
                }
            }

            TcpClient session = new TcpClient();
            NetworkStream stream;

            try
            {
                IAsyncResult ar = session.BeginConnect(target.Address, target.Port, BeginConnectCallback, session);
                ar.AsyncWaitHandle.WaitOne(ConnectionTimeout);

                if (session.Client == null || !session.Connected)
                {
                    Log<Communicator>.Error("[" + target + "] [request] Could not open connection (SID:" + serviceID + " REQ:[" + ((data == null) ? "null" : data.GetType().AssemblyQualifiedName) + "] RES:[" + typeof(T).AssemblyQualifiedName + "])");
                    return CommunicationResults.NotConnected;
                }

                session.NoDelay = true;

                stream = session.GetStream();
            }
            catch (SocketException)
            {
                session.Close();
                Log<Communicator>.Error("[" + target + "] [request] Could not open connection (SID:" + serviceID + " REQ:[" + ((data == null) ? "null" : data.GetType().AssemblyQualifiedName) + "] RES:[" + typeof(T).AssemblyQualifiedName + "])");
                return CommunicationResults.NotConnected;
            }
            catch (InvalidOperationException)
            {
                session.Close();
                Log<Communicator>.Error("[" + target + "] [request] Could not open connection (SID:" + serviceID + " REQ:[" + ((data == null) ? "null" : data.GetType().AssemblyQualifiedName) + "] RES:[" + typeof(T).AssemblyQualifiedName + "])");
                return CommunicationResults.NotConnected;
            }

            MemoryStream serialized = new MemoryStream();

            if (data != null)
            {
                try
                {
                    serializer.Serialize(serialized, data);
                }
                catch (SerializationException e)
                {
                    Log<Communicator>.Error("[" + target + "] [request] request data is not transportable\n" + e);
                    serialized.Close();
                    stream.Close();
                    session.Close();
                    return CommunicationResults.RequestIsNotTransportable;
                }
            }

            CommunicationResults status;
            long expected;

            try
            {
                BinaryWriter writer = new BinaryWriter(stream);
                writer.Write(serviceID);
                writer.Write((byte)type);

                if (data != null)
                {
                    writer.Write(serialized.Length);
                    serialized.WriteTo(stream);
                    serialized.Close();
                }
                else
                {
                    writer.Write((long)-1);
                }
                writer.Flush();

                BinaryReader reader = new BinaryReader(stream);

                int timeout = 0;

                while (!stream.DataAvailable && timeout++ < 300)
                    Thread.Sleep(100);

                if (!stream.DataAvailable)
                {
                    serialized.Close();
                    stream.Close();
                    session.Close();
                    Log<Communicator>.Error("[" + target + "] [request] Error on sending/receiving data (SID:" + serviceID + " REQ:[" + ((data == null) ? "null" : data.GetType().FriendlyName()) + "] RES:[" + typeof(T).FriendlyName() + "])");
                    return CommunicationResults.ConnectionError;
                }

                status = (CommunicationResults)reader.ReadByte();

                expected = reader.ReadInt64();

                serialized = new MemoryStream();

                if (expected > -1)
                {
                    while (serialized.Length < expected)
                    {
                        byte[] data2 = reader.ReadBytes((int)Math.Min(81920, expected - serialized.Length));
                        if (data2.Length == 0)
                            throw new EndOfStreamException();
                        serialized.Write(data2, 0, data2.Length);
                    }
                    serialized.Position = 0;
                }
                
                stream.Close();
                session.Close();
                
            }
            catch (IOException)
            {
                serialized.Close();
                stream.Close();
                session.Close();
                Log<Communicator>.Error("[" + target + "] [request] Error on sending/receiving data (SID:" + serviceID + " REQ:[" + ((data == null) ? "null" : data.GetType().FriendlyName()) + "] RES:[" + typeof(T).FriendlyName() + "])");
                return CommunicationResults.ConnectionError;
            }
            catch (ObjectDisposedException)
            {
                serialized.Close();
                stream.Close();
                session.Close();
                Log<Communicator>.Error("[" + target + "] [request] Error on sending/receiving data (SID:" + serviceID + " REQ:[" + ((data == null) ? "null" : data.GetType().FriendlyName()) + "] RES:[" + typeof(T).FriendlyName() + "])");
                return CommunicationResults.ConnectionError;
            }

            try
            {
                result = (expected >= 0) ? (T) serializer.Deserialize(serialized, typeof(T)) : default(T);

                serialized.Close();

                if (status == CommunicationResults.MalformedRequestData)
                {
                    lock (PartnerServiceList)
                        PartnerServiceList.Remove(target.ToString());
                }

                return status;
            }
            catch (SerializationException e)
            {
                serialized.Close();
                Log<Communicator>.Error("[" + target + "] [response] malformed response data (SID:" + serviceID + ")\n" + e);
                return CommunicationResults.MalformedResponseData;
            }
        }

        /// <summary>
        /// Send request to target machine and wait for a result, if serviceID is 0 or the address is unreachable, method fails
        /// </summary>
        /// <typeparam name="T">Type of response</typeparam>
        /// <param name="target">Target machine, i.e. "203.0.113.4:80"</param>
        /// <param name="serviceID">Service ID</param>
        /// <param name="data">Request data, sent to service. Must respect network serializable rules</param>
        /// <param name="result">Response data</param>
        /// <returns>Returns CommunicationResult, result is set only when CommunicationResults.OK is returned</returns>
        public static CommunicationResults Request<T>(IPEndPoint target, int serviceID, object data, out T result)
        {
            return Request(target, serviceID, CommunicationTypes.SharkService, data, out result);
        }

        /// <summary>
        /// Send request to target machine and wait for a result, if service name is null or the address is unreachable, method fails
        /// </summary>
        /// <typeparam name="T">Type of response</typeparam>
        /// <param name="target">Target machine, i.e. "203.0.113.4:80"</param>
        /// <param name="serviceName">Service name</param>
        /// <param name="data">Request data, sent to service. Must respect network serializable rules</param>
        /// <param name="result">Response data</param>
        /// <returns>Returns CommunicationResult, result is set only when CommunicationResults.OK is returned</returns>
        public static CommunicationResults Request<T>(IPEndPoint target, string serviceName, object data, out T result)
        {
            int serviceID = GetServiceID(target, serviceName);

            if (serviceID == 0)
            {
                Log<Communicator>.Error("[" + target + "] [request] Service [" + serviceName + "] is not recognized by target (SID:0 REQ:[" + ((data == null) ? "null" : data.GetType().AssemblyQualifiedName) + "] RES:[" + typeof(T).AssemblyQualifiedName + "])");
                result = default(T);
                return CommunicationResults.UnrecognizedService;
            }

            return Request(target, serviceID, CommunicationTypes.SharkService, data, out result);
        }

        /// <summary>
        /// Returns target's serviceID if name exists, 0 if the target is unreachange, timed out or the service does
        /// not exists. This request is cached.
        /// </summary>
        /// <param name="target">Target machine, i.e. "203.0.113.4:80"</param>
        /// <param name="serviceName">Service name</param>
        /// <returns>Service ID</returns>
        public static int GetServiceID(IPEndPoint target, string serviceName)
        {
            if (target == null)
                return 0;

            if (IsLocalAddress(target.Address))
            {
                bool instance = false;

                lock (Instances)
                    if (Instances.ContainsKey(target.Port))
                        instance = true;

                if (instance)
                {
                    Service[] services = Services.Get(serviceName);

                    return (services.Length == 1) ? services[0].ID : 0;
                }
            }

            Dictionary<string, int> partnerServices = null;
            string address = target.ToString();

            lock (PartnerServiceList)
                if (PartnerServiceList.ContainsKey(address))
                    partnerServices = PartnerServiceList[address];

            if (partnerServices == null)
            {
                if (CanCommunicateWith(target))
                    lock (PartnerServiceList)
                    {
                        if (!PartnerServiceList.ContainsKey(address))
                            PartnerServiceList[address] = new Dictionary<string, int>();

                        partnerServices = PartnerServiceList[address];
                    }

                if (partnerServices == null)
                    return 0;
            }

            lock (partnerServices)
            {
                if (partnerServices.Count == 0 || !partnerServices.ContainsKey(serviceName))
                {
                    Dictionary<string, int> services;

                    if (Request(target, CommunicatorServices.GetSharkServiceList, CommunicationTypes.SharkCommunicatorService, null, out services) == CommunicationResults.OK)
                    {
                        partnerServices.Clear();

                        foreach (KeyValuePair<string, int> pair in services)
                            partnerServices.Add(pair.Key, pair.Value);
                    }
                }

                if (partnerServices.ContainsKey(serviceName))
                    return partnerServices[serviceName];
            }
            
            return 0;
        }

        /// <summary>
        /// Returns true if both sides have the same Shark.Networking.Communicator implementations
        /// </summary>
        /// <param name="target">Target machine, i.e. "203.0.113.4:80"</param>
        /// <returns>True if both agents can communicate</returns>
        public static bool CanCommunicateWith(IPEndPoint target)
        {
            if (target == null)
                return false;

            if (IsLocalAddress(target.Address))
            {
                lock (Instances)
                    if (Instances.ContainsKey(target.Port))
                        return true;
            }

            string md5;
            if (Request(target, CommunicatorServices.IsSharkCommunicator, CommunicationTypes.SharkCommunicatorService, null, out md5) == CommunicationResults.OK)
                return md5 == Cryptor.ToMD5(typeof (Communicator).AssemblyQualifiedName);

            return false;
        }
        
        /// <summary>
        /// Send request to target machine and wait for a result or returns the value of onFail argument, if serviceID is 0 or the address is unreachable, method fails
        /// </summary>
        /// <typeparam name="T">Type of response</typeparam>
        /// <param name="target">Target machine, i.e. "203.0.113.4:80"</param>
        /// <param name="serviceID">Service ID</param>
        /// <param name="data">Request data, sent to service. Must respect network serializable rules</param>
        /// <param name="onFail">Returned value in case of failure (avoids try-cath blocking usage of Request method)</param>
        /// <returns>Returns service response or default(T)/onFail to indicate failure</returns>
        public static T Request<T>(IPEndPoint target, int serviceID, object data, T onFail = default (T))
        {
            T result;

            return (Request(target, serviceID, data, out result) == CommunicationResults.OK) ? result : onFail;
        }
        
        /// <summary>
        /// Send request to target machine and wait for a result or returns the value of onFail argument, if service name is null or the address is unreachable, method fails
        /// </summary>
        /// <typeparam name="T">Type of response</typeparam>
        /// <param name="target">Target machine, i.e. "203.0.113.4:80"</param>
        /// <param name="serviceName">Service name</param>
        /// <param name="data">Request data, sent to service. Must respect network serializable rules</param>
        /// <param name="onFail">Returned value in case of failure (avoids try-cath blocking usage of Request method)</param>
        /// <returns>Returns service response or default(T)/onFail to indicate failure</returns>
        public static T Request<T>(IPEndPoint target, string serviceName, object data, T onFail = default (T))
        {
            T result;

            return (Request(target, serviceName, data, out result) == CommunicationResults.OK) ? result : onFail;
        }
        
        #endregion

        #region Local client features
        
        /// <summary>
        /// Returns list of IP addresses of current machine
        /// </summary>
        public static IPAddress[] LocalAddresses
        {
            get
            {
                var addresses = new List<IPAddress>();
                
                if (UseDnsToResolveLocalAddresses)
                {
                    try
                    {
                        addresses.AddRange(Dns.GetHostAddresses(Dns.GetHostName()));
                    }
                    catch (SocketException)
                    {
                        UseDnsToResolveLocalAddresses = false;
                    }
                }

                if (UseNetworkInterfaceToResolveLocalAddresses)
                {
                    try
                    {
                        foreach (NetworkInterface e in NetworkInterface.GetAllNetworkInterfaces())
                        {
                            if (e.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 || e.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                            {
                                foreach (UnicastIPAddressInformation unicastIPAddressInformation in e.GetIPProperties().UnicastAddresses)
                                {
                                    if (unicastIPAddressInformation.Address.AddressFamily == AddressFamily.InterNetwork)
                                    {
                                        addresses.Add(unicastIPAddressInformation.Address);
                                    }
                                }
                            }
                        }
                    }
                    catch (NetworkInformationException)
                    {
                        UseNetworkInterfaceToResolveLocalAddresses = false;
                    }
                    catch (EntryPointNotFoundException)
                    {
                        UseNetworkInterfaceToResolveLocalAddresses = false;
                    }
                }

                return (addresses.Count > 0) ? addresses.ToArray() : new IPAddress[] {IPAddress.Loopback};
            }
        }

        /// <summary>
        /// Returns true if on local target instance of Networking.Communicator is listening
        /// </summary>
        /// <param name="ep">Target machine IP end point</param>
        /// <returns></returns>
        public static bool TestSelfRequest(IPEndPoint ep)
        {
            if (ep == null)
                return false;

            if (!IsLocalAddress(ep.Address))
                return false;

            bool self;

            lock (Instances)
                self = Instances.ContainsKey(ep.Port);

            return self;
        }

        /// <summary>
        /// Returns true if the address belongs to the current machine
        /// </summary>
        /// <param name="address">Target IP address</param>
        /// <returns></returns>
        public static bool IsLocalAddress(IPAddress address)
        {
            if (address == null)
                return false;

            if (IPAddress.IsLoopback(address))
                return true;

            return IsLocalAddress(address.ToString());
        }

        /// <summary>
        /// Returns true if the address belongs to the current machine
        /// </summary>
        /// <param name="address">Target IP address as text</param>
        /// <returns></returns>
        public static bool IsLocalAddress(string address)
        {
            if (address == null)
                return false;

            if (IPAddress.Loopback.ToString() == address)
                return true;

            foreach (IPAddress a in LocalAddresses)
                if (a.ToString() == address)
                    return true;

            return false;
        }

        #endregion
    }
}
