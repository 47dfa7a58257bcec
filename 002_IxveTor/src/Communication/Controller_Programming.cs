/*
 * Wraps the Programming command group used to reflash a controller. Init and DeInit bracket a
 * session, and the erase methods clear memory. The write methods send one 4-byte word at a word
 * offset, and the checksum methods read back a 16-bit sum as a decimal string. Controller_Updater
 * calls Init, AppEraseMemory, AppWriteWord for each word and then AppGetChecksum, in that order.
 * Every method goes through Host.Transfer and counts a timeout or a missing ACK as failure.
 */
using System;

namespace IxveTor.Communication
{
    public class Controller_Programming
    {
        private Controller Host { get; set; }

        public Controller_Programming(Controller host)
        {
            Host = host;
        }

        public bool Init()
        {
            var cg = Protocol.CommandGroups.Programming;
            var cm = Protocol.Programming.Init;

            var ack = Host.Transfer(new DataPacket(cg, cm, Host.Address),
                                    Protocol.Programming.Timeouts.Init);

            // Controller_Updater requires this to succeed before it erases or writes.
            return (ack != null) && (ack.ACK != null);
        }

        public bool DeInit()
        {
            var cg = Protocol.CommandGroups.Programming;
            var cm = Protocol.Programming.DeInit;

            var ack = Host.Transfer(new DataPacket(cg, cm, Host.Address),
                                    Protocol.Programming.Timeouts.DeInit);

            return (ack != null) && (ack.ACK != null);
        }

        public bool AppEraseMemory()
        {
            var cg = Protocol.CommandGroups.Programming;
            var cm = Protocol.Programming.AppEraseMemory;

            var ack = Host.Transfer(new DataPacket(cg, cm, Host.Address),
                                    Protocol.Programming.Timeouts.AppEraseMemory);

            return (ack != null) && (ack.ACK != null);
        }

        public bool AppErasePage(byte offset)
        {
            var cg = Protocol.CommandGroups.Programming;
            var cm = Protocol.Programming.AppErasePage;

            var req = new DataPacket(cg, cm, Host.Address);
            // The offset is a single byte and is placed in the first payload byte only.
            req.Data[0] = offset;

            var ack = Host.Transfer(req, Protocol.Programming.Timeouts.AppErasePage);

            return (ack != null) && (ack.ACK != null);
        }

        public bool AppWriteWord(UInt16 offset, byte[] data)
        {
            var cg = Protocol.CommandGroups.Programming;
            var cm = Protocol.Programming.AppWriteWord;

            var req = new DataPacket(cg, cm, Host.Address);
            // The word offset goes little-endian into bytes 0 and 1 and the four data bytes into
            // bytes 2 to 5, so offset 0x0102 yields 0x02 then 0x01. The data array must hold at
            // least four bytes or the indexing throws.
            req.Data[0] = (byte)(offset & 0xff);
            req.Data[1] = (byte)((offset & 0xff00) >> 8);
            req.Data[2] = data[0];
            req.Data[3] = data[1];
            req.Data[4] = data[2];
            req.Data[5] = data[3];

            var ack = Host.Transfer(req, Protocol.Programming.Timeouts.AppWriteWord);
            if ((ack != null) && (ack.ACK != null))
            {
                // A write counts only if the reply echoes the request's command, options and first
                // six payload bytes, which confirms both the offset and the word the device
                // received.
                if (ack.ACK.Command != ack.REQ.Command)
                {
                    return false;
                }
                else if (ack.ACK.Options != ack.REQ.Options)
                {
                    return false;
                }
                else
                {
                    for (var i = 0; i < 6; i++)
                        if (ack.ACK.Data[i] != req.Data[i])
                            return false;
                }

                return true;
            }
            else
                return false;
        }

        public String AppGetChecksum()
        {
            var cg = Protocol.CommandGroups.Programming;
            var cm = Protocol.Programming.AppGetChecksum;

            var ack = Host.Transfer(new DataPacket(cg, cm, Host.Address),
                                    Protocol.Programming.Timeouts.AppGetChecksum);

            if ((ack != null) && (ack.ACK != null))
                return Convert.ToString((UInt16)(ack.ACK.Data[0] | ack.ACK.Data[1] << 8));
            else
                return string.Empty;
        }

        public bool BootEraseMemory()
        {
            var cg = Protocol.CommandGroups.Programming;
            var cm = Protocol.Programming.BootEraseMemory;

            var ack = Host.Transfer(new DataPacket(cg, cm, Host.Address),
                                    Protocol.Programming.Timeouts.BootEraseMemory);

            return (ack != null) && (ack.ACK != null);
        }

        public bool BootWriteWord(UInt16 offset, byte[] data)
        {
            var cg = Protocol.CommandGroups.Programming;
            var cm = Protocol.Programming.BootWriteWord;

            var req = new DataPacket(cg, cm, Host.Address);
            req.Data[0] = (byte)(offset & 0xff);
            req.Data[1] = (byte)((offset & 0xff00) >> 8);
            req.Data[2] = data[0];
            req.Data[3] = data[1];
            req.Data[4] = data[2];
            req.Data[5] = data[3];

            var ack = Host.Transfer(req, Protocol.Programming.Timeouts.BootWriteWord);
            if ((ack != null) && (ack.ACK != null))
            {
                // Unlike AppWriteWord, only the six echoed payload bytes are compared here; the
                // command and options are not checked.
                for (var i = 0; i < 6; i++)
                    if (ack.ACK.Data[i] != req.Data[i])
                        return false;

                return true;
            }
            else
                return false;
        }

        public String BootGetChecksum()
        {
            var cg = Protocol.CommandGroups.Programming;
            var cm = Protocol.Programming.BootGetChecksum;

            var ack = Host.Transfer(new DataPacket(cg, cm, Host.Address),
                                    Protocol.Programming.Timeouts.BootGetChecksum);

            if ((ack != null) && (ack.ACK != null))
                return Convert.ToString((UInt16)(ack.ACK.Data[0] | ack.ACK.Data[1] << 8));
            else
                return string.Empty;
        }

        public bool BootCopyToStartLoc()
        {
            var cg = Protocol.CommandGroups.Programming;
            var cm = Protocol.Programming.BootCopyToStartLoc;

            var ack = Host.Transfer(new DataPacket(cg, cm, Host.Address),
                                    Protocol.Programming.Timeouts.BootCopyToStartLoc);

            // Success requires an ACK whose first and last payload bytes are both 0xff; any other
            // reply counts as failure.
            return (ack != null) && (ack.ACK != null) && (ack.ACK.Data[0] == 0xff) && (ack.ACK.Data[7] == 0xff);
        }
    }
}
