/*
 * Models one 16-byte frame: a 0x02 start byte, little-endian destination and source addresses,
 * command, options, eight payload bytes and a 0x03 end byte. Outgoing packets tag both addresses
 * with the command group in the top four bits. Parsed packets take bit 15 of the destination as
 * the ACK flag and clear it from both addresses.
 */
using System;

namespace IxveTor.Communication
{
    public class DataPacket
    {
        public UInt16 DestAddress { get; set; }
        public UInt16 SrcAddress { get; set; }
        public byte Command { get; set; }
        public byte Options { get; set; }
        public byte[] Data { get; set; }
        public bool IsACK { get; set; }

        internal DataPacket()
        {
            Data = new byte[8];
            IsACK = false;
        }

        internal DataPacket(byte group, byte command, byte options, UInt16 dest)
        {
            // Group 2 with destination 0x005 gives DestAddress 0x2005 and SrcAddress 0x2FFF,
            // because the source's low twelve bits are always 0xFFF.
            DestAddress = (UInt16)(dest | group << 12);
            SrcAddress = (UInt16)(0x0fff | group << 12);
            Command = command;
            Options = options;
            Data = new byte[8];
            IsACK = false;
        }

        internal DataPacket(byte group, byte command, UInt16 dest)
        {
            DestAddress = (UInt16)(dest | group << 12);
            SrcAddress = (UInt16)(0x0fff | group << 12);
            Command = command;
            Options = 0x00;
            Data = new byte[8];
            IsACK = false;
        }

        public DataPacket(byte[] buffer)
        {
            // Reads bytes 1 to 14 without checking the start and end markers, so the buffer must
            // hold at least 15 bytes.
            DestAddress = (UInt16)(buffer[1] | buffer[2] << 8);
            SrcAddress = (UInt16)(buffer[3] | buffer[4] << 8);
            Command = buffer[5];
            Options = buffer[6];
            IsACK = (DestAddress & 0x8000) != 0;
            DestAddress &= 0x7fff;
            SrcAddress &= 0x7fff;

            Data = new byte[8];
            for (var i = 0; i < 8; i++)
                Data[i] = buffer[7 + i];
        }

        public byte[] ToBuffer()
        {
            var packet = new byte[16];

            packet[0] = 0x02;
            packet[1] = Convert.ToByte(DestAddress & 0x00ff);
            packet[2] = Convert.ToByte((DestAddress & 0xff00) >> 8);
            packet[3] = Convert.ToByte((SrcAddress & 0x00ff));
            packet[4] = Convert.ToByte((SrcAddress & 0xff00) >> 8);
            packet[5] = Convert.ToByte(Command);
            packet[6] = Convert.ToByte(Options);

            // IsACK is not written back; bit 15 appears only if DestAddress already has it. Data
            // must hold at most eight bytes to fit before the end marker.
            for (var i = 0; i < Data.Length; i++)
                packet[i + 7] = Data[i];

            packet[15] = 0x03;

            return packet;
        }

    }
}
