/*
 * Tests how PortManager handles frames the device sends unasked and requests nobody answers, on
 * the RF port ConnectedMaster opens. A heartbeat must reach EventPacketReceived. A Controller at
 * an unanswered address must give up within twice the Identify timeout, then work once a decoder
 * appears there. Closing the port under queued requests must not block later requests after it
 * reopens.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using IxveTor.Communication;
using Xunit;

namespace IxveTor.Tests
{
    public class PortManagerTests
    {
        [Fact]
        public void EventFrameReachesTheEventHandler()
        {
            using ConnectedMaster master = new ConnectedMaster();
            TaskCompletionSource<DataPacket> received = new TaskCompletionSource<DataPacket>();
            master.RFPort.EventPacketReceived += packet => received.TrySetResult(packet);

            master.Device.SendHeartbeat(5, 1, 10, 1, 8, 0x00000105, 40, 35, 0);

            // Wait returns false after one second without an event, failing the test rather than
            // hanging it.
            Assert.True(received.Task.Wait(1000));
            DataPacket packet = received.Task.Result;
            // The heartbeat is addressed to 0x5FFF and carries car 5 in the low twelve bits of
            // SrcAddress, with command 0. The value 0x105 is read as a little-endian UInt32 from
            // data byte 2.
            Assert.Equal(0x5FFF, packet.DestAddress);
            Assert.Equal(5, packet.SrcAddress & 0x0FFF);
            Assert.Equal(0x00, packet.Command);
            Assert.Equal(0x105u, BitConverter.ToUInt32(packet.Data, 2));
        }

        [Fact]
        public void AddressThatDoesNotAnswerTimesOutAndItsQueueGoesOn()
        {
            using ConnectedMaster master = new ConnectedMaster();
            // As the add-car scanner probes an address.
            Controller decoder = new Controller(9, master.RFPort, ControllerID.DEC);

            Stopwatch watch = Stopwatch.StartNew();
            Assert.Equal(string.Empty, decoder.General.Identify());
            // An empty reply within twice the Identify timeout shows that the unanswered request
            // ended on its own timeout.
            Assert.True(watch.ElapsedMilliseconds < 2 * Protocol.General.Timeouts.Identify);

            master.Device.AddDecoder(9);
            Assert.Contains("D-RF", decoder.General.Identify());
        }

        [Fact]
        public void WriteThatFailsDoesNotHoldItsAddressQueue()
        {
            using ConnectedMaster master = new ConnectedMaster();
            Controller decoder = new Controller(9, master.RFPort, ControllerID.DEC);

            // The unanswered request's timeout starts the one queued behind it on the closed port.
            Task<string> unanswered = Task.Run(() => decoder.General.Identify());
            Task<string> queued = Task.Run(() => decoder.General.Identify());
            // The pause gives both tasks time to queue their requests before the port closes under
            // them.
            Thread.Sleep(100);
            master.RFPort.Port.Close();
            Task.WaitAll(unanswered, queued);
            // A request queued on the closed port fails at once.
            Assert.Equal(string.Empty, decoder.General.Identify());

            // The same SerialPort is reopened, and with a decoder now at address 9 the same
            // Controller must identify again.
            master.RFPort.Port.Open();
            master.Device.AddDecoder(9);
            Assert.Contains("D-RF", decoder.General.Identify());
        }
    }
}
