/*
 * Reads diagnostic values from the host controller with one request each, and returns -1 when the
 * transfer times out or carries no ACK.
 */
namespace IxveTor.Communication
{
    public class Controller_Diagnostics
    {
        private Controller Host { get; set; }

        public Controller_Diagnostics(Controller host)
        {
            Host = host;
        }

        public int GetCPUTemp()
        {
            var cg = Protocol.CommandGroups.Diagnostics;
            var cm = Protocol.Diagnostics.GetCPUTemp;

            var ack = Host.Transfer(new DataPacket(cg, cm, Host.Address),
                                    Protocol.Diagnostics.Timeouts.GetCPUTemp);

            // The temperature is the first ACK byte, so it ranges from 0 to 255.
            if (ack != null)
                if (ack.ACK != null)
                    return ack.ACK.Data[0];

            return -1;
        }

        public int GetPowerInfo()
        {
            var cg = Protocol.CommandGroups.Diagnostics;
            var cm = Protocol.Diagnostics.GetPowerInfo;

            var ack = Host.Transfer(new DataPacket(cg, cm, Host.Address),
                                    Protocol.Diagnostics.Timeouts.GetPowerInfo);

            // Combines the first two ACK bytes little-endian, so bytes 0x34 and 0x12 give 0x1234
            // (4660); the shift binds before the OR.
            if (ack != null)
                if (ack.ACK != null)
                    return ack.ACK.Data[0] | ack.ACK.Data[1] << 8;

            return -1;
        }
    }
}
