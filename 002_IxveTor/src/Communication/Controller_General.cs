/*
 * Issues the General command group to the host controller. Each method builds an empty packet for
 * Host.Address, sends it through Host.Transfer with its own timeout, and counts a non-null ACK as
 * success. The bool commands return false on a timeout or a missing ACK. The query methods return
 * the ACK payload decoded as UTF-8, or an empty string on failure, which Controller.Initialize
 * treats as an unknown state.
 */
using System;
using System.Text;
using IxveTor;

namespace IxveTor.Communication
{
    public class Controller_General
    {
        private Controller Host { get; set; }

        public Controller_General(Controller host)
        {
            Host = host;
        }

        public bool StartProgram()
        {
            var cg = Protocol.CommandGroups.General;
            var cm = Protocol.General.StartProgram;

            var ack = Host.Transfer(new DataPacket(cg, cm, Host.Address), 
                                    Protocol.General.Timeouts.StartProgram);

            if (ack != null)
                if (ack.ACK != null) 
                    return true;

            return false;
        }

        public bool StartBootloader(UInt16 address = 0)
        {
            var cg = Protocol.CommandGroups.General;
            var cm = Protocol.General.StartBootloader;

            // An address of 0 selects the host's own address; any other value sends the bootloader
            // command to that address through this controller's port.
            var ack = Host.Transfer(new DataPacket(cg, cm, address != 0 ? address : Host.Address),
                                    Protocol.General.Timeouts.StartBootloader);

            if (ack != null)
                if (ack.ACK != null)
                    return true;

            return false;
        }

        public bool Reset()
        {
            var cg = Protocol.CommandGroups.General;
            var cm = Protocol.General.Reset;

            var ack = Host.Transfer(new DataPacket(cg, cm, Host.Address),
                                    Protocol.General.Timeouts.Reset);

            if (ack != null)
                if (ack.ACK != null)
                    return true;

            return false;
        }

        public String Identify()
        {
            var cg = Protocol.CommandGroups.General;
            var cm = Protocol.General.Identify;

            var ack = Host.Transfer(new DataPacket(cg, cm, Host.Address),
                                    Protocol.General.Timeouts.Identify);

            if (ack != null)
                if (ack.ACK != null)
                    return Encoding.UTF8.GetString(ack.ACK.Data);

            return string.Empty;
        }

        public String GetUniqueID()
        {
            var cg = Protocol.CommandGroups.General;
            var cm = Protocol.General.GetUniqueID;

            var ack = Host.Transfer(new DataPacket(cg, cm, Host.Address),
                                    Protocol.General.Timeouts.GetUniqueID);

            if (ack != null)
                if (ack.ACK != null)
                    return Encoding.UTF8.GetString(ack.ACK.Data);

            return string.Empty;
        }

        public String GetVersion()
        {
            var cg = Protocol.CommandGroups.General;
            var cm = Protocol.General.GetVersion;

            var ack = Host.Transfer(new DataPacket(cg, cm, Host.Address),
                                    Protocol.General.Timeouts.GetVersion);

            if (ack != null)
                if (ack.ACK != null)
                    return Encoding.UTF8.GetString(ack.ACK.Data);

            return string.Empty;
        }

        public String GetOPState()
        {
            var cg = Protocol.CommandGroups.General;
            var cm = Protocol.General.GetOPState;

            var ack = Host.Transfer(new DataPacket(cg, cm, Host.Address),
                                    Protocol.General.Timeouts.GetOPState);

            if (ack != null)
                if (ack.ACK != null)
                    return Encoding.UTF8.GetString(ack.ACK.Data);

            return string.Empty;
        }
    }
}
