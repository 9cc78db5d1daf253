using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using Shark.Common;
using Shark.Components;
using Shark.Networking;

using Coffee.Business;
using Coffee.Common;
using Coffee.Data;

namespace Coffee.Networking
{
    /// <summary>
    /// The shop's LAN host: the device where the shop is logged in (or that entered slave mode)
    /// keeps the authoritative data and serves the Host.* services to the other devices. It
    /// announces itself on UDP, keeps the joined clients and the staff working on each of them,
    /// and can call a client's services.
    /// </summary>
    public sealed class Host : SingleThreadedWorker, IAutomation
    {
        /// <summary>
        /// A joined client: where its communicator listens, who works on it, and when it was last
        /// heard from.
        /// </summary>
        private class ClientInfo
        {
            public IPEndPoint EndPoint;
            public Staff Staff;
            public DateTime LastSeen;
        }

        private static object Locker = new object();
        private static Dictionary<int, ClientInfo> Clients = new Dictionary<int, ClientInfo>();
        /// <summary>
        /// The printing group each working staff views, by staff ID; null means all groups.
        /// </summary>
        private static Dictionary<ulong, PrintingGroup> ViewingGroups = new Dictionary<ulong, PrintingGroup>();
        private static int LastSlaveToken = 2800;
        private static DateTime LastAnnounced = DateTime.MinValue;

        /// <summary>
        /// Gets or sets the address the host announces itself to (join, leave and data changes),
        /// on <see cref="Client.BroadcastPort"/>. Defaults to the network's broadcast address.
        /// </summary>
        public static IPAddress BroadcastAddress { get; set; }

        /// <summary>
        /// Seconds between two join announcements while hosting.
        /// </summary>
        public static int AnnounceInterval { get; set; }

        static Host()
        {
            BroadcastAddress = IPAddress.Broadcast;
            AnnounceInterval = 5;
        }

        /// <summary>
        /// Gets whether this device is hosting the shop.
        /// </summary>
        public static bool Started { get; private set; }

        /// <summary>
        /// Gets the shop time when this device began hosting; an earlier host is the worthier one.
        /// </summary>
        public static DateTime StartedTime { get; private set; }

        /// <summary>
        /// Raised whenever the host's data changes, so the change is announced to the clients.
        /// </summary>
        public static bool HasDataChanges { get; set; }

        #region Hosting

        /// <summary>
        /// Stops hosting, forgets the clients and tells them that this host leaves.
        /// </summary>
        public static void Retire()
        {
            lock (Locker)
            {
                if (!Started)
                    return;

                Started = false;
                Clients.Clear();
                ViewingGroups.Clear();
            }

            Announce("Client.Leave", Communicator.Port);
            Log<Host>.Information("Host retired");
        }

        /// <summary>
        /// Sends an announcement datagram: the service name, the length of the body, then the body.
        /// </summary>
        private static void Announce(string serviceName, object data)
        {
            try
            {
                using (var body = new MemoryStream())
                using (var stream = new MemoryStream())
                using (var udp = new UdpClient())
                {
                    if (data != null)
                        Communicator.Serializer.Serialize(body, data);

                    var writer = new BinaryWriter(stream);
                    writer.Write(serviceName);
                    writer.Write(data == null ? -1 : (int)body.Length);
                    body.WriteTo(stream);
                    writer.Flush();

                    udp.EnableBroadcast = true;
                    udp.Send(stream.ToArray(), (int)stream.Length, new IPEndPoint(BroadcastAddress, Client.BroadcastPort));
                }
            }
            catch (SocketException e)
            {
                Log<Host>.Warning("Host could not announce " + serviceName + ": " + e.Message);
            }
        }

