/*
 * Runs the client's background cycle. It listens for UDP broadcasts on broadcastPort and hands
 * each accepted datagram to the one matching LAN service handler. When no host is set, it asks the
 * server for one, and once the connection timeout has passed it pings the current host. The
 * listener, host address and last ping time are static and guarded by Locker, which Startup,
 * Shutdown and every WorkOnce cycle hold. Only one Client instance may exist; the static Start and
 * Stop forward to it and do nothing until it has been constructed.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Threading;

using Shark.Common;
using Shark.Components;
using Shark.Networking;

using Coffee.Common;

namespace Coffee.Networking
{
    public sealed partial class Client
    {
        /// <summary>
        /// Backing field for HostAddress; WorkOnce assigns through the property, so joining,
        /// pinging and leaving run in its setter.
        /// </summary>
        static IPEndPoint hostAddress = null;
        static UdpClient Listener = null;

        /// <summary>
        /// Default UDP port for host broadcasts; Startup binds to whatever value the BroadcastPort
        /// setter last stored.
        /// </summary>
        static int broadcastPort = 48125;

        /// <summary>
        /// Time of the last confirmed contact with the host; WorkOnce pings again only after more
        /// than Communicator.ConnectionTimeout milliseconds have passed since this moment.
        /// </summary>
        static DateTime LastPing = Coffee.Common.GlobalSettings.BeginOfTime;

        #region WorkerImplementation

        /// <summary>
        /// Event that occures when service is starting.
        /// </summary>
        protected override void Startup()
        {
            lock (Locker)
            {
                try
                {
                    Listener = new UdpClient();
                    // ReuseAddress is set before Bind so that another socket on this machine can
                    // share the broadcast port.
                    Listener.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    Listener.Client.Bind(new IPEndPoint(IPAddress.Any, broadcastPort));

                    Log<Client>.Information("Client started listening on UDP Port " + broadcastPort);
                }
                catch (SocketException)
                {
                    // A failed bind leaves Listener null, which makes the next WorkOnce cycle call
                    // Startup again.
                    Listener = null;

                    Log<Client>.Information("Client failed to listen on UDP Port " + broadcastPort);
                }
            }
        }

        /// <summary>
        /// Event that occures when service is stopping.
        /// </summary>
        protected override void Shutdown()
        {
            lock (Locker)
            {
                try
                {
                    if (Listener != null)
                    {
                        Listener.Close();

                        Log<Client>.Information("Client stopped");
                    }
                }
                catch (SocketException)
                {
                    Log<Client>.Information("Client failed to stop");
                }
                finally
                {
                    // Listener is cleared even if Close throws, so the next WorkOnce cycle binds a
                    // new socket instead of reusing the closed one.
                    Listener = null;
                }
            }
        }

        /// <summary>
        /// Event that occures to work once in each service cycle.
        /// </summary>
        protected override void WorkOnce()
        {
            lock (Locker)
            {
                // If Startup failed earlier, the bind is retried here and the rest of the cycle is
                // skipped after a 100 ms pause.
                if (Listener == null)
                {
                    Startup();
                    Thread.Sleep(100);
                    return;
                }

                if (Listener.Available > 0)
                {
                    IPEndPoint EndPoint = null;
                    Byte[] bytes = null;
                    // Reads at most five queued datagrams per cycle and keeps only the last one;
                    // EndPoint ends as that datagram's sender. For example, with seven queued,
                    // five are read, only the fifth is processed and two wait for the next cycle.
                    for (int packets = 0; packets++ < 5 && Listener.Available > 0; )
                    {
                        bytes = Listener.Receive(ref EndPoint);
                    }

                    if (bytes == null)
                    {
                        Thread.Sleep(100);
                        return;
                    }

                    MemoryStream stream = new MemoryStream(bytes);
                    // A datagram too short for the reads below ends in EndOfStreamException, an
                    // IOException, and is ignored.
                    try
                    {
                        BinaryReader reader = new BinaryReader(stream);
                        // Datagram layout: a length-prefixed service name, then an Int32, then the
                        // serialized payload when that Int32 is 0 or more; -1 means no payload and
                        // the handler gets null data.
                        string serviceName = reader.ReadString();

                        Shark.Service[] services = Shark.Services.Get(serviceName);

                        Shark.Service service = null;
                        // Keeps the single registered service for this name that implements
                        // ICoffeeLanServiceHandler; with none or more than one match, service ends
                        // null and the datagram is dropped.
                        for (int i = 0; i < services.Length; ++i)
                        {
                            if (services[i].Is<ICoffeeLanServiceHandler>())
                            {
                                if (service != null)
                                {
                                    service = null;
                                    break;
                                }

                                service = services[i];
                            }
                        }

                        object data = null;
                        if (service != null)
                        {
                            long length = reader.ReadInt32();
                            bool success = true;
                            if (length > -1)
                            {
                                try
                                {
                                    // Deserializes from the stream's current position, right after
                                    // the Int32, into the service's data type; a
                                    // SerializationException skips processing.
                                    data = Communicator.Serializer.Deserialize(stream, service.DataType);
                                }
                                catch (SerializationException)
                                {
                                    success = false;
                                }
                            }

                            if (success)
                            {
                                try
                                {
                                    // The request info type is closed over the service data type
                                    // at run time, so its (IPEndPoint, data) constructor is found
                                    // and invoked by reflection with the sender and payload.
                                    ServiceRequestInfo info = (ServiceRequestInfo)typeof(NetworkServiceRequestInfo<>).MakeGenericType(service.DataType)
                                                                                                                      .GetConstructor(new Type[] { typeof(IPEndPoint), service.DataType })
                                                                                                                       .Invoke(new object[] { EndPoint, data });
                                    // Service exceptions are swallowed so one bad datagram does
                                    // not end the cycle.
                                    service.Process(info);
                                }
                                catch (InvalidServiceDataException) { }
                                catch (NotProcessedServiceException) { }
                                catch (ServiceException) { }
                            }
                        }
                    }
                    catch (IOException) { }

                    stream.Close();
                }

                // Host discovery runs only while no host is set and this machine is not the host
                // itself.
                if (HostAddress == null && !Host.Started)
                {
                    string myIPAddress = null;
                    foreach (IPAddress ip in Communicator.LocalAddresses)
                    {
                        // Takes the first local address whose text has a dot after its first
                        // character, as dotted IPv4 text does; if none qualifies, null is sent.
                        if (ip.ToString().IndexOf(".") > 0)
                        {
                            myIPAddress = ip.ToString();
                            break;
                        }
                    }

                    // The reply must have the form "address:port"; any other shape, including IPv6
                    // text with more colons, fails the two-part split and leaves the host unset.
                    myIPAddress = Server.Request<string, string>("Coffee.GetHost", myIPAddress);

                    if (myIPAddress != null)
                    {
                        string[] info = myIPAddress.Split(':');
                        if (info.Length == 2)
                        {
                            IPAddress address = null;
                            int port = -1;

                            if (IPAddress.TryParse(info[0], out address) && Int32.TryParse(info[1], out port))
                            {
                                // Setting the property sends Host.Join in its setter; the address
                                // is stored only if the host answers.
                                HostAddress = new IPEndPoint(address, port);
                            }
                        }
                    }
                }

                if (HostAddress != null)
                {
                    if ((Time.UtcNow - LastPing).TotalMilliseconds > Communicator.ConnectionTimeout)
                    {
                        bool value = false;
                        CommunicationResults result = Communicator.Request<bool>(HostAddress, "Host.Ping", Communicator.Port, out value);

                        // Only a connection error or an explicit false reply drops the host; any
                        // other result counts as contact. Because the timeout has already passed
                        // here, assigning null clears the host in the setter without sending
                        // Host.Leave.
                        if (result == CommunicationResults.ConnectionError || (result == CommunicationResults.Successful && !value))
                        {
                            HostAddress = null;
                        }
                        else
                        {
                            LastPing = Time.UtcNow;
                        }
                    }
                }
                else if (hostAddress == null)
                {
                    // While no host is set, LastPing follows the current time.
                    LastPing = Time.UtcNow;
                }

                // The pause happens inside the lock, so the BroadcastPort setter and other Locker
                // users wait until it ends.
                Thread.Sleep(100);
            }
        }

        #endregion
        #region ISingleton

        static Client Singleton = null;
        static object Locker = new object();

        /// <summary>
        /// Creates a new instance of client.
        /// </summary>
        public Client()
        {
            lock (Locker)
            {
                // The first constructed instance becomes Singleton and any later construction
                // throws, so at most one worker drives the static state.
                if (Singleton == null)
                {
                    Singleton = this;
                }
                else
                {
                    throw new InvalidOperationException("Coffee.Client is designed to work as automation only");
                }
            }
        }

        /// <summary>
        /// Starts client.
        /// </summary>
        public static void Start()
        {
            // The cast reaches the worker's instance Start rather than this static method of the
            // same name.
            if (Singleton != null)
            {
                ((SingleThreadedWorker)Singleton).Start();
            }
        }

        /// <summary>
        /// Stops client.
        /// </summary>
        public static void Stop()
        {
            if (Singleton != null)
            {
                ((SingleThreadedWorker)Singleton).Stop();
            }
        }

        #endregion
        #region IAutomation

        /// <summary>
        /// The explicit IAutomation members forward to the base worker, so an automation host can
        /// start, stop and query it.
        /// </summary>
        void IAutomation.Start()
        {
            base.Start();
        }

        void IAutomation.Stop()
        {
            base.Stop();
        }

        bool IAutomation.IsRunning
        {
            get { return base.IsRunning; }
        }

        #endregion
    }
}
