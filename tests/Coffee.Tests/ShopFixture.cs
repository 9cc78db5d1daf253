using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Coffee.Business;
using Xunit;

namespace Coffee.Tests
{
    /// <summary>
    /// Starts the central server stand-in, and runs this process as the shop's host device: the
    /// shop logged in with the stand-in's account, the seeded data arrived.
    /// </summary>
    public class ShopFixture : IDisposable
    {
        public const string User = "shop", Password = "coffee";
        public readonly int BroadcastPort = TestDevice.FreePort();
        public readonly CentralServer Server = new CentralServer();
        public bool WrongPasswordRefused;

        public ShopFixture()
        {
            TestDevice.PointAtThisMachine(TestDevice.NewFolder("host"), Server.Port, BroadcastPort);
            // Blank pictures of a menu item and a staff member, served by the stand-in.
            using (var picture = new System.Drawing.Bitmap(8, 8))
                foreach (var name in new[] { "menu-item-2.png", "staff-1.png" })
                    picture.Save(Path.Combine(Directory.CreateDirectory(Path.Combine(Server.Folder, "images")).FullName, name));
            Server.Start(Shark.Networking.Communicator.Port);
            Assert.True(Shop.Initialise(), "shop initialise");
            WrongPasswordRefused = !Shop.ServerLogin(User, "wrong");
            Assert.True(Shop.ServerLogin(User, Password), "shop login");
            Wait(() => Shop.DisplayState == ShopDisplayStates.StaffLogin && Configuration.ShopID != 0, "staff login and configuration");
        }

        /// <summary>
        /// Logs the manager in on this device, unless a staff member works on it.
        /// </summary>
        public static void LoginManager()
        {
            if (Coffee.Business.Staff.CurrentStaff == null)
                Assert.Equal(Coffee.Data.LoginResultStates.Succeed, Staff("Mai Anh").Login("1111"));
        }

        public static Table Table(string name) { return Array.Find(Coffee.Business.Table.All, t => t.Name == name); }

        public static MenuItem Item(string name) { return Array.Find(MenuItem.All, m => m.Name == name); }

        public static Staff Staff(string name) { return Array.Find(Coffee.Business.Staff.All, s => s.Name == name); }

        public static void Wait(Func<bool> condition, string what, int seconds = 30)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < until, "timed out waiting for " + what);
                Thread.Sleep(200);
            }
        }

        public void Dispose()
        {
            Shop.Stop();
            Server.Dispose();
        }
    }

    [CollectionDefinition("Shop")]
    public class ShopCollection : ICollectionFixture<ShopFixture> { }
}