        /// <summary>
        /// The last update of every data type, as the clients' data validation reads it.
        /// </summary>
        private static Dictionary<DataTypes, DateTime> LastUpdates()
        {
            return new Dictionary<DataTypes, DateTime>
            {
                { DataTypes.Configuration, Configuration.LastUpdate },
                { DataTypes.Currency, DataHelper<CurrencyData>.LastUpdate },
                { DataTypes.Fee, DataHelper<FeeData>.LastUpdate },
                { DataTypes.MenuGroup, DataHelper<MenuGroupData>.LastUpdate },
                { DataTypes.MenuItem, DataHelper<MenuItemData>.LastUpdate },
                { DataTypes.OrderedItem, DataHelper<OrderedItemData>.LastUpdate },
                { DataTypes.Order, DataHelper<OrderData>.LastUpdate },
                { DataTypes.Staff, DataHelper<StaffData>.LastUpdate },
                { DataTypes.TableGroup, DataHelper<TableGroupData>.LastUpdate },
                { DataTypes.Table, DataHelper<TableData>.LastUpdate },
                { DataTypes.TableLocks, ClientHelper.LastTableLockChanged },
                { DataTypes.Note, DataHelper<NoteData>.LastUpdate },
                { DataTypes.Printer, DataHelper<PrinterData>.LastUpdate },
                { DataTypes.PrintingGroup, DataHelper<PrintingGroupData>.LastUpdate },
            };
        }

        #endregion
        #region Clients

        /// <summary>
        /// Gets a new client ID for a joining client.
        /// </summary>
        public static int NextSlaveToken
        {
            get { return Interlocked.Increment(ref LastSlaveToken); }
        }

        /// <summary>
        /// Registers a joined client at the endpoint of its communicator.
        /// </summary>
        public static bool AddClient(int clientID, IPEndPoint endPoint)
        {
            lock (Locker)
            {
                if (!Started || endPoint == null || Clients.ContainsKey(clientID))
                    return false;

                Clients[clientID] = new ClientInfo { EndPoint = endPoint, LastSeen = DateTime.UtcNow };
                // The new client learns what data there is from the next announcement.
                HasDataChanges = true;
                Log<Host>.Information("Client " + clientID + " joined from " + endPoint);
                return true;
            }
        }

        public static bool HasClient(int clientID)
        {
            lock (Locker)
                return Clients.ContainsKey(clientID);
        }

        /// <summary>
        /// Finds the client whose communicator is at the endpoint, and the staff working on it.
        /// </summary>
        public static bool HasClient(IPEndPoint endPoint, out Staff staff)
        {
            lock (Locker)
            {
                foreach (var client in Clients.Values)
                    if (client.EndPoint.Equals(endPoint))
                    {
                        client.LastSeen = DateTime.UtcNow;
                        staff = client.Staff;
                        return true;
                    }
            }

            staff = null;
            return false;
        }

        /// <summary>
        /// Forgets the client and the staff working on it.
        /// </summary>
        public static bool RemoveClient(int clientID)
        {
            lock (Locker)
            {
                ClientInfo client;
                if (!Clients.TryGetValue(clientID, out client))
                    return false;

                if (client.Staff != null)
                    ViewingGroups.Remove(client.Staff.ID);

                Log<Host>.Information("Client " + clientID + " left");
                return Clients.Remove(clientID);
            }
        }

        /// <summary>
        /// Refreshes the endpoint of a client from its latest request.
        /// </summary>
        public static void UpdateClient(int clientID, IPEndPoint endPoint)
        {
            lock (Locker)
            {
                ClientInfo client;
                if (Clients.TryGetValue(clientID, out client))
                {
                    client.EndPoint = endPoint;
                    client.LastSeen = DateTime.UtcNow;
                }
            }
        }

        /// <summary>
        /// Calls a service of a client at its communicator's endpoint.
        /// </summary>
        public static T Request<T>(int clientID, string serviceName, object data, T onFail)
        {
            IPEndPoint endPoint;
            lock (Locker)
            {
                ClientInfo client;
                if (!Clients.TryGetValue(clientID, out client))
                    return onFail;

                endPoint = client.EndPoint;
            }

            return Communicator.Request<T>(endPoint, serviceName, data, onFail);
        }

        #endregion
        #region Credentials

        /// <summary>
        /// Gets the staff working on the client, or null.
        /// </summary>
        public static Staff GetCredential(int clientID)
        {
            lock (Locker)
            {
                ClientInfo client;
                return Clients.TryGetValue(clientID, out client) ? client.Staff : null;
            }
        }

