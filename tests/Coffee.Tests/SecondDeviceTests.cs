/*
 * SecondDevice runs Device.exe under mono as another shop device. It is driven by one text command
 * per line on its input and answers one line per command on its output, while its error output is
 * appended to errors.txt in its folder. The tests pair it with this process's host. One shows a
 * device finding the host by broadcast, keeping its own staff login and table lock, and the host
 * freeing the lock left behind. The other runs a device as host against a fresh central server,
 * restarts it on the same folder, and checks the order lasts and the shop logout needs its
 * password.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Diagnostics;
using System.IO;
using Coffee.Business;
using Coffee.Data;
using Shark.Networking;
using Xunit;
using static Coffee.Tests.ShopFixture;

namespace Coffee.Tests
{
    /// <summary>
    /// A second device of the shop, in a process of its own (tests/Device), next to this host.
    /// </summary>
    public class SecondDevice : IDisposable
    {
        readonly Process process;

        /// <summary>
        /// A null folder gets a new one, and passing an old folder restarts a device on its data.
        /// preload, when given, is set as LD_PRELOAD for the child process.
        /// </summary>
        public SecondDevice(int serverPort, int broadcastPort, string folder = null, string preload = null)
        {
            folder = folder ?? TestDevice.NewFolder("device");
            var start = new ProcessStartInfo("mono", string.Join(" ", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Device.exe"), "\"" + folder + "\"", serverPort, broadcastPort))
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            if (preload != null)
                start.EnvironmentVariables["LD_PRELOAD"] = preload;
            process = Process.Start(start);
            // What the device reports on failure is kept beside its data.
            var errors = Path.Combine(folder, "errors.txt");
            // Error lines arrive on another thread, and the lock on process keeps appends from
            // interleaving.
            process.ErrorDataReceived += (sender, line) => { lock (process) File.AppendAllText(errors, line.Data + Environment.NewLine); };
            process.BeginErrorReadLine();
            // The constructor blocks until the device's first line, which must read "True".
            Assert.Equal("True", process.StandardOutput.ReadLine());
        }

        public string Send(string command)
        {
            // Each command reads exactly one reply line, so a command that answers with more or
            // fewer lines would shift every later reply.
            process.StandardInput.WriteLine(command);
            return process.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            process.StandardInput.WriteLine("quit");
            // The device gets 20 seconds to quit after "quit", then it is killed.
            if (!process.WaitForExit(20000))
                process.Kill();
        }
    }

    [Collection("Shop")]
    public class SecondDeviceTests
    {
        readonly ShopFixture shop;

        public SecondDeviceTests(ShopFixture shop)
        {
            this.shop = shop;
            // Logs the manager in on this host unless staff already works here, since each test
            // gets a new instance.
            LoginManager();
        }

        [Fact]
        public void ASecondDeviceJoinsTheHostItsStaffAndLocksAreItsOwnAndAStaleLockIsFreed()
        {
            // No central server answers the second device: it finds the host by its announcement.
            using (var device = new SecondDevice(TestDevice.FreePort(), shop.BroadcastPort))
            {
                // The exact reply is the state name followed by staff=3 tables=7.
                Assert.Equal(ShopDisplayStates.StaffLogin + " staff=3 tables=7", device.Send("wait StaffLogin"));

                Assert.Equal(LoginResultStates.Succeed.ToString(), device.Send("login Đức 2222"));
                // Once the staff member works on the device, the host's own login with the same
                // code gives UseAnother.
                Assert.Equal(LoginResultStates.UseAnother, Staff("Đức").Login("2222"));

                Assert.Equal("True", device.Send("lock T2"));
                // The device holds T2, so the host's Lock fails.
                Assert.False(Table("T2").Lock());

                Assert.True(Table("T3").Lock());
                Assert.True(Table("T3").AddItems(new[] { Item("Espresso").ToOrderingItem(null, null, 1, null) }));
                // Polls the device until T3 shows the one item the host added.
                Wait(() => device.Send("items T3") == "1", "the host's order on the second device");
                Assert.True(Table("T3").Unlock());
            }
            // The device is gone without unlocking; the host frees its lock.
            Wait(() => Table("T2").Locker == null, "the stale lock to be freed");
            // Locking and unlocking again shows T2 is free for the host.
            Assert.True(Table("T2").Lock());
            Assert.True(Table("T2").Unlock());
        }

        [Fact]
        public void AHostsChangesReachTheCentralServerAndOutliveItsRestartAndTheShopLogsOutWithItsPassword()
        {
            using (var server = new CentralServer())
            {
                // This server is apart from the fixture's and gets an unused shop port.
                server.Start(TestDevice.FreePort());
                var folder = TestDevice.NewFolder("host");
                var broadcastPort = TestDevice.FreePort();
                // The folder and broadcast port are kept for the second SecondDevice, so it
                // restarts as the same host on the same data.
                using (var host = new SecondDevice(server.Port, broadcastPort, folder))
                {
                    Assert.Equal("True", host.Send("shop-login " + User + " " + Password));
                    Assert.StartsWith(ShopDisplayStates.StaffLogin.ToString(), host.Send("wait StaffLogin"));
                    Assert.Equal(LoginResultStates.Succeed.ToString(), host.Send("login Đức 2222"));
                    Assert.Equal("True", host.Send("order T1 Espresso"));
                    // The host quits only after the central server holds its one open order.
                    Wait(() => OpenOrders(server.Port) == 1, "the order at the central server");
                }
                using (var host = new SecondDevice(server.Port, broadcastPort, folder))
                {
                    Assert.StartsWith(ShopDisplayStates.StaffLogin.ToString(), host.Send("wait StaffLogin"));
                    // Without a new shop-login, the restarted host still shows the order on T1.
                    Assert.Equal("1", host.Send("items T1"));
                    Assert.Equal("False", host.Send("shop-logout wrong"));
                    // A wrong password is refused first; the right one logs out and returns the
                    // display to ShopLogin.
                    Assert.Equal("True", host.Send("shop-logout " + Password));
                    Assert.StartsWith(ShopDisplayStates.ShopLogin.ToString(), host.Send("wait ShopLogin"));
                }
                // Logging out leaves the central server's open order in place.
                Assert.Equal(1, OpenOrders(server.Port));
            }
        }

        /// <summary>
        /// The open orders the central server stand-in holds, asked as the shop.
        /// </summary>
        static int OpenOrders(int serverPort)
        {
            var server = new IPEndPoint(IPAddress.Loopback, serverPort);
            // Logs in as the shop, then passes the returned CredentialID to ask for orders changed
            // since DateTime.MinValue.
            var login = Communicator.Request<ResponseData<LoginResultData>>(server, "Coffee.Login",
                new RequestData<LoginData>(null, CredentialTypes.Shop, LoginData.Create(User, Password, CredentialTypes.Shop)), null);
            var data = Communicator.Request<ResponseData<ShopData>>(server, "Coffee.RequestData_2_5_1004",
                new RequestData<Dictionary<DataTypes, DateTime>>(login.Data.CredentialID, CredentialTypes.Shop, new Dictionary<DataTypes, DateTime> { { DataTypes.Orders, DateTime.MinValue } }), null);
            // Empty lists read back as none.
            var existing = data.Data.ExistingRecords;
            // Gives 0 when there are no existing records or no Orders entry.
            return existing != null && existing.ContainsKey(DataTypes.Orders) ? existing[DataTypes.Orders].Length : 0;
        }
    }
}
