/*
 * Builds and sends the AUX controller's two control commands. Each is a DataPacket addressed to
 * the host controller and sent through the host's Transfer with a timeout for that command. A Get
 * sends only the command header, while a Set also fills the payload. Each method returns the ACK's
 * data bytes, or null when the transfer or its ACK is missing.
 */
using System;

namespace IxveTor.Communication.Controllers
{
    public class Controller_AUX_Control
    {
        private Controller_AUX Host { get; set; }

        public Controller_AUX_Control(Controller_AUX host)
        {
            this.Host = host;
        }

        public byte[] ServoTestState(DataDir dataDir = DataDir.Get, byte speedDir = 0, UInt32 functions = 0)
        {
            byte commandGroup = Protocol.CommandGroups.Control;
            byte command = Protocol.Control.AUX.ServoTestState;
            // DataDir sits in bit 6 of the parameter byte, so Get gives 0x00 and Set gives 0x40.
            byte param = Convert.ToByte((int)dataDir << 6);

            DataPacket dataPacket = new DataPacket(commandGroup, command, param, this.Host.Address);

            if (dataDir == DataDir.Set)
            {
                dataPacket.Data[0] = Convert.ToByte(((int)speedDir << 0) & 0xFF);

                // The 32-bit functions value follows the direction byte low byte first, so
                // 0x12345678 becomes 78 56 34 12 in Data[1..4].
                dataPacket.Data[1] = Convert.ToByte((functions >> 0) & 0xFF);
                dataPacket.Data[2] = Convert.ToByte((functions >> 8) & 0xFF);
                dataPacket.Data[3] = Convert.ToByte((functions >> 16) & 0xFF);
                dataPacket.Data[4] = Convert.ToByte((functions >> 24) & 0xFF);
            }

            PortTransfer portTransfer = this.Host.Transfer(dataPacket, Protocol.Control.AUX.Timeouts.ServoTestState);

            if ((portTransfer != null) && (portTransfer.ACK != null))
                return portTransfer.ACK.Data;
            else
                return null;
        }

        public byte[] ServoTest(DataDir dataDir = DataDir.Get, int ledMode = 0, UInt16 ledMask = 0, int brightness = 0)
        {
            byte commandGroup = Protocol.CommandGroups.Control;
            byte command = Protocol.Control.AUX.ServoTest;
            byte param = Convert.ToByte((int)dataDir << 6);

            DataPacket dataPacket = new DataPacket(commandGroup, command, param, this.Host.Address);

            if (dataDir == DataDir.Set)
            {
                // Masking to 0xFF keeps Convert.ToByte from overflowing, so an int of 0x1FF or -1
                // is sent as 0xFF.
                dataPacket.Data[0] = Convert.ToByte((ledMode << 0) & 0xFF);

                dataPacket.Data[1] = Convert.ToByte(((int)ledMask >> 0) & 0xFF);
                dataPacket.Data[2] = Convert.ToByte(((int)ledMask >> 8) & 0xFF);

                dataPacket.Data[3] = Convert.ToByte((brightness << 0) & 0xFF);
            }

            PortTransfer portTransfer = this.Host.Transfer(dataPacket, Protocol.Control.AUX.Timeouts.ServoTest);

            if ((portTransfer != null) && (portTransfer.ACK != null))
                return portTransfer.ACK.Data;
            else
                return null;
        }
    }
}
