using System;
using System.Linq;
using System.Threading;
using Coffee.Business;

namespace Coffee.Tests
{
    /// <summary>
    /// A shop device for the tests, in a process of its own: Device.exe dataFolder serverPort
    /// broadcastPort. It reads one command a line and answers each with one line, until "quit".
    /// </summary>
    public static class Device
    {
        static Table Table(string name) { return Coffee.Business.Table.All.FirstOrDefault(t => t.Name == name); }

        public static void Main(string[] args)
        {
            TestDevice.PointAtThisMachine(args[0], int.Parse(args[1]), int.Parse(args[2]));
            Console.WriteLine(Shop.Initialise());
            string line;
            while ((line = Console.ReadLine()) != null && line != "quit")
            {
                var words = line.Split(' ');
                Console.WriteLine(Run(words[0], words.Skip(1).ToArray()));
            }
            Shop.Stop();
            // Threads still waiting on a peer would keep the process alive.
            Environment.Exit(0);
        }

        static object Run(string command, string[] args)
        {
            switch (command)
            {
                case "wait":
                    for (int i = 0; i < 150 && Shop.DisplayState != (ShopDisplayStates)Enum.Parse(typeof(ShopDisplayStates), args[0]); i++)
                        Thread.Sleep(200);
                    return Shop.DisplayState + " staff=" + Staff.All.Length + " tables=" + Coffee.Business.Table.All.Length;
                case "shop-login": return Shop.ServerLogin(args[0], args[1]);
                case "shop-logout": return Shop.ServerLogout(args[0]);
                case "login": return Staff.All.First(s => s.Name == args[0]).Login(args[1]);
                case "lock": return Table(args[0]).Lock();
                case "order": return Table(args[0]).Lock() && Table(args[0]).AddItems(new[] { MenuItem.All.First(m => m.Name == args[1]).ToOrderingItem(null, null, 1, null) });
                case "scale": return OrderedItem.DoScale();
                case "items": return Table(args[0]).Order == null ? 0 : Table(args[0]).Order.Items.Length;
                default: return "unknown command";
            }
        }
    }
}
