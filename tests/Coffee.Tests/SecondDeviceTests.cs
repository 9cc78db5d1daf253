using System;
using System.Diagnostics;
using System.IO;
using Coffee.Business;
using Coffee.Data;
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

        public SecondDevice(int serverPort, int broadcastPort)
        {
            process = Process.Start(new ProcessStartInfo("mono", string.Join(" ", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Device.exe"),
                "\"" + TestDevice.NewFolder("device") + "\"", serverPort, broadcastPort))
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            Assert.Equal("True", process.StandardOutput.ReadLine());
        }

        public string Send(string command)
        {
            process.StandardInput.WriteLine(command);
            return process.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            process.StandardInput.WriteLine("quit");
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
            LoginManager();
        }

        [Fact]
        public void ASecondDeviceJoinsTheHostItsStaffAndLocksAreItsOwnAndAStaleLockIsFreed()
        {
            // No central server answers the second device: it finds the host by its announcement.
            using (var device = new SecondDevice(TestDevice.FreePort(), shop.BroadcastPort))
            {
                Assert.Equal(ShopDisplayStates.StaffLogin + " staff=3 tables=7", device.Send("wait StaffLogin"));

                Assert.Equal(LoginResultStates.Succeed.ToString(), device.Send("login Đức 2222"));
                Assert.Equal(LoginResultStates.UseAnother, Staff("Đức").Login("2222"));

                Assert.Equal("True", device.Send("lock T2"));
                Assert.False(Table("T2").Lock());

                Assert.True(Table("T3").Lock());
                Assert.True(Table("T3").AddItems(new[] { Item("Espresso").ToOrderingItem(null, null, 1, null) }));
                Wait(() => device.Send("items T3") == "1", "the host's order on the second device");
                Assert.True(Table("T3").Unlock());
            }
            // The device is gone without unlocking; the host frees its lock.
            Wait(() => Table("T2").Locker == null, "the stale lock to be freed");
            Assert.True(Table("T2").Lock());
            Assert.True(Table("T2").Unlock());
        }
    }
}
