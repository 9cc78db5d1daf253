using System;
using System.Net;
using System.Threading;
using Coffee.Business;
using Coffee.Common;
using Coffee.Networking;
using Shark.Networking;
using UnityEngine;

namespace Examples
{
    /// <summary>
    /// Runs the client's headless start, HostForTesting, as a shop device on this machine:
    /// HostExample.exe user password workPath serverPort. It points the central server at the
    /// stand-in on 127.0.0.1, creates the HostForTesting object and runs engine frames until
    /// standard input ends. Run a second time, it is a client-only device that joins the first.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var stopped = false;
            new Thread(() => { while (Console.In.ReadLine() != null) { } stopped = true; }) { IsBackground = true }.Start();
            Run(args[0], args[1], args[2], int.Parse(args[3]), () => stopped);
        }

        /// <summary>
        /// Does the engine's part for HostForTesting until told to stop, then stops the shop.
        /// </summary>
        public static void Run(string user, string password, string workPath, int serverPort, Func<bool> stop)
        {
            Server.ServerDomain = "127.0.0.1";
            Server.ServerPort = serverPort;
            Updator.UpdateProviderListeningIP = IPAddress.Loopback;
            Communicator.ListenAddress = IPAddress.Loopback;
            Host.BroadcastAddress = IPAddress.Parse("127.255.255.255");
            Operator.WorkPath = workPath;

            var host = new GameObject("HostForTesting").AddComponent<HostForTesting>();
            host.user = user;
            host.pass = password;
            while (!stop() && !EngineLoop.QuitRequested)
            {
                EngineLoop.RunFrame();
                Thread.Sleep(20);
            }
            Shop.Stop();
        }
    }
}
