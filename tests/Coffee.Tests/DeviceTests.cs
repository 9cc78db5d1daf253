/*
 * Drives device jobs through the shared Shop fixture. A checkout with printing, and a page dropped
 * into the server's printing folder, are each detected as a new PDF in the user's PDF folder and
 * read back with pdftotext. A scale process on a random serial path is read by a separate host
 * process started with a preloaded library. A seeded 1.3 MB file in the server's updates folder
 * must come back whole through Updator.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Xunit;
using static Coffee.Tests.ShopFixture;

namespace Coffee.Tests
{
    /// <summary>
    /// The jobs that need devices, on this machine's stand-ins: the virtual printer (CUPS-PDF), the
    /// scale on a pseudo-terminal, and the update packages of the central server stand-in.
    /// </summary>
    [Collection("Shop")]
    public class DeviceTests
    {
        readonly ShopFixture shop;

        public DeviceTests(ShopFixture shop)
        {
            this.shop = shop;
            // xunit builds a new instance for each test while the fixture's shop persists, and
            // LoginManager does nothing when staff already works here.
            LoginManager();
        }

        [Fact]
        public void ACheckoutWithPrintAndAPageQueuedAtTheCentralServerArePrinted()
        {
            var pages = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            // Prints are detected by count, not name. Each check compares against a count taken
            // just before the action, and a missing folder counts as zero.
            Func<int> printed = () => Directory.Exists(pages) ? Directory.GetFiles(pages, "*.pdf").Length : 0;
            // The machine's printers reach the host through the central server.
            Wait(() => Printer.All.Length > 0, "the printers to be registered", 60);

            var table = Table("T4");
            Assert.True(table.Lock());
            Assert.True(table.AddItems(new[] { Item("Espresso").ToOrderingItem(null, null, 1, null) }));
            var before = printed();
            // The checkout price text is read before Checkout, so the printed bill can be matched
            // against exactly this string.
            string total = table.Order.CheckoutPrice;
            Assert.True(table.Order.Checkout(true));
            Wait(() => printed() > before, "the bill to be printed");
            // the page holds the bill's rows, not only its title
            Func<string> bill = () => PdfText(Directory.GetFiles(pages, "*.pdf").OrderBy(File.GetLastWriteTimeUtc).Last());
            Wait(() => bill().Contains("Espresso") && bill().Contains(total), "the bill to show its item and total: " + bill());

            before = printed();
            // Writes a two-line text file into the server's printing folder, creating the folder
            // if needed. One more PDF must then appear within 60 seconds.
            File.WriteAllLines(Path.Combine(Directory.CreateDirectory(Path.Combine(shop.Server.Folder, "printing")).FullName, "1.txt"), new[] { "Notice", "Staff meeting at 9" });
            Wait(() => printed() > before, "the queued page to be printed", 60);
            // By the end no table, T4 included, is still locked by this client after the printed
            // checkout.
            Wait(() => Coffee.Business.Table.All.All(t => !t.IsLockedByCurrentClient), "the tables to be unlocked");
        }

        static string PdfText(string file)
        {
            // -layout keeps columns on their lines, and "-" sends the text to standard output. The
            // output is read to the end before waiting, so a full pipe cannot stall the process.
            var pdftotext = Process.Start(new ProcessStartInfo("pdftotext", "-layout \"" + file + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
            var text = pdftotext.StandardOutput.ReadToEnd();
            pdftotext.WaitForExit();
            return text;
        }

        [Fact]
        public void TheScalesReadingReachesDoScale()
        {
            // Random.Next excludes its upper bound, so the path ends in 100 to 998. Scale.exe gets
            // this path and the reading 0.250.
            var port = "/dev/ttyUSB" + new Random().Next(100, 999);
            var scale = Process.Start(new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scale.exe") + " " + port + " 0.250")
                { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            try
            {
                // The scale's first line must echo its port before any host is started.
                Assert.Equal("Scale on " + port, scale.StandardOutput.ReadLine());
                using (var server = new CentralServer())
                {
                    server.Start(TestDevice.FreePort());
                    // The scale is attached to a host of its own, which can open the pseudo-terminal.
                    using (var host = new SecondDevice(server.Port, TestDevice.FreePort(), null, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libptyserial.so")))
                    {
                        // The order matters: shop login, then the staff login screen, then a staff
                        // login. Only after these steps must "scale" return the exact 0.250 given
                        // to Scale.exe.
                        Assert.Equal("True", host.Send("shop-login " + User + " " + Password));
                        Assert.StartsWith(ShopDisplayStates.StaffLogin.ToString(), host.Send("wait StaffLogin"));
                        Assert.Equal(LoginResultStates.Succeed.ToString(), host.Send("login Đức 2222"));
                        Assert.Equal("0.250", host.Send("scale"));
                    }
                }
            }
            finally
            {
                // This runs in finally, so the scale is stopped even when an assertion fails;
                // WaitForExit here has no timeout.
                scale.StandardInput.Close();
                scale.WaitForExit();
            }
        }

        [Fact]
        public void AnUpdatePackageIsDownloadedWholeAndReported()
        {
            var package = new byte[1300 * 1024];
            new Random(7).NextBytes(package);
            File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(Path.Combine(shop.Server.Folder, "updates")).FullName, "1.2.3.4.bin"), package);
            var completed = false;
            // The handler is attached before ManualStart so the completion event cannot be missed.
            Updator.OnDownloadCompleted += () => completed = true;

            Updator.ManualStart();
            Wait(() => Updator.UpdateAvailable, "the update", 60);
            Assert.True(completed);
            Assert.Equal(new Version(1, 2, 3, 4), Updator.LastUpdateVersion);
            // A byte-for-byte comparison shows the whole package arrived.
            Assert.Equal(package, File.ReadAllBytes(Updator.LastUpdatePath));
        }
    }
}
