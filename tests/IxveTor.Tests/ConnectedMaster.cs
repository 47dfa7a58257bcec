using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using IxveTor.Communication;
using IxveTor.Firmware;
using MasterDevice;

// The device tests wait on the thread pool's threads for their replies: run one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace IxveTor.Tests
{
    /// <summary>
    /// The Master device stand-in with the program's parts joined to it as Master.Connect joins
    /// them: a PortManager on each opened serial port, Controller_RF(1) and Controller_MCU(2) in a
    /// Master, and decoders on the RF port as Master.ConnectDecoder adds them.
    /// </summary>
    internal sealed class ConnectedMaster : IDisposable
    {
        public Device Device { get; } = new Device();
        public Master Master { get; } = new Master();
        public PortManager RFPort { get; }
        public PortManager MCUPort { get; }

        static ConnectedMaster()
        {
            FWData.Init();
            // Each transfer holds a pool thread while it waits, and the serial port raises
            // DataReceived on the pool: with the few threads a small machine starts with, a reply
            // waits past its timeout for a thread.
            ThreadPool.GetMinThreads(out int workerThreads, out int completionPortThreads);
            ThreadPool.SetMinThreads(Math.Max(workerThreads, 32), completionPortThreads);
        }

        public ConnectedMaster()
        {
            MCUPort = new PortManager(Open(Device.MCUPortName));
            RFPort = new PortManager(Open(Device.RFPortName));
            Master.RF = new Controller_RF(1, RFPort);
            Master.MCU = new Controller_MCU(2, MCUPort);
            Master.Decoder = new Dictionary<int, Controller_DEC>();
        }

        public Controller_DEC AddDecoder(ushort address)
        {
            Device.AddDecoder(address);
            Master.Decoder.Add(address, new Controller_DEC(address, RFPort));
            return Master.Decoder[address];
        }

        private static SerialPort Open(string portName)
        {
            SerialPort port = new SerialPort(portName, 230400, Parity.None, 8, StopBits.One) { ReadTimeout = -1 };
            port.Open();
            return port;
        }

        public void Dispose()
        {
            RFPort.Port.Close();
            MCUPort.Port.Close();
            Device.Dispose();
        }
    }
}
