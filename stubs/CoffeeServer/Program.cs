// Stand-in for the shop's central server: a console program that serves the Coffee.* names on
// 127.0.0.1 through the same Shark communicator the shop uses, until its standard input closes.
using System;
using System.IO;
using System.Net;
using Coffee.Synchronization;
using Shark;
using Shark.Networking;

namespace CoffeeServer
{
    public static class Program
    {
        public static Store Store;
        public static string DataFolder;
        /// <summary>
        /// The communicator port of the shop's devices, given to a device that asks for the host.
        /// </summary>
        public static int ShopPort = 2802;

        public static void Save()
        {
            lock (Store)
                Store.Save(DataFolder);
        }

        public static byte[] ReadFile(string name, byte[] otherwise)
        {
            var path = Path.Combine(DataFolder, name);
            return File.Exists(path) ? File.ReadAllBytes(path) : otherwise;
        }

        /// <summary>
        /// CoffeeServer.exe port dataFolder [shopPort]: serves on 127.0.0.1:port, keeps its records
        /// in dataFolder (seeded from seed.json beside the program), and stops when standard
        /// input ends.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: CoffeeServer.exe port dataFolder [shopPort]");
                return 2;
            }
            DataFolder = Path.GetFullPath(args[1]);
            if (args.Length > 2)
                ShopPort = int.Parse(args[2]);
            Store = Store.Load(DataFolder, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json"));

            // Reading the sync codes makes Shark register the shop's own components as well; only
            // the central names below are served, so those are dropped first.
            typeof(SyncInstruction).Assembly.GetCustomAttributes(typeof(SyncInstructionContract), false);
            Framework.Stop();

            Services.Register("Coffee.Login", typeof(LoginHandler));
            Services.Register("Coffee.Validate", typeof(ValidateHandler));
            Services.Register("Coffee.GetHost", typeof(GetHostHandler));
            Services.Register("Coffee.GetTime", typeof(GetTimeHandler));
            Services.Register("Coffee.SubmitData", typeof(SubmitDataHandler));
            Services.Register("Coffee.RequestData_2_5_1004", typeof(RequestDataHandler));
            Services.Register("Coffee.GetLanguage", typeof(GetLanguageHandler));
            Services.Register("Coffee.GetBillHeader", typeof(GetBillHeaderHandler));
            Services.Register("Coffee.GetMenuItemImage", typeof(GetMenuItemImageHandler));
            Services.Register("Coffee.GetStaffImage", typeof(GetStaffImageHandler));
            Services.Register("Coffee.GetStaffGrossAmount", typeof(GetStaffGrossAmountHandler));
            Services.Register("Coffee.RequestPrintingData", typeof(RequestPrintingDataHandler));
            Services.Register("Coffee.GetOnlineOrders", typeof(GetOnlineOrdersHandler));
            Services.Register("Coffee.GetLastUpdate", typeof(GetLastUpdateHandler));
            Services.Register("Coffee.GetUpdateData", typeof(GetUpdateDataHandler));

            Communicator.ListenAddress = IPAddress.Loopback;
            Communicator.Port = int.Parse(args[0]);
            Automations.Register(typeof(Communicator));
            Communicator.Start();
            Console.WriteLine("CoffeeServer listening on 127.0.0.1:" + Communicator.Port);

            while (Console.In.ReadLine() != null) { }
            Communicator.Stop();
            return 0;
        }
    }
}
