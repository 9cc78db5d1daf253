using System;
using System.Net;
using System.Net.Sockets;

using Shark.Common;
using Shark.Networking;
using Shark.Components;

using Coffee.Common;
using Coffee.Data;
using Coffee.Business;

using CommunicationResults = Shark.Networking.CommunicationResults;

namespace Coffee.Networking
{
    /// <summary>
    /// Coffee private lan client class for communicating with host machine.
    /// </summary>
    public sealed partial class Client : SingleThreadedWorker, IAutomation
    {
        /// <summary>
        /// Gets or sets the UDP port which is used for listening to host broadcasting.
        /// </summary>
        public static int BroadcastPort
        {
            get
            {
                return broadcastPort;
            }
            set
            {
                // This takes the same lock as the worker cycle, so a port change and the restart
                // cannot interleave with a cycle that is using the listener.
                lock (Locker)
                {
                    broadcastPort = value;

                    Log<Client>.Information("Client changed UDP Port to " + value);

                    // The client restarts only if it is already running, so Startup binds the new
                    // port. Before the first start, the value is only stored.
                    if (Singleton != null && Client.Started)
                    {
                        ((SingleThreadedWorker)Singleton).Stop();
                        ((SingleThreadedWorker)Singleton).Start();
                    }
                }
            }
        }

        /// <summary>
        /// Occurs when a host is registered manually.
        /// </summary>
        public static event OnHostRegisteredHandler OnHostRegistered;

        /// <summary>
        /// Gets or sets service host IP Address.
        /// </summary>
        public static IPEndPoint HostAddress
        {
            get
            {
                return hostAddress;
            }
            set
            {
                // A non-null value joins a host or switches to another one. A null value leaves
                // the current host.
                if (value != null)
                {
                    // Converting any local ip to loopback ip.
                    if (Communicator.IsLocalAddress(value.Address))
                    {
                        // Local addresses are normalised to loopback, so the same machine reached
                        // through different local addresses compares equal to the stored address.
                        value = new IPEndPoint(IPAddress.Loopback, value.Port);
                    }

                    // On a first join, the address is stored only when Host.Join answers. A null
                    // response leaves the client with no host and changes nothing else.
                    if (hostAddress == null)
                    {
                        HostJoinResult response = Communicator.Request<HostJoinResult>(value, "Host.Join", Communicator.Port);
                        if (response != null)
                        {
                            // The cache is kept when this machine runs the host or the target
                            // answers as this machine itself.
                            if (!Host.Started)
                            {
                                if (!Communicator.TestSelfRequest(value))
                                {
                                    ClientHelper.ClearCache();
                                }
                            }

                            // The staff login belongs to the previous session, so it is dropped
                            // before the new session and token are stored.
                            ClientHelper.CurrentStaff = null;
                            Server.SetSlaveInformation(response.Session, response.TokenID);

                            hostAddress = value;
                            LastPing = Time.UtcNow;

                            Log<Client>.Information("Host address is set to " + value);

                            if (OnHostRegistered != null)
                            {
                                OnHostRegistered();
                            }
                        }
                    }
                    else
                    {
                        // The string form covers both address and port, so setting the same
                        // endpoint again does nothing.
                        if (hostAddress.ToString() == value.ToString())
                        {
                            return;
                        }

                        // We must check our connection, cause if we try to set a new host address for client when we are connected
                        // then we will be disconnected from previous host without even knowing.
                        if ((Time.UtcNow - LastPing).TotalMilliseconds > Communicator.ConnectionTimeout || !Communicator.Request<bool>(hostAddress, "Host.Ping", Communicator.Port, false))
                        { // We are not connected to previous host so we can connect to a new host.
                            // The switch happens only when the old host has been silent past the
                            // timeout or fails Host.Ping. While the old host is alive, the new
                            // value is ignored without any notice.
                            Log<Client>.Information("Changing host address from " + hostAddress + " to " + value + " (old host is not responding)");

                            ClientHelper.CurrentStaff = null;
                            Server.SetSlaveInformation(null, 0);
                            // Old state is cleared before joining, so a failed join leaves the
                            // client with no host rather than the old one.
                            hostAddress = null;

                            ClientHelper.ClearTableLocks();

                            HostJoinResult response = Communicator.Request<HostJoinResult>(value, "Host.Join", Communicator.Port);
                            if (response != null)
                            {
                                if (!Host.Started)
                                {
                                    if (!Communicator.TestSelfRequest(value))
                                    {
                                        ClientHelper.ClearCache();
                                    }
                                }

                                hostAddress = value;
                                Server.SetSlaveInformation(response.Session, response.TokenID);

                                Log<Client>.Information("Host address is set to " + value);

                                LastPing = Time.UtcNow;
                            }
                            else
                            {
                                Log<Client>.Information("Connection to host is lost (could not join host at " + value + ")");
                            }
                        }
                    }
                }
                else if (hostAddress != null)
                {
                    // The timeout check short-circuits, so a stale host is dropped without sending
                    // Host.Leave. A live host stays set unless it acknowledges the leave.
                    if ((Time.UtcNow - LastPing).TotalMilliseconds > Communicator.ConnectionTimeout || Communicator.Request<bool>(hostAddress, "Host.Leave", Server.SlaveTokenID, true))
                    {
                        hostAddress = null;

                        ClientHelper.CurrentStaff = null;
                        ClientHelper.ClearTableLocks();

                        Log<Client>.Information("Host address is set to null");
                    }
                }
            }
        }

