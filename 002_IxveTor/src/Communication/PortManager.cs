/*
 * Runs a request/reply exchange of fixed 16-byte packets over one serial port. A caller queues a
 * request with QueueTransfer and waits on its WaitHandle. Each destination address has at most one
 * request on the wire, and later ones wait in a queue for that address. Port_DataReceived frames
 * the incoming bytes: a frame addressed to 0x5FFF is raised as an event, and any other frame
 * completes the current transfer for its source address when VerifyACK matches. A one-shot timer
 * per transfer completes it with a null ACK otherwise, and either kind of completion starts the
 * next queued transfer for that address.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Timers;

namespace IxveTor.Communication
{
    /// <summary>
    /// Carries its transfer so the shared Elapsed handler can tell which transfer timed out.
    /// </summary>
    public class PortTransferTimer : System.Timers.Timer
    {
        public PortTransfer Transfer { get; set; }
    }

    /// <summary>
    /// Once WaitHandle is signalled, the caller reads ACK; a null ACK means no matching reply was
    /// taken for this request.
    /// </summary>
    public class PortTransfer
    {
        public int Timeout { get; set; }
        public DataPacket REQ { get; set; }
        public DataPacket ACK { get; set; }
        public EventWaitHandle WaitHandle { get; set; }
        public PortTransferTimer Timer { get; set; }

        public PortTransfer(DataPacket req, EventWaitHandle waitHandle, int timeout = 0)
        {
            REQ = req;
            Timeout = timeout;
            ACK = null;
            WaitHandle = waitHandle;

            // AutoReset false makes the timer fire at most once. Interval is in milliseconds, and
            // the timer is started only after the request has been written.
            Timer = new PortTransferTimer()
            {
                Interval = Timeout,
                AutoReset = false,
                Transfer = this
            };
  
        }
    }

    public class PortManager
    {
        public delegate void EventPacketReceivedEvent(DataPacket packet);
        public event EventPacketReceivedEvent EventPacketReceived;

        public delegate void PortClosedEvent(object sender, EventArgs e);
        public event PortClosedEvent PortClosed;

        public SerialPort Port { get; set; }

        /// <summary>
        /// Holds the bytes of a frame still being assembled across DataReceived events.
        /// </summary>
        private List<byte> InBuffer { get; set; }

        /// <summary>
        /// Keyed by the request's destination address. Every method that locks both dictionaries
        /// takes QueuedTransfers before CurrentTransfers, and that fixed order keeps the handlers
        /// from deadlocking one another.
        /// </summary>
        private Dictionary<UInt16, Queue<PortTransfer>> QueuedTransfers { get; set; } = new Dictionary<UInt16, Queue<PortTransfer>>();
        /// <summary>
        /// A null value means the address is free. Entries are added but never removed here, so
        /// every later lookup for a key that was queued once finds it.
        /// </summary>
        private Dictionary<UInt16, PortTransfer> CurrentTransfers { get; set; } = new Dictionary<UInt16, PortTransfer>();

        public PortManager(SerialPort port)
        {
            Port = port;
            Port.ReadTimeout = -1;       
            Start();
        }

        /// <summary>
        /// Replaces both dictionaries and the frame buffer, dropping anything pending without
        /// signalling its waiters. Removing the handler before adding it keeps it attached only
        /// once, however often Start runs.
        /// </summary>
        public void Start()
        {
            if (Port == null) return;
            QueuedTransfers = new Dictionary<UInt16, Queue<PortTransfer>>();
            CurrentTransfers = new Dictionary<UInt16, PortTransfer>();
            InBuffer = new List<byte>();

            Port.DataReceived -= Port_DataReceived;
            Port.DataReceived += Port_DataReceived;
            
        }

        public void Stop()
        {
            if (Port == null) return;
            Port.DataReceived -= Port_DataReceived;
        }

        /// <summary>
        /// Writes exactly 16 bytes of the packet buffer and arms the timeout only after Write
        /// returns. On a write failure, the PortClosed subscribers are taken and cleared before
        /// being invoked, so later failures find no handler and the close is reported once unless
        /// someone subscribes again. Each caller then signals the waiter and frees the slot.
        /// </summary>
        private bool StartTransfer(PortTransfer transferData)
        {
            try
            {
                Port.Write(transferData.REQ.ToBuffer(), 0, 16);
                transferData.Timer.Elapsed -= TransferTimeoutHandler;
                transferData.Timer.Elapsed += TransferTimeoutHandler;
                transferData.Timer.Start();
                transferData.ACK = null;

                WritePacketDebug(transferData.REQ, "Packet sent: " + DateTime.UtcNow.ToString() + "  Ticks: " + DateTime.UtcNow.Ticks.ToString());
                return true;
            }
            catch
            {
                PortClosedEvent handler = PortClosed;
                PortClosed = null;
                handler?.Invoke(this, new EventArgs());
                return false;
            }
            
        }

        /// <summary>
        /// Returns at once. If the address is free, the request is written now; otherwise it waits
        /// behind earlier requests for the same address. A failed write signals waitHandle right
        /// away with ACK still null.
        /// </summary>
        public PortTransfer QueueTransfer(DataPacket req, EventWaitHandle waitHandle, int timeout = 0)
        {
            PortTransfer transfer = new PortTransfer(req, waitHandle, timeout);

            lock (QueuedTransfers)
            {
                lock (CurrentTransfers)
                {                    
                    // Replies are later looked up by their source address, which is this
                    // destination.
                    UInt16 queueKey = transfer.REQ.DestAddress;

                    if (!QueuedTransfers.ContainsKey(queueKey)) QueuedTransfers.Add(queueKey, new Queue<PortTransfer>());
                    if (!CurrentTransfers.ContainsKey(queueKey)) CurrentTransfers.Add(queueKey, null);

                    if (CurrentTransfers[queueKey] == null)
                    {
                        CurrentTransfers[queueKey] = transfer;
                        if (!StartTransfer(CurrentTransfers[queueKey]))
                        {
                            CurrentTransfers[queueKey].WaitHandle.Set();
                            CurrentTransfers[queueKey] = null;
                        }
                    }
                    else
                    {
                        QueuedTransfers[queueKey].Enqueue(transfer);
                    }
                }
            }


            return transfer;

        }

        /// <summary>
        /// Runs on a thread-pool thread. It cancels only the transfer its timer belongs to, so a
        /// reply already handled or a later transfer is left alone. Either way, a free address starts
        /// its next queued transfer.
        /// </summary>
        private void TransferTimeoutHandler(Object sender, ElapsedEventArgs e)
        {

            if (sender is PortTransferTimer)
            {
                PortTransferTimer transferTimer = (PortTransferTimer)sender;
                if (transferTimer.Transfer != null)
                {
                    // The timer is stopped and disposed before the locks are taken; a transfer's
                    // timer is never restarted after it fires.
                    transferTimer.Stop();
                    transferTimer.Dispose();
                    UInt16 queueKey = transferTimer.Transfer.REQ.DestAddress;

                    lock (QueuedTransfers)
                    {
                        lock (CurrentTransfers)
                        {
                            if (CurrentTransfers.ContainsKey(queueKey))
                            {
                                if (CurrentTransfers[queueKey] != null)
                                {
                                    if (CurrentTransfers[queueKey] == transferTimer.Transfer)
                                    {
                                        CurrentTransfers[queueKey].ACK = null;
                                        CurrentTransfers[queueKey].WaitHandle.Set();
                                        CurrentTransfers[queueKey] = null;
                                    }
                                }
                            }
                            // The key exists, because QueueTransfer added it before this timer
                            // could be started.
                            if (CurrentTransfers[queueKey] == null)
                            {
                                if (QueuedTransfers[queueKey].Count < 1) { return; }
                                CurrentTransfers[queueKey] = QueuedTransfers[queueKey].Dequeue();
                                if (!StartTransfer(CurrentTransfers[queueKey]))
                                {
                                    CurrentTransfers[queueKey].WaitHandle.Set();
                                    CurrentTransfers[queueKey] = null;
                                }
                            }
                        }
                    }
                }

            }

        }

        /// <summary>
        /// Reads up to 48 bytes per event, so one event can complete several frames; bytes of an
        /// unfinished frame wait in InBuffer for the next event.
        /// </summary>
        private void Port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            byte[] buffer = new byte[48];
            int bufferLength = 0;

            try
            {
                bufferLength = Port.Read(buffer, 0, buffer.Length);
            }
            catch
            {
                PortClosedEvent handler = PortClosed;
                PortClosed = null;
                handler?.Invoke(this, new EventArgs());
                return;
            }

            for (int i = 0; i < bufferLength; i++)
            {
                InBuffer.Add(buffer[i]);
                // A frame is exactly 16 bytes, with 0x02 first and 0x03 last. When the window
                // fails, only its first byte is dropped, leaving 15, and the next byte refills it.
                // With one stray byte ahead of a valid frame, the check fails once and then
                // matches on the following byte.
                if (InBuffer.Count == 16)
                {

                    if (InBuffer[0] != 0x02 || InBuffer[15] != 0x03)
                    {
                        InBuffer.RemoveAt(0);
                        continue;
                    }
                    else
                    {
                        DataPacket packet = new DataPacket(InBuffer.ToArray());
                        InBuffer.Clear();
                        WritePacketDebug(packet, "Packet received: " + DateTime.UtcNow.ToString() + "  Ticks: " + DateTime.UtcNow.Ticks.ToString());

                        // Packets to 0x5FFF skip reply matching and go to subscribers on a
                        // thread-pool task, so a slow subscriber does not hold up reading.
                        if (packet.DestAddress == 0x5FFF)
                        {
                            Task.Run(() => { EventPacketReceived?.Invoke(packet); });
                        }
                        else
                        {
                            lock (QueuedTransfers)
                            {
                                lock (CurrentTransfers)
                                {
                                    // The reply's source is used as the key, because requests are
                                    // keyed by destination; a reply with no current transfer, or
                                    // one that fails VerifyACK, is dropped.
                                    if (CurrentTransfers.ContainsKey(packet.SrcAddress))
                                    {
                                        if (CurrentTransfers[packet.SrcAddress] != null)
                                        {
                                            if (VerifyACK(CurrentTransfers[packet.SrcAddress].REQ, packet))
                                            {
                                                CurrentTransfers[packet.SrcAddress].Timer.Stop();
                                                CurrentTransfers[packet.SrcAddress].Timer.Dispose();
                                                CurrentTransfers[packet.SrcAddress].ACK = packet;
                                                CurrentTransfers[packet.SrcAddress].WaitHandle.Set();
                                                CurrentTransfers[packet.SrcAddress] = null;
                                                // continue moves on to the next received byte, since
                                                // this frame is finished either way.
                                                if (QueuedTransfers[packet.SrcAddress].Count < 1) { continue; }
                                                CurrentTransfers[packet.SrcAddress] = QueuedTransfers[packet.SrcAddress].Dequeue();
                                                if (!StartTransfer(CurrentTransfers[packet.SrcAddress]))
                                                {
                                                    CurrentTransfers[packet.SrcAddress].WaitHandle.Set();
                                                    CurrentTransfers[packet.SrcAddress] = null;
                                                }
                                            }
                                        }
                                    }
                                }
                            }                            
                        }                        
                    }                    
                }
            }
        }

        /// <summary>
        /// A reply matches when its two addresses are the request's addresses swapped and its
        /// command is the same; payload bytes are not compared.
        /// </summary>
        private bool VerifyACK(DataPacket req, DataPacket ack)
        {
            if (ack.DestAddress != req.SrcAddress) return false;
            if (ack.SrcAddress != req.DestAddress) return false;
            if (ack.Command != req.Command) return false;
            return true;
        }

        private void WritePacketDebug(DataPacket packet, string header)
        {
            return;
        }

        /// <summary>
        /// Both ports use 230400 baud, no parity, 8 data bits and one stop bit; the returned
        /// SerialPort is not opened here.
        /// </summary>
        public static SerialPort GetRFPort()
        {
            string port = GetPort("Interface 0");
            if (port == string.Empty)
            {
                return null;
            }
            else
            {
                return new SerialPort(port, 230400, Parity.None, 8, StopBits.One);
            }
        }

        public static SerialPort GetMCUPort()
        {
            string port = GetPort("Interface 2");
            if (port == string.Empty)
            {
                return null;
            }
            else
            {
                return new SerialPort(port, 230400, Parity.None, 8, StopBits.One);
            }
        }

        /// <summary>
        /// Queries WMI for Win32_PnPEntity devices of one fixed device class. It returns the text
        /// from "COM" up to the first ")" in the first caption that contains interfaceName, so a
        /// caption ending "Interface 0 (COM7)" gives "COM7". string.Empty means nothing matched.
        /// </summary>
        public static string GetPort(string interfaceName)
        {

            using ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2",
                              "SELECT * FROM Win32_PnPEntity WHERE ClassGuid=\"{4d36e978-e325-11ce-bfc1-08002be10318}\"");

            using ManagementObjectCollection ports = searcher.Get();
            foreach (ManagementObject queryObj in ports)
            {
                if (queryObj != null && queryObj.GetPropertyValue("Caption") != null)
                {
                    string _caption = queryObj.GetPropertyValue("Caption").ToString();
                    if (_caption.Contains(interfaceName))
                    {
                        return _caption.Substring(_caption.IndexOf("COM"), _caption.IndexOf(")") - _caption.IndexOf("COM"));
                    }
                }
            }
            return string.Empty;
        }
    }
}
