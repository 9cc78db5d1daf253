/*
 * Starts the whole shop on a fresh temporary data folder. The communicator, announcements, central
 * server address and update provider all point at loopback. It checks that the framework runs, the
 * communicator answers on its own port, the display offers shop login and each listed automation
 * runs. It also checks that every business service the facade calls is registered with a data type
 * and a compatible result type. After Shop.Stop it checks that every registered automation and the
 * framework have stopped. Parallel runs are off because the test sets process-wide static
 * settings.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Coffee.Networking;
using Shark;
using Shark.Components;
using Shark.Networking;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Coffee.Tests
{
    /// <summary>
    /// The shop's start on a fresh device, with every address pointed at this machine; no central
    /// server answers here.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Binding to port 0 makes the system pick a free loopback port; the port is read and the
        /// listener released so the setting that receives it can bind there.
        /// </summary>
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void ShopStartsEveryAutomationAndOffersTheShopLoginThenStops()
        {
            // A new GUID in the folder name gives each run an empty data directory, so the shop
            // starts as a device with nothing stored.
            Shark.Common.GlobalSettings.DataDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "coffee-start-" + Guid.NewGuid())).FullName;
            Communicator.ListenAddress = IPAddress.Loopback;
            Communicator.Port = FreePort();
            // Announcements and the central server each get a port of their own, and nothing is
            // started on the server port.
            Client.BroadcastPort = FreePort();
            Host.BroadcastAddress = IPAddress.Parse("127.255.255.255");
            Server.ServerDomain = "127.0.0.1";
            Server.ServerPort = FreePort();
            Updator.UpdateProviderListeningIP = IPAddress.Loopback;

            // Initialise must succeed before any check; the finally below stops the shop even when
            // a check fails, so later tests do not meet a running shop.
            Assert.True(Shop.Initialise());
            try
            {
                Assert.True(Framework.IsRunning);
                // The shop's own loopback endpoint must be reachable, which shows the communicator
                // is listening on the chosen port.
                Assert.True(Communicator.CanCommunicateWith(new IPEndPoint(IPAddress.Loopback, Communicator.Port)));
                // With no server login made, the display waits at ShopLogin.
                Assert.Equal(ShopDisplayStates.ShopLogin, Shop.DisplayState);
                // Ten automation types are checked by type, and each failure message carries the
                // type's name.
                foreach (var type in new[] { typeof(Communicator), typeof(Client), typeof(Host), typeof(Time), typeof(Synchronizer), typeof(Coffee.Automations.TableLockValidator),
                    typeof(Coffee.Automations.PrintingAutomation), typeof(Coffee.Automations.ConnectionProtector), typeof(Coffee.Automations.OnlineOrder), typeof(Updator) })
                    Assert.True(Shark.Automations.Get(type).IsRunning, type.Name);
                // Runs after the automations are checked and while the shop is still running.
                AssertBusinessServicesResolve();
            }
            finally
            {
                Shop.Stop();
            }
            // Stop must leave every registered automation stopped, not only the ten above;
            // ToString labels the one that is still running.
            foreach (var automation in Shark.Automations.All)
                Assert.False(automation.IsRunning, automation.ToString());
            Assert.False(Framework.IsRunning);
        }

        /// <summary>
        /// Every service name the business facade calls, with the data and result types it passes.
        /// </summary>
        static void AssertBusinessServicesResolve()
        {
            // Each row holds a service name, the data type the facade passes and the result type
            // it expects. The rows are checked in order, and the first one that does not resolve
            // fails the test.
            var calls = new object[,]
            {
                { "Client.Started", typeof(string), typeof(bool) }, { "Host.Started", typeof(string), typeof(bool) },
                { "Currency.GetDefault", typeof(object), typeof(Currency) }, { "Configuration.Get", typeof(string), typeof(ConfigurationData) },
                { "Configuration.Set", typeof(ConfigurationData), typeof(bool) }, { "MenuGroup.Items", typeof(MenuGroup), typeof(MenuItem[]) },
                { "MenuItem.LoadImage", typeof(MenuItemData), typeof(bool) }, { "MenuItem.ImageLoaded", typeof(MenuItem), typeof(bool) },
                { "MenuItem.ImageData", typeof(MenuItem), typeof(byte[]) }, { "MenuItem.LastImageUpdate", typeof(MenuItem), typeof(DateTime) },
                { "MenuItem.LastestImageUpdate", typeof(object), typeof(DateTime) }, { "PrintingGroup.Printers", typeof(PrintingGroup), typeof(Printer[]) },
                { "TableGroup.Tables", typeof(TableGroup), typeof(Table[]) }, { "Table.IsLockedByCurrentClient", typeof(Table), typeof(bool) },
                { "Table.Order", typeof(Table), typeof(ulong) }, { "Table.Lock", typeof(Table[]), typeof(bool) }, { "Table.Unlock", typeof(Table[]), typeof(bool) },
                { "Order.Create", typeof(object[]), typeof(bool) }, { "Order.Items", typeof(Order), typeof(OrderedItem[]) },
                { "Order.Fees", typeof(OrderData), typeof(AppliedFee[]) }, { "Order.GetEstimatedCheckoutPrice", typeof(object[]), typeof(Price) },
                { "Order.Accept", typeof(Order), typeof(bool) }, { "Order.Delivery", typeof(Order), typeof(bool) }, { "Order.Move", typeof(object[]), typeof(bool) },
                { "Order.Merge", typeof(object[]), typeof(bool) }, { "Order.Split", typeof(object[]), typeof(bool) }, { "OrderedItem.Add", typeof(object[]), typeof(bool) },
                { "Order.Checkout", typeof(object[]), typeof(bool) }, { "Order.Cancel", typeof(Order), typeof(bool) },
                { "Order.ExtraFee.Update", typeof(object[]), typeof(bool) }, { "Order.Note.Update", typeof(object[]), typeof(bool) },
                { "Order.GetState", typeof(ulong), typeof(OrderStates) }, { "Order.AllFinishedDays", typeof(object), typeof(DateTime[]) },
                { "Order.CountFinishedOrders", typeof(DateTime), typeof(int) }, { "Order.GetFinishedOrders", typeof(object[]), typeof(FinishedOrder[]) },
                { "Order.Reprint", typeof(string), typeof(bool) }, { "OrderedItem.Note.Update", typeof(object[][]), typeof(bool) },
                { "OrderedItem.Scale", typeof(string), typeof(decimal) }, { "OrderedItem.Scale.Update", typeof(object[][]), typeof(bool) },
                { "OrderedItem.ExtraFee.Update", typeof(object[][]), typeof(bool) }, { "OrderedItem.Cancel", typeof(OrderedItem[]), typeof(bool) },
                { "OrderedItem.State.Add", typeof(object[]), typeof(bool) }, { "OrderedItem.GetState", typeof(ulong), typeof(OrderedItemStates) },
                { "Staff.Login", typeof(Staff), typeof(LoginResultStates) }, { "Staff.GetGrossAmount", typeof(object[]), typeof(Price) },
                { "Staff.TodayGrossAmount", typeof(Staff), typeof(Price) }, { "Staff.Logout", typeof(Staff), typeof(bool) }, { "Staff.ImageData", typeof(Staff), typeof(byte[]) },
                { "Staff.LoadImage", typeof(StaffData), typeof(bool) }, { "Staff.ImageLoaded", typeof(Staff), typeof(bool) },
                { "Staff.LastImageUpdate", typeof(Staff), typeof(DateTime) }, { "Staff.LastestImageUpdate", typeof(object), typeof(DateTime) },
                { "Staff.Current", typeof(string), typeof(Staff) }, { "Staff.ViewPrintingGroup", typeof(PrintingGroup), typeof(bool) },
                { "Shop.IsConnected", typeof(string), typeof(bool) }, { "Server.Login", typeof(LoginData), typeof(bool) }, { "Server.Logout", typeof(string), typeof(bool) },
                { "Server.LoggedIn", typeof(string), typeof(bool) }, { "Server.IsSlaveModeReady", typeof(string), typeof(bool) },
                { "Server.GenerateSlaveToken", typeof(string), typeof(string) }, { "Server.EnableSlaveMode", typeof(string[]), typeof(bool) },
                { "Server.GetEndPoint", typeof(string), typeof(IPEndPoint) }, { "Shop.Now", typeof(string), typeof(DateTime) }, { "Shop.UtcNow", typeof(string), typeof(DateTime) },
            };
            // GetLength(0) counts the rows of the two-dimensional array, so each row is checked
            // once.
            for (int i = 0; i < calls.GetLength(0); i++)
                AssertResolves((string)calls[i, 0], (Type)calls[i, 1], (Type)calls[i, 2]);

            // The business data names, for each business type and its data type.
            foreach (var type in new[] { typeof(Currency), typeof(Fee), typeof(MenuGroup), typeof(MenuItem), typeof(Note), typeof(Order), typeof(OrderedItem),
                typeof(Printer), typeof(PrintingGroup), typeof(Staff), typeof(Table), typeof(TableGroup) })
            {
                // The data type is read as the second generic argument of the business type's base
                // class. Data.All, Get, LastUpdate and IsUpdated are then looked up under the
                // business type, and Available and ToString under its data type.
                var data = type.BaseType.GetGenericArguments()[1];
                AssertResolves("Data.All", type, typeof(ulong[]));
                AssertResolves("Data.Get", type, data);
                AssertResolves("Data.Available", data, typeof(bool));
                AssertResolves("Data.ToString", data, typeof(string));
                AssertResolves("Data.LastUpdate", type, typeof(DateTime));
                AssertResolves("Data.IsUpdated", type, typeof(bool));
            }
        }

        static void AssertResolves(string name, Type data, Type result)
        {
            // The service is looked up by both name and data type; a null answer fails with the
            // name and the data type's name in the message.
            var service = Shark.Services.Get(name, data);
            Assert.True(service != null, name + " for " + data.Name);
            // IsAssignableFrom accepts a return type equal to or derived from the expected result.
            // For example, a service returning MenuItem[] passes where MenuItem[] or object is
            // expected, but not where a more derived type is.
            Assert.True(result.IsAssignableFrom(service.ReturnType), name + " answers " + service.ReturnType.Name);
        }
    }
}