        /// <summary>
        /// Binds a staff to the client, or frees the client with null. A staff works on one client
        /// at a time.
        /// </summary>
        public static bool SetCredential(int clientID, Staff staff)
        {
            lock (Locker)
            {
                ClientInfo client;
                if (!Clients.TryGetValue(clientID, out client))
                    return false;

                var bound = GetClientID(staff);
                if (bound > 0 && bound != clientID)
                    return false;

                if (client.Staff != null)
                    ViewingGroups.Remove(client.Staff.ID);

                client.Staff = staff;
                client.LastSeen = DateTime.UtcNow;
                return true;
            }
        }

        /// <summary>
        /// Notes that the staff's client is still alive.
        /// </summary>
        public static void RenewCredential(Staff staff)
        {
            lock (Locker)
            {
                int clientID = GetClientID(staff);
                if (clientID > 0)
                    Clients[clientID].LastSeen = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Gets the client the staff works on, or 0.
        /// </summary>
        public static int GetClientID(Staff staff)
        {
            if (staff == null)
                return 0;

            lock (Locker)
            {
                foreach (var client in Clients)
                    if (client.Value.Staff != null && client.Value.Staff.ID == staff.ID)
                        return client.Key;
            }

            return 0;
        }

        /// <summary>
        /// Whether any working staff has any of the permissions.
        /// </summary>
        public static bool HasWorkingStaffWithAnyPermissions(StaffPermissions permissions)
        {
            lock (Locker)
            {
                foreach (var client in Clients.Values)
                    if (client.Staff != null && client.Staff.IsAny(permissions))
                        return true;
            }

            return false;
        }

        /// <summary>
        /// Records the printing group a working staff views on the bar screen (null: all groups).
        /// </summary>
        public static bool RegisterViewingPrintingGroup(Staff staff, PrintingGroup group)
        {
            lock (Locker)
            {
                if (GetClientID(staff) == 0)
                    return false;

                ViewingGroups[staff.ID] = group;
                return true;
            }
        }

        /// <summary>
        /// Whether a working staff views the printing group (null: views all groups), so its
        /// tickets need no paper.
        /// </summary>
        public static bool HasWorkingBartenderViewing(PrintingGroup group)
        {
            lock (Locker)
            {
                foreach (var viewing in ViewingGroups.Values)
                    if (group == null ? viewing == null : viewing != null && viewing.ID == group.ID)
                        return true;
            }

            return false;
        }

        #endregion
        #region SingleThreadedWorker

        /// <summary>
        /// Hosts while the shop is logged in here and no other host serves this device; announces
        /// the host and its data changes, and forgets clients that went silent.
        /// </summary>
        protected override void WorkOnce()
        {
            bool shouldHost = Server.LoggedIn && Communicator.IsRunning
                && (Client.HostAddress == null || Communicator.TestSelfRequest(Client.HostAddress));

            if (shouldHost && !Started)
            {
                lock (Locker)
                {
                    StartedTime = Time.UtcNow;
                    Started = true;
                }
                LastAnnounced = DateTime.MinValue;
                Log<Host>.Information("Host started");
            }
            else if (!Server.LoggedIn && Started)
            {
                Retire();
            }

            if (Started)
            {
                if ((DateTime.UtcNow - LastAnnounced).TotalSeconds >= AnnounceInterval)
                {
                    LastAnnounced = DateTime.UtcNow;
                    Announce("Client.Join", new HostJoinRequest(Communicator.Port, StartedTime, !Server.InSlaveMode));
                }

                if (HasDataChanges)
                {
                    HasDataChanges = false;
                    Announce("Data.Validate", LastUpdates());
                }

                lock (Locker)
                {
                    var silent = new List<int>();
                    foreach (var client in Clients)
                        if ((DateTime.UtcNow - client.Value.LastSeen).TotalMilliseconds > 3 * Communicator.ConnectionTimeout)
                            silent.Add(client.Key);
                    foreach (var clientID in silent)
                        RemoveClient(clientID);
                }
            }

            Thread.Sleep(500);
        }

        protected override void Shutdown()
        {
            Retire();
        }

        #endregion
        #region IAutomation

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
