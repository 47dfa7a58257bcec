/*
 * Reads and writes the AUX controller's stored settings through the host controller's Transfer.
 * Load, Save and Reset each send one settings-group command whose parameter byte is the chosen
 * Settings block, and they discard any reply. The servo methods share one pattern: a parameter
 * byte carrying the data direction and a 4-bit servo id, a payload filled only for Set, a timeout
 * for each command, and a return of the ACK's data bytes, or null when the transfer or its ACK is
 * missing. Multi-byte fields go into the payload low byte first.
 */
using System;

namespace IxveTor.Communication.Controllers
{
    public class Controller_AUX_Settings
    {
        /// <summary>
        /// Each member's numeric value is sent unchanged as the parameter byte of Load, Save and
        /// Reset, so Boot goes out as 2.
        /// </summary>
        public enum Settings : int
        {
            Servo       = 0,
            Hardware    = 1,
            Boot        = 2
        }

        private Controller_AUX Host { get; set; }

        public Controller_AUX_Settings(Controller_AUX host)
        {
            this.Host = host;
        }

        /// <summary>
        /// Returns nothing, and the result of Transfer is not checked, so a caller gets no sign of
        /// whether the controller answered.
        /// </summary>
        public void Load(Settings settings)
        {
            byte commandGroup = Protocol.CommandGroups.Settings;
            byte command = Protocol.Settings.Load;
            byte param = Convert.ToByte((int)settings); 

            this.Host.Transfer(new DataPacket(commandGroup, command, param, this.Host.Address), Protocol.Settings.AUX.Timeouts.Load);
        }

        public void Save(Settings settings)
        {
            byte commandGroup = Protocol.CommandGroups.Settings;
            byte command = Protocol.Settings.Save; 
            byte param = Convert.ToByte((int)settings);

            this.Host.Transfer(new DataPacket(commandGroup, command, param, this.Host.Address), Protocol.Settings.AUX.Timeouts.Save);
        }

        public void Reset(Settings settings)
        {
            byte commandGroup = Protocol.CommandGroups.Settings;
            byte command = Protocol.Settings.Reset;
            byte param = Convert.ToByte((int)settings);

            this.Host.Transfer(new DataPacket(commandGroup, command, param, this.Host.Address), Protocol.Settings.AUX.Timeouts.Reset);
        }

        public byte[] Servo_General(DataDir dataDir = DataDir.Get, byte id = 0, UInt16 config = 0, UInt16 address_0 = 0, UInt16 address_1 = 0, byte pwr_On = 0, byte pwr_Off = 0)
        {
            byte commandGroup = Protocol.CommandGroups.Settings;
            byte command = Protocol.Settings.AUX.Servo_General;
            // Bit 6 holds the direction and bits 0–3 hold the servo id, so higher id bits are
            // dropped. For example, Set with id 5 gives 0x40 | 0x05 = 0x45, and id 17 is sent as
            // id 1.
            byte param = Convert.ToByte(((int)dataDir << 6) | ((id & 0b1111) << 0));    

            DataPacket dataPacket = new DataPacket(commandGroup, command, param, this.Host.Address);

            if (dataDir == DataDir.Set)
            {
                // There are eight payload bytes: config, address_0 and address_1, each low byte
                // then high byte, then pwr_On and pwr_Off. So config 0x0102 is sent as 02 01.
                dataPacket.Data[0] = Convert.ToByte(((int)config >> 0) & 0xFF);
                dataPacket.Data[1] = Convert.ToByte(((int)config >> 8) & 0xFF);
                dataPacket.Data[2] = Convert.ToByte(((int)address_0 >> 0) & 0xFF);
                dataPacket.Data[3] = Convert.ToByte(((int)address_0 >> 8) & 0xFF);
                dataPacket.Data[4] = Convert.ToByte(((int)address_1 >> 0) & 0xFF);
                dataPacket.Data[5] = Convert.ToByte(((int)address_1 >> 8) & 0xFF);
                dataPacket.Data[6] = Convert.ToByte(((int)pwr_On << 0) & 0xFF);
                dataPacket.Data[7] = Convert.ToByte(((int)pwr_Off << 0) & 0xFF);
            }

            PortTransfer portTransfer = this.Host.Transfer(dataPacket, Protocol.Settings.AUX.Timeouts.Servo_General);

            // Null means there was no transfer result or no ACK, so Get callers must check for it
            // before reading values.
            if ((portTransfer != null) && (portTransfer.ACK != null))
                return portTransfer.ACK.Data;
            else
                return null;
        }

