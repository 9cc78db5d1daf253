using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Coffee.Common;
using Coffee.Networking;
using Shark.Networking;

namespace Coffee.Tests
{
    /// <summary>
    /// Points a shop device at this machine: its own data folder, free loopback ports, the central
    /// server stand-in, and loopback announcements.
    /// </summary>
    public static class TestDevice
    {
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static string NewFolder(string name)
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "coffee-" + name + "-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>
        /// Waits until no other process has this one's name: one still ending (the test host of
        /// another test project) would make this device a client-only one.
        /// </summary>
        public static void WaitAlone()
        {
            var name = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
            for (int i = 0; i < 300 && System.Diagnostics.Process.GetProcessesByName(name).Length > 1; i++)
                System.Threading.Thread.Sleep(200);
        }

        public static void PointAtThisMachine(string dataFolder, int serverPort, int broadcastPort)
        {
            WaitAlone();

            Shark.Common.GlobalSettings.DataDirectory = dataFolder;
            Communicator.ListenAddress = IPAddress.Loopback;
            Communicator.Port = FreePort();
            Client.BroadcastPort = broadcastPort;
            Host.BroadcastAddress = IPAddress.Parse("127.255.255.255");
            Host.AnnounceInterval = 1;
            Server.ServerDomain = "127.0.0.1";
            Server.ServerPort = serverPort;
            Updator.UpdateProviderListeningIP = IPAddress.Loopback;
            Updator.UpdateProviderListeningPort = serverPort;
        }
    }
}