        /// <summary>
        /// Gets value whether client (and host) is started.
        /// </summary>
        public static bool Started
        {
            get
            {
                // When the host address points at this machine, the local Host must also be
                // running.
                return HostAddress != null && Communicator.IsRunning && (!Communicator.TestSelfRequest(HostAddress) || Host.Started);
            }
        }

        /// <summary>
        /// Sends a request to host to invoke a service.
        /// </summary>
        /// <typeparam name="TData">Type of data to send.</typeparam>
        /// <typeparam name="TReturn">Type of data to receive.</typeparam>
        /// <param name="serviceName">Name of service which its handler is hosted on remote server.</param>
        /// <param name="data">Information that should be passed to remote server.</param>
        /// <param name="onFailed">Return value in case of any problems.</param>
        /// <returns>Data that remote server has sent.</returns>
        public static TReturn Request<TData, TReturn>(string serviceName, TData data, TReturn onFailed = default(TReturn))
        {
            if (HostAddress != null)
            {
                ResponseData<TReturn> response = null;
                CommunicationResults result = CommunicationResults.ConnectionError;

                int counter = 0;
                // There are at most three attempts. Only ConnectionError and Exception are
                // retried; any other result ends the loop.
                while (counter++ < 3)
                {
                    // The sender is identified as "token:port", e.g. token 7 on port 5000 gives
                    // "7:5000".
                    result = Communicator.Request<ResponseData<TReturn>>(HostAddress, serviceName, new RequestData<TData>(Server.SlaveTokenID + ":" + Communicator.Port, CredentialTypes.Staff, data), out response);
                    if (result != CommunicationResults.ConnectionError && result != CommunicationResults.Exception) break;
                }
                if (result == CommunicationResults.Successful)
                {
                    LastPing = Time.UtcNow;

                    // StaffNotVerified drops the local staff login, and the caller still gets
                    // onFailed.
                    if (response.Result == Data.CommunicationResults.StaffNotVerified)
                    {
                        Staff.CurrentStaff = null;
                    }

                    if (response.Result == Data.CommunicationResults.OK)
                    {
                        return response.Data;
                    }
                }
                else if (result == CommunicationResults.ConnectionError)
                {
                    // Only a ConnectionError after the retries drops the host; Exception keeps it.
                    // This goes through the setter's leave path.
                    HostAddress = null;
                }
            }

            return onFailed;
        }

        /// <summary>
        /// Sends a request to host to invoke a service.
        /// </summary>
        /// <typeparam name="TData">Type of data to send.</typeparam>
        /// <typeparam name="TReturn">Type of data to receive.</typeparam>
        /// <param name="serviceID">ID of service which its handler is hosted on remote server.</param>
        /// <param name="data">Information that should be passed to remote server.</param>
        /// <param name="onFailed">Return value in case of any problems.</param>
        /// <returns>Data that remote server has sent.</returns>
        public static TReturn Request<TData, TReturn>(int serviceID, TData data, TReturn onFailed = default(TReturn))
        {
            if (HostAddress != null)
            {
                ResponseData<TReturn> response = null;
                CommunicationResults result = CommunicationResults.ConnectionError;

                int counter = 0;
                // The retry and failure rules are the same as in the name-based overload.
                while (counter++ < 3)
                {
                    result = Communicator.Request<ResponseData<TReturn>>(HostAddress, serviceID, new RequestData<TData>(Server.SlaveTokenID + ":" + Communicator.Port, CredentialTypes.Staff, data), out response);
                    if (result != CommunicationResults.ConnectionError && result != CommunicationResults.Exception) break;
                }
                if (result == CommunicationResults.Successful)
                {
                    LastPing = Time.UtcNow;

                    if (response.Result == Data.CommunicationResults.StaffNotVerified)
                    {
                        Staff.CurrentStaff = null;
                    }

                    if (response.Result == Data.CommunicationResults.OK)
                    {
                        return response.Data;
                    }
                }
                else if (result == CommunicationResults.ConnectionError)
                {
                    // A ConnectionError after the retries goes through the setter's leave path.
                    HostAddress = null;
                }
            }

            return onFailed;
        }
    }
}