        public byte[] Servo_Positions(DataDir dataDir = DataDir.Get, byte id = 0, byte pos_0 = 0, byte pos_1 = 0, byte pos_2 = 0, byte pos_3 = 0, UInt16 speed_L = 0, UInt16 speed_R = 0)
        {
            byte commandGroup = Protocol.CommandGroups.Settings;
            byte command = Protocol.Settings.AUX.Servo_Positions;
            byte param = Convert.ToByte(((int)dataDir << 6) | ((id & 0b1111) << 0));

            DataPacket dataPacket = new DataPacket(commandGroup, command, param, this.Host.Address);

            if (dataDir == DataDir.Set)
            {
                // The four position bytes go into Data[0..3] in order, ahead of the two 16-bit
                // speeds.
                dataPacket.Data[0] = Convert.ToByte(((int)pos_0 << 0) & 0xFF);
                dataPacket.Data[1] = Convert.ToByte(((int)pos_1 << 0) & 0xFF);
                dataPacket.Data[2] = Convert.ToByte(((int)pos_2 << 0) & 0xFF);
                dataPacket.Data[3] = Convert.ToByte(((int)pos_3 << 0) & 0xFF);

                // speed_L then speed_R, each low byte first, so a speed_L of 300 (0x012C) becomes
                // 2C 01 in Data[4..5].
                dataPacket.Data[4] = Convert.ToByte(((int)speed_L >> 0) & 0xFF);
                dataPacket.Data[5] = Convert.ToByte(((int)speed_L >> 8) & 0xFF);
                dataPacket.Data[6] = Convert.ToByte(((int)speed_R >> 0) & 0xFF);
                dataPacket.Data[7] = Convert.ToByte(((int)speed_R >> 8) & 0xFF);
            }

            PortTransfer portTransfer = this.Host.Transfer(dataPacket, Protocol.Settings.AUX.Timeouts.Servo_Positions);

            if ((portTransfer != null) && (portTransfer.ACK != null))
                return portTransfer.ACK.Data;
            else
                return null;
        }

        public byte[] Servo_BounceAngle(DataDir dataDir = DataDir.Get, byte id = 0, byte bAngle_0 = 0, byte bAngle_1 = 0, byte bAngle_2 = 0, byte bAngle_3 = 0)
        {
            byte commandGroup = Protocol.CommandGroups.Settings;
            byte command = Protocol.Settings.AUX.Servo_BounceAngle;
            byte param = Convert.ToByte(((int)dataDir << 6) | ((id & 0b1111) << 0));

            DataPacket dataPacket = new DataPacket(commandGroup, command, param, this.Host.Address);

            if (dataDir == DataDir.Set)
            {
                // Same four-byte layout as the positions, without the speeds.
                dataPacket.Data[0] = Convert.ToByte(((int)bAngle_0 << 0) & 0xFF);
                dataPacket.Data[1] = Convert.ToByte(((int)bAngle_1 << 0) & 0xFF);
                dataPacket.Data[2] = Convert.ToByte(((int)bAngle_2 << 0) & 0xFF);
                dataPacket.Data[3] = Convert.ToByte(((int)bAngle_3 << 0) & 0xFF);
            }

            PortTransfer portTransfer = this.Host.Transfer(dataPacket, Protocol.Settings.AUX.Timeouts.Servo_BounceAngle);

            if ((portTransfer != null) && (portTransfer.ACK != null))
                return portTransfer.ACK.Data;
            else
                return null;
        }

        public byte[] Servo_BounceDuration(DataDir dataDir = DataDir.Get, byte id = 0, byte bDuration_0 = 0, byte bDuration_1 = 0, byte bDuration_2 = 0, byte bDuration_3 = 0)
        {
            byte commandGroup = Protocol.CommandGroups.Settings;
            byte command = Protocol.Settings.AUX.Servo_BounceDuration;
            byte param = Convert.ToByte(((int)dataDir << 6) | ((id & 0b1111) << 0));

            DataPacket dataPacket = new DataPacket(commandGroup, command, param, this.Host.Address);

            if (dataDir == DataDir.Set)
            {
                // Same four-byte layout as the bounce angles.
                dataPacket.Data[0] = Convert.ToByte(((int)bDuration_0 << 0) & 0xFF);
                dataPacket.Data[1] = Convert.ToByte(((int)bDuration_1 << 0) & 0xFF);
                dataPacket.Data[2] = Convert.ToByte(((int)bDuration_2 << 0) & 0xFF);
                dataPacket.Data[3] = Convert.ToByte(((int)bDuration_3 << 0) & 0xFF);
            }

            PortTransfer portTransfer = this.Host.Transfer(dataPacket, Protocol.Settings.AUX.Timeouts.Servo_BounceDuration);

            if ((portTransfer != null) && (portTransfer.ACK != null))
                return portTransfer.ACK.Data;
            else
                return null;
        }

        /// <summary>
        /// Unlike the other servo methods, offset travels in the parameter byte and the characters
        /// form a payload of variable length.
        /// </summary>
        public byte[] Servo_Name(DataDir dataDir = DataDir.Get, byte id = 0, int offset = 0, params char[] chars)
        {
            byte commandGroup = Protocol.CommandGroups.Settings;
            byte command = Protocol.Settings.AUX.Servo_Name;
            // Bits 4–5 carry offset, so only 0–3 survive the mask. For example, Set with offset 2
            // and id 3 gives 0x40 | 0x20 | 0x03 = 0x63.
            byte param = Convert.ToByte(((int)dataDir << 6) | ((offset & 0b11) << 4) | ((id & 0b1111) << 0));

            DataPacket dataPacket = new DataPacket(commandGroup, command, param, this.Host.Address);

            if (dataDir == DataDir.Set)
            {
                // Each char is written at the payload index matching its position, starting at
                // Data[0], and only its low 8 bits are sent. So 'A' becomes 0x41, and a char above
                // U+00FF loses its high byte. With no chars, a Set leaves the payload as created.
                for (int i = 0; i < chars.Length; i++)
                    dataPacket.Data[i] = Convert.ToByte(((int)chars[i] << 0) & 0xFF);
            }

            PortTransfer portTransfer = this.Host.Transfer(dataPacket, Protocol.Settings.AUX.Timeouts.Servo_Name);

            if ((portTransfer != null) && (portTransfer.ACK != null))
                return portTransfer.ACK.Data;
            else
                return null;
        }
    }
}
