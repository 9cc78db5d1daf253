/*
 * Checks that a caller which resets its connection before its answer arrives leaves the
 * Communicator able to answer the next request. The test registers a slow, network-compatible
 * service and builds a raw TCP request by hand. It abandons the first request, then sends a second
 * that must get the OK status. It also listens for unhandled exceptions across the AppDomain while
 * the communicator runs.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Shark.Common;
using Shark.Components;
using Shark.Networking;
using Xunit;

namespace Shark.Tests
{
    public class SlowLengthHandler : ServiceHandler<string, int>, INetworkCompatible
    {
        /// <summary>
        /// The half-second sleep keeps the answer pending, so the first caller has reset its
        /// connection before the handler replies.
        /// </summary>
        protected override int Process(ServiceRequestInfo<string> info) { Thread.Sleep(500); return info.Data.Length; }
    }

    public class CommunicatorTests
    {
        /// <summary>Sends a request as another machine would; the answer's status, or -1 when the caller resets the connection.</summary>
        private static int Send(int port, int serviceID, string data, bool callerGivesUp)
        {
            using (TcpClient caller = new TcpClient())
            {
                caller.Connect(IPAddress.Loopback, port);
                MemoryStream serialized = new MemoryStream();
                Communicator.Serializer.Serialize(serialized, data);
                // The request frame is the service ID as four bytes, one communication type byte,
                // the serialized length as eight bytes (MemoryStream.Length is a long), then the
                // serialized data.
                BinaryWriter writer = new BinaryWriter(caller.GetStream());
                writer.Write(serviceID);
                writer.Write((byte)2); // CommunicationTypes.SharkService
                writer.Write(serialized.Length);
                serialized.WriteTo(caller.GetStream());
                writer.Flush();
                if (callerGivesUp)
                {
                    // Lingering with a zero timeout makes disposing the client reset the
                    // connection instead of closing it gracefully.
                    caller.LingerState = new LingerOption(true, 0);
                    return -1;
                }
                // Only the first byte of the answer is read; it carries the status.
                return new BinaryReader(caller.GetStream()).ReadByte();
            }
        }

        [Fact]
        public void ARequestWhoseCallerHasGoneIsDroppedAndTheNextIsAnswered()
        {
            int id = Services.Register("Test.Slow", typeof(SlowLengthHandler));
            Communicator.ListenAddress = IPAddress.Loopback;
            Automations.Register(typeof(Communicator));
            // the test host survives an exception on another thread; the shop's processes end on it
            object unhandled = null;
            UnhandledExceptionEventHandler record = (sender, e) => unhandled = e.ExceptionObject;
            AppDomain.CurrentDomain.UnhandledException += record;
            Communicator.Start();
            try
            {
                // Waits at most five seconds, 50 passes of 100 ms, for the listener to come up.
                for (int i = 0; i < 50 && !Communicator.IsRunning; i++)
                    Thread.Sleep(100);

                Send(Communicator.Port, id, "gone", true);
                Thread.Sleep(1500); // the handler answers the caller that has gone
                Assert.Equal((int)CommunicationResults.OK, Send(Communicator.Port, id, "here", false));
                // A failed write to the reset connection must not surface as an unhandled
                // exception on the communicator's threads.
                Assert.Null(unhandled);
            }
            finally
            {
                Communicator.Stop();
                AppDomain.CurrentDomain.UnhandledException -= record;
            }
        }
    }
}
