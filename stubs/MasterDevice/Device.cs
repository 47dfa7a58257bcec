// Stand-in for the USB Master device: the RF board (address 1, with the car decoders behind it) and
// the MCU board (address 2), each on its own serial line. A line is a pseudo-terminal whose
// /dev/pts path the program opens as its serial port; the device reads 16-byte frames from it and
// answers each one from the state of the addressed node, or not at all if nobody is there.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace MasterDevice
{
    public sealed class Device : IDisposable
    {
        public Node RF { get; } = new Node(1, "M-RF");
        public Node MCU { get; } = new Node(2, "M-MCU");

        public string RFPortName { get { return rfLine.PortName; } }
        public string MCUPortName { get { return mcuLine.PortName; } }

        private readonly Line rfLine;
        private readonly Line mcuLine;

        public Device()
        {
            rfLine = new Line(RF);
            mcuLine = new Line(MCU);
        }

        /// <summary>
        /// A decoder that answers at the address through the RF line from now on.
        /// </summary>
        public Node AddDecoder(ushort address)
        {
            Node decoder = new Node(address, "D-RF");
            lock (rfLine.Nodes)
                rfLine.Nodes[address] = decoder;
            return decoder;
        }

        #region Events
        // Event frames go to 0x5FFF from the car's address, with the data layout the garage decodes.

        /// <summary>
        /// Speeds have 5 bits, directions 1; the voltage's low two bits ride in data[0], its next two
        /// in data[1].
        /// </summary>
        public void SendHeartbeat(ushort car, int dirT, int speedT, int dirC, int speedC, uint functions, int range, int cpuTemp, int voltage)
        {
            byte[] data = new byte[8];
            data[0] = (byte)((speedT & 0x1F) | (dirT & 0x01) << 5 | (voltage & 0x03) << 6);
            data[1] = (byte)((speedC & 0x1F) | (dirC & 0x01) << 5 | ((voltage >> 2) & 0x03) << 6);
            BitConverter.GetBytes(functions).CopyTo(data, 2);
            data[6] = (byte)range;
            data[7] = (byte)(cpuTemp & 0x7F);
            SendEvent(car, 0x00, data);
        }

        private void SendEvent(ushort car, byte command, byte[] data)
        {
            rfLine.Send(Frame(0x5FFF, car, command, 0x00, data));
        }
        #endregion

        public void Dispose()
        {
            rfLine.Dispose();
            mcuLine.Dispose();
        }

        private static byte[] Frame(int dest, int src, byte command, byte options, byte[] data)
        {
            byte[] frame = new byte[16];
            frame[0] = 0x02;
            frame[1] = (byte)dest;
            frame[2] = (byte)(dest >> 8);
            frame[3] = (byte)src;
            frame[4] = (byte)(src >> 8);
            frame[5] = command;
            frame[6] = options;
            Array.Copy(data, 0, frame, 7, 8);
            frame[15] = 0x03;
            return frame;
        }

        /// <summary>
        /// One serial line: the master side of a pseudo-terminal, read by its own thread. The device
        /// holds the slave side open too, so the line stays up while the program's port is closed.
        /// </summary>
        private sealed class Line : IDisposable
        {
            public string PortName { get; }
            public Dictionary<int, Node> Nodes { get; } = new Dictionary<int, Node>();

            private readonly int master;
            private readonly int slave;
            private readonly Thread reader;
            private volatile bool stopped;

            public Line(Node board)
            {
                Nodes[board.Address] = board;

                master = posix_openpt(O_RDWR | O_NOCTTY);
                if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
                    throw new InvalidOperationException("No pseudo-terminal for the Master device stand-in.");
                PortName = Marshal.PtrToStringAnsi(ptsname(master));
                slave = open(PortName, O_RDWR | O_NOCTTY);

                reader = new Thread(Read) { IsBackground = true };
                reader.Start();
            }

            /// <summary>
            /// A frame is 0x02, dest, src, command, options, 8 data bytes, 0x03; as in PortManager,
            /// 16 bytes that don't start and end so slide on by one byte.
            /// </summary>
            private void Read()
            {
                List<byte> frame = new List<byte>();
                byte[] buffer = new byte[64];
                PollFd[] poll = new PollFd[] { new PollFd() { Fd = master, Events = POLLIN } };

                while (!stopped)
                {
                    if (Poll(poll, 1, 50) < 1)
                        continue;

                    int count = (int)read(master, buffer, buffer.Length);
                    for (int i = 0; i < count; i++)
                    {
                        frame.Add(buffer[i]);
                        if (frame.Count < 16)
                            continue;

                        if (frame[0] != 0x02 || frame[15] != 0x03)
                        {
                            frame.RemoveAt(0);
                            continue;
                        }
                        Answer(frame.ToArray());
                        frame.Clear();
                    }
                }
            }

            /// <summary>
            /// The group rides in bits 12..14 of the destination. The reply swaps the addresses,
            /// marks the ACK in bit 15 of its destination and keeps command and options.
            /// </summary>
            private void Answer(byte[] request)
            {
                int dest = request[1] | request[2] << 8;
                int src = request[3] | request[4] << 8;
                Node node;
                lock (Nodes)
                    Nodes.TryGetValue(dest & 0x0FFF, out node);
                if (node == null)
                    return;

                byte[] data = new byte[8];
                Array.Copy(request, 7, data, 0, 8);
                byte[] reply;
                lock (node)
                    reply = node.Answer((byte)((dest >> 12) & 0x07), request[5], request[6], data);

                if (reply != null)
                    Send(Frame(src | 0x8000, dest, request[5], request[6], reply));
            }

            public void Send(byte[] frame)
            {
                lock (reader)
                    write(master, frame, frame.Length);
            }

            public void Dispose()
            {
                stopped = true;
                reader.Join();
                close(slave);
                close(master);
            }

            private const int O_RDWR = 0x0002;
            private const int O_NOCTTY = 0x0100;
            private const short POLLIN = 0x0001;

            [StructLayout(LayoutKind.Sequential)]
            private struct PollFd
            {
                public int Fd;
                public short Events;
                public short Revents;
            }

            [DllImport("libc")] private static extern int posix_openpt(int flags);
            [DllImport("libc")] private static extern int grantpt(int fd);
            [DllImport("libc")] private static extern int unlockpt(int fd);
            [DllImport("libc")] private static extern IntPtr ptsname(int fd);
            [DllImport("libc")] private static extern int open(string path, int flags);
            [DllImport("libc")] private static extern int close(int fd);
            [DllImport("libc")] private static extern nint read(int fd, byte[] buffer, nint count);
            [DllImport("libc")] private static extern nint write(int fd, byte[] buffer, nint count);
            [DllImport("libc", EntryPoint = "poll")] private static extern int Poll([In, Out] PollFd[] fds, nuint count, int timeout);
        }
    }
}
