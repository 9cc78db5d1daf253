/*
 * Exercises the Shark service registry and framework start. Assembly attributes declare a service
 * and an automation for Framework.Start to register, while the first test registers handlers by
 * hand. Registration returns a non-zero ID, returns the same ID again for the same handler, and
 * returns zero for a clashing handler or one without a parameterless constructor. Processing falls
 * back to the onFail value. Parallel runs are off because the tests share static registries and a
 * static counter.
 */
using System.Threading;
using Shark;
using Shark.Common;
using Shark.Components;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: SharkService("Test.Length", typeof(Shark.Tests.LengthHandler))]
[assembly: SharkAutomation(typeof(Shark.Tests.CountingWorker))]

namespace Shark.Tests
{
    public class LengthHandler : ServiceHandler<string, int>
    {
        protected override int Process(ServiceRequestInfo<string> info) { return info.Data.Length; }
    }

    public class OtherLengthHandler : ServiceHandler<string, int>
    {
        protected override int Process(ServiceRequestInfo<string> info) { return -info.Data.Length; }
    }

    public class NoDefaultConstructorHandler : ServiceHandler<long, int>
    {
        public NoDefaultConstructorHandler(int unused) { }
        protected override int Process(ServiceRequestInfo<long> info) { return 0; }
    }

    public class CountingWorker : SingleThreadedWorker, IAutomation
    {
        public static int Passes;
        /// <summary>
        /// Each pass bumps the shared counter atomically, and the sleep spaces the passes out.
        /// </summary>
        protected override void WorkOnce() { Interlocked.Increment(ref Passes); Thread.Sleep(10); }
    }

    public class FrameworkTests
    {
        [Fact]
        public void RegisteredHandlerAnswersForItsDataTypeAndRefusesTheRest()
        {
            int id = Services.Register("Test.Process", typeof(LengthHandler));
            Assert.NotEqual(0, id);
            // Registering the same name with the same handler again returns the first ID rather
            // than a new one.
            Assert.Equal(id, Services.Register("Test.Process", typeof(LengthHandler)));
            Assert.Equal(5, Services.Process<string, int>("Test.Process", new ServiceRequestInfo<string>("hello"), -1));

            // same name and data type, another handler
            Assert.Equal(0, Services.Register("Test.Process", typeof(OtherLengthHandler)));
            Assert.Equal(0, Services.Register("Test.NoCtor", typeof(NoDefaultConstructorHandler)));
            // no handler for this data type under the name
            Assert.Equal(-1, Services.Process<int, int>("Test.Process", new ServiceRequestInfo<int>(3), -1));
            // a handler that throws gives onFail
            Assert.Equal(-1, Services.Process<string, int>("Test.Process", new ServiceRequestInfo<string>(null), -1));
        }

        [Fact]
        public void StartRegistersAssemblyComponentsAndStopStopsThem()
        {
            Framework.Start();
            try
            {
                Assert.True(Framework.IsRunning);
                Assert.Equal(4, Services.Process<string, int>("Test.Length", new ServiceRequestInfo<string>("abcd"), -1));
                IAutomation worker = Automations.Get<CountingWorker>();
                Assert.True(worker.IsRunning);
                // The counter must grow during a 200 ms sleep, which shows the worker keeps
                // looping after start.
                int seen = CountingWorker.Passes;
                Thread.Sleep(200);
                Assert.True(CountingWorker.Passes > seen);
            }
            finally
            {
                Framework.Stop();
            }
            // The worker is fetched again after Stop and must report that it is not running.
            Assert.False(Automations.Get<CountingWorker>().IsRunning);
            Assert.False(Framework.IsRunning);
        }
    }
}
