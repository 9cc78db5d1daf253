/*
 * Runs the example client against a local CentralServer on port 2802 and hands it a stop condition
 * that becomes true once the shop is at staff login, logged in to the server, hosting and holding
 * three staff, or once sixty seconds pass.
 */
using System;
using Coffee.Business;
using Xunit;

namespace Coffee.Tests
{
    /// <summary>
    /// The client's headless start, driven by the example as the engine would drive it.
    /// </summary>
    public class ExampleTests
    {
        [Fact]
        public void TheExampleLogsInHostsAndReceivesTheSeededData()
        {
            using (var server = new CentralServer())
            {
                server.Start(2802);
                TestDevice.WaitAlone();
                var until = DateTime.UtcNow.AddSeconds(60);
                var done = false;
                Examples.Program.Run("shop", "coffee", TestDevice.NewFolder("example"), server.Port, () =>
                    (done = HostForTesting.LastState == ShopDisplayStates.StaffLogin && Shop.ServerLoggedIn && Shop.HostStarted && Staff.All.Length == 3) || DateTime.UtcNow > until);
                // done keeps only the first part of the condition, so it stays false when only the
                // deadline ended the run.
                Assert.True(done, "logged in, hosting, with the seeded staff");
            }
        }
    }
}
