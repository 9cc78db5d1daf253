using System;
using System.IO;
using Coffee.Data;
using Coffee.Synchronization;
using Shark.Networking;
using Xunit;

namespace Coffee.Tests
{
    /// <summary>
    /// Guards SyncInstructionPackage: an instruction packed under its contract code and sent as a
    /// package reads back as the same instruction with its data.
    /// </summary>
    public class SyncInstructionPackageTests
    {
        [Fact]
        public void AnInstructionPackedAndSentReadsBackWithItsData()
        {
            // The codes are registered when the assembly's SyncInstructionContract attributes are read.
            typeof(SyncInstruction).Assembly.GetCustomAttributes(typeof(SyncInstructionContract), false);
            DateTime now = DateTime.UtcNow;
            var order = OrderData.Create(7, 3, OrderStates.Serving, new AppliedFee[0], AppliedFee.Create(10m), null, 1, 2,
                "window seat", Price.Create(900), null, now, now);
            var package = SyncInstructionPackage.Create(5, 1, new UpdateOrdersInstruction(order));

            var wire = new MemoryStream();
            Communicator.Serializer.Serialize(wire, package);
            wire.Position = 0;
            var received = (SyncInstructionPackage)Communicator.Serializer.Deserialize(wire, typeof(SyncInstructionPackage));

            Assert.NotEqual(0, received.InstructionCode);
            Assert.Equal(SyncInstructionContract.Get(typeof(UpdateOrdersInstruction)), received.InstructionCode);
            var instruction = Assert.IsType<UpdateOrdersInstruction>(received.Instruction);
            var copy = Assert.Single(instruction.Orders);
            Assert.Equal(7UL, copy.ID);
            Assert.Equal(3UL, copy.TableID);
            Assert.Equal("window seat", copy.NoteText);
            Assert.Equal(10m, copy.ExtraFee.PercentageValue);
            Assert.Equal(900m, copy.TotalPrice.Value);
        }
    }
}
