/*
 * Builds and sends settings and control requests to one DEC controller and hands back what it
 * answers. Controller_DEC passes itself to a Controller_DEC_Settings and a Controller_DEC_Control
 * helper, and they reach Transfer and Address only through that back-reference. Most request
 * methods follow the same steps: take a group and type constant from Protocol, pack the DataDir
 * into bit 6 upwards of the flags byte with small selectors in the low bits, and fill packet.Data
 * only for a Set. They then call Host.Transfer with a per-command timeout and return the ACK's
 * Data, or null when there is no transfer or no ACK. Load, Save and Reset return nothing, and ACC
 * puts no DataDir in its flags.
 */
using System;

namespace IxveTor.Communication
{
    /// <summary>
    /// Holds no state of its own beyond the host, so every call builds a fresh packet addressed to
    /// Host.Address.
    /// </summary>
    public class Controller_DEC_Settings
    {
        /// <summary>
        /// Several names are aliases that share a value: General and DCC_Address equal DCC (0),
        /// PortMapping equals Customization (1), Macros equals Hardware (2) and FxxConfig equals
        /// FXX (4); because of this, Enum.ToString on such a value may show either name.
        /// </summary>
        public enum Settings
        {
            DCC = 0x00,
            Customization = 0x01,
            Hardware = 0x02,
            Boot = 0x03,
            FXX = 0x04,
            General = DCC,
            Macros = Hardware,
            PortMapping = Customization,
            FxxConfig = FXX,
            DCC_Address = DCC,
        };

        /// <summary>
        /// Set only by the constructor, so each helper stays bound to the controller that created
        /// it.
        /// </summary>
        private Controller_DEC Host { get; set; }

        public Controller_DEC_Settings(Controller_DEC host)
        {
            this.Host = host;
        }
        /// <summary>
        /// Load stored settings
        /// </summary>
        public void Load(Controller_DEC_Settings.Settings settings)
        {
            byte group = Protocol.CommandGroups.Settings;
            byte type = Protocol.Settings.Load;
            // The enum value goes straight into the flags byte with no DataDir bits; for example
            // Settings.Hardware sends flags 0x02, and Macros sends the same byte.
            byte flags = Convert.ToByte(settings);
            // The packet carries no payload, and the returned PortTransfer is dropped, so the
            // caller cannot see whether an ACK came back.
            this.Host.Transfer(new DataPacket(group, type, flags, this.Host.Address), Protocol.Settings.DEC.Timeouts.Load);
        }
        /// <summary>
        /// Save settings permanently
        /// </summary>
        public void Save(Controller_DEC_Settings.Settings settings)
        {
            byte group = Protocol.CommandGroups.Settings;
            byte type = Protocol.Settings.Save;
            byte flags = Convert.ToByte(settings);
            // Same request shape as Load; only the type constant and the timeout differ.
            this.Host.Transfer(new DataPacket(group, type, flags, this.Host.Address), Protocol.Settings.DEC.Timeouts.Save);
        }
        /// <summary>
        /// Reset current settings to defauts
        /// </summary>
        public void Reset(Controller_DEC_Settings.Settings settings)
        {
            byte group = Protocol.CommandGroups.Settings;
            byte type = Protocol.Settings.Reset;
            byte flags = Convert.ToByte(settings);
            // Like Load and Save, the selected group travels in the flags byte and no reply data
            // reaches the caller.
            this.Host.Transfer(new DataPacket(group, type, flags, this.Host.Address), Protocol.Settings.DEC.Timeouts.Reset);
        }
        /// <summary>
        /// Get/Set the DCC address/offset used for mapping
        /// </summary>
        /// <param name="dataDir">Get or Set</param>
        /// <param name="newAddress">New address (10 bit)</param>
        /// <returns>null or [(int)address]</returns>
        public byte[] DCC_Address(DataDir dataDir = DataDir.Get, UInt16 newAddress = 0)
        {
            byte group = Protocol.CommandGroups.Settings;
            byte type = Protocol.Settings.DEC.DCC_Address;
            // The DataDir is shifted into bit 6 upwards; its value must stay small enough that the
            // shift still fits a byte, or Convert.ToByte throws OverflowException.
            byte flags = Convert.ToByte((byte)dataDir << 6);
            DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);
            // For a Get the Data bytes are left as DataPacket created them, so the device sees
            // only the flags.
            if (dataDir == DataDir.Set)
            {
                // The address is sent little-endian: 1029 (0x405) becomes Data[0] = 0x05 and
                // Data[1] = 0x04.
                packet.Data[0] = Convert.ToByte(newAddress & 0xFF);
                packet.Data[1] = Convert.ToByte((newAddress >> 0x08) & 0xFF);
            }
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Settings.DEC.Timeouts.DCC_Address);
            // Transfer may return null or a transfer without an ACK; both cases end in a null
            // result, so callers must check before reading the answer.
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
        /// <summary>
        /// Get/Set the default motor settings
        /// </summary>
        /// <param name="dataDir">Get or Set</param>
        /// <param name="motorPolarity">Motor polarity</param>
        /// <param name="brakeLightTreshold">Threshold for the brake light</param>
        /// <param name="brakeLightDelay">Delay of the brake light</param>
        public byte[] DCC_MotorGeneral(DataDir dataDir = DataDir.Get,
                                    int motorPolarity = 0,
                                    int brakeLightTreshold = 0,
                                    int brakeLightDelay = 0)
        {
            byte group = Protocol.CommandGroups.Settings;
            byte type = Protocol.Settings.DEC.DCC_MotorGeneral;
            byte flags = Convert.ToByte((byte)dataDir << 6);
            DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);
            if (dataDir == DataDir.Set)
            {
                // Polarity and threshold each keep only their low byte, so 300 would go out as 44;
                // the delay takes two bytes, low byte first.
                packet.Data[0] = Convert.ToByte(motorPolarity & 0xFF);
                packet.Data[1] = Convert.ToByte(brakeLightTreshold & 0xFF);
                packet.Data[2] = Convert.ToByte(brakeLightDelay & 0xFF);
                packet.Data[3] = Convert.ToByte((brakeLightDelay >> 8) & 0xFF);
            }
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Settings.DEC.Timeouts.DCC_MotorGeneral);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
        /// <summary>
        /// Get/Set the port mapping
        /// </summary>
        /// <param name="dataDir">Get or Set</param>
        /// <param name="dir">Direction</param>
        /// <param name="offset">Offset of the mapping</param>
        /// <param name="mapping">Mapping data</param>
        /// <returns>null or [0] (Number of set ports)</returns>
        public byte[] DCC_MotorMapping(DataDir dataDir = DataDir.Get, MotorDir dir = MotorDir.Forwards, int offset = 0, params byte[] mapping)
        {
            byte group = Protocol.CommandGroups.Settings;
            byte type = Protocol.Settings.DEC.DCC_MotorMapping;
            // Flags layout: DataDir in bit 6 upwards, dir shifted to bit 2 and the offset's two
            // low bits in bits 0–1; offset 5 is sent as 1, because & binds tighter than |.
            byte flags = Convert.ToByte((byte)dataDir << 6 | (int)dir << 2 | offset & 0x03);
            DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);
            if (dataDir == DataDir.Set)
            {
                // Each mapping byte goes to the same Data index, so mapping must not be longer
                // than packet.Data; for a Get the mapping is ignored.
                for (int i = 0; i < mapping.Length; i++)
                {
                    packet.Data[i] = Convert.ToByte(mapping[i] & 0xFF);
                }
            }
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Settings.DEC.Timeouts.DCC_MotorMapping);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }

        /// <summary>
        /// Get/Set the default curve settings
        /// </summary>
        /// <param name="dataDir">Get or Set</param>
        /// <param name="dir">Direction</param>
        /// <param name="accPoints">Points for acceleration</param>
        /// <param name="brkPoints">Points for braking</param>
        /// <param name="accTime">Time until next point for acceleration</param>
        /// <param name="brkTime">Time until the next point for braking</param>
        public byte[] DCC_CurveGeneral(DataDir dataDir = DataDir.Get, MotorDir dir = MotorDir.Forwards, int accPoints = 0, int brkPoints = 0, int accTime = 0, int brkTime = 0)
        {
            byte group = Protocol.CommandGroups.Settings;
            byte type = Protocol.Settings.DEC.DCC_CurveGeneral;
            // Only the lowest bit of dir is kept, unlike DCC_MotorMapping, which shifts the whole
            // direction value to bit 2.
            byte flags = Convert.ToByte((byte)dataDir << 6 | (byte)dir & 0x01);
            DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);
            if (dataDir == DataDir.Set)
            {
                // Point counts take one byte each, and the two times take two bytes each, low byte
                // first: accTime 1000 (0x3E8) gives Data[2] = 0xE8 and Data[3] = 0x03.
                packet.Data[0] = Convert.ToByte(accPoints & 0xFF);
                packet.Data[1] = Convert.ToByte(brkPoints & 0xFF);
                packet.Data[2] = Convert.ToByte(accTime & 0xFF);
                packet.Data[3] = Convert.ToByte((accTime >> 8) & 0xFF);
                packet.Data[4] = Convert.ToByte(brkTime & 0xFF);
                packet.Data[5] = Convert.ToByte((brkTime >> 8) & 0xFF);
            }
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Settings.DEC.Timeouts.DCC_CurveGeneral);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }

        /// <summary>
        /// Get/Set the setup for a car light
        /// </summary>
        /// <param name="dataDir">Get or Set</param>
        /// <param name="light">Car light (Front, Back, Break, Left, Right)</param>
        /// <param name="leds">Number of leds forming a group</param>
        /// <param name="config">Configuration flags</param>
        /// <param name="ports">DEC ports (0-3) controlling the light</param>
        public byte[] DCC_CarLightSetup(DataDir dataDir = DataDir.Get, CarLight light = CarLight.Front, int leds = 0, UInt32 config = 0, int[] ports = null)
        {
            byte group = Protocol.CommandGroups.Settings;
            byte type = Protocol.Settings.DEC.DCC_CarLightSetup;
            // The light selector fills bits 0–2, so values 0–7 are kept and any higher bits are
            // cut off.
            byte flags = Convert.ToByte((byte)dataDir << 6 | (byte)light & 0x07);
            DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);
            if (dataDir == DataDir.Set)
            {
                // leds takes one byte, and the 32-bit config follows little-endian in Data[1..4].
                packet.Data[0] = Convert.ToByte(leds & 0xFF);
                packet.Data[1] = Convert.ToByte(config & 0xFF);
                packet.Data[2] = Convert.ToByte((config >> 0x08) & 0xFF);
                packet.Data[3] = Convert.ToByte((config >> 0x10) & 0xFF);
                packet.Data[4] = Convert.ToByte((config >> 0x18) & 0xFF);
                // Port bytes are written only when exactly four ports are given; otherwise
                // Data[5..7] keep whatever DataPacket put there.
                if ((ports != null) && (ports.Length == 4))
                {
                    // Each port is reduced to four bits: 16 is subtracted from ports above 15,
                    // then the result is masked with 0x0F; for ports {3, 18, 7, 20} this gives {3,
                    // 2, 7, 4}.
                    int[] compressedPorts = new int[]{
                            Convert.ToByte(ports[0] - ((ports[0] > 15) ? 16 : 0) & 0x0F),
                            Convert.ToByte(ports[1] - ((ports[1] > 15) ? 16 : 0) & 0x0F),
                            Convert.ToByte(ports[2] - ((ports[2] > 15) ? 16 : 0) & 0x0F),
                            Convert.ToByte(ports[3] - ((ports[3] > 15) ? 16 : 0) & 0x0F)
                    };
                    // Two reduced ports share a byte, the first in the low nibble: {3, 2} gives
                    // 0x23 and {7, 4} gives 0x47.
                    packet.Data[5] = Convert.ToByte((compressedPorts[0] & 0x0F) | ((compressedPorts[1] & 0x0F) << 0x04));
                    packet.Data[6] = Convert.ToByte((compressedPorts[2] & 0x0F) | ((compressedPorts[3] & 0x0F) << 0x04));
                    packet.Data[7] = 0x00;
                    // Bit i of Data[7] marks that port i was above 15; for {3, 18, 7, 20} bits 1
                    // and 3 are set, giving 0x0A. Ports above 31 cannot be told apart from lower
                    // ones after this packing.
                    for(int i = 0; i < 4; i++)
                    {
                        packet.Data[7] |= Convert.ToByte((ports[i] > 15 ? 0x01 : 0x00) << i & 0x0F);
                    }
                }
            }
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Settings.DEC.Timeouts.DCC_CarLightSetup);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
        /// <summary>
        /// Get/Set the Pwm settings for a car light
        /// </summary>
        /// <param name="dataDir">Get or Set</param>
        /// <param name="light">Light (Front, Back, Break, Left, Right)</param>
        /// <param name="led">Led (1-4)</param>
        /// <param name="pwm">Pwm settings per light group (off, on, max, min)</param>
        /// <param name="fade">Fading settings (faden time, inactive time)</param>
        public byte[] DCC_CarLightConfig(DataDir dataDir = DataDir.Get, CarLight light = CarLight.Front, int led = 0, int[] pwm = null, int[] fade = null)
        {
            byte group = Protocol.CommandGroups.Settings;
            byte type = Protocol.Settings.DEC.DCC_CarLightConfig;
            // Flags layout: DataDir in bit 6 upwards, led's two low bits in bits 3–4 and light in
            // bits 0–2; a led value of 4 is sent as 0.
            byte flags = Convert.ToByte((byte)dataDir << 6 | (byte)light & 0x07 | (led & 0x03) << 3);
            DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);
            if (dataDir == DataDir.Set)
            {
                // The four PWM levels take one byte each in Data[0..3], but only when exactly four
                // are given.
                if ((pwm != null) && (pwm.Length == 4))
                {
                    for (int i = 0; i < 4; i++)
                    {
                        packet.Data[i] = Convert.ToByte(pwm[i] & 0xFF);
                    }
                }
                if ((fade != null) && (fade.Length == 2))
                {
                    // The loop steps i by 2 so that fade[i/2] fills two bytes from Data[4] on:
                    // fade {300, 50} gives Data[4..7] = 0x2C, 0x01, 0x32, 0x00.
                    for (int i = 0; i < 4; i += 2)
                    {
                        packet.Data[i + 4] = Convert.ToByte(fade[(i / 2)] & 0xFF);
                        packet.Data[i + 5] = Convert.ToByte((fade[(i / 2)] >> 8) & 0xFF);
                    }
                }
            }
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Settings.DEC.Timeouts.DCC_CarLightConfig);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }

		public byte[] FXX_General(DataDir dataDir = DataDir.Get, int key = 0, int settings = 0, int leds = 0)
        {
			byte group = Protocol.CommandGroups.Settings;
            byte type = Protocol.Settings.DEC.FXX_General;
            // key is ORed into the flags without a mask, so it must stay below 64 to leave the
            // DataDir bits alone and keep the value within one byte.
            byte flags = Convert.ToByte((int)dataDir << 6 | key);
            DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);
			if (dataDir == DataDir.Set)
			{
				// settings and leds are each sent as 16-bit values, low byte first.
				packet.Data[0] = Convert.ToByte(settings & 0xFF);
				packet.Data[1] = Convert.ToByte((settings >> 8) & 0xFF);
				packet.Data[2] = Convert.ToByte(leds & 0xFF);
				packet.Data[3] = Convert.ToByte((leds >> 8) & 0xFF);
			}
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Settings.DEC.Timeouts.FXX_General);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
        public byte[] FXX_StateTimes(DataDir dataDir = DataDir.Get, int key = 0, int offset = 0, params int[] times)
        {
            byte group = Protocol.CommandGroups.Settings;
            byte type = Protocol.Settings.DEC.FXX_StateTimes;
            byte flags = Convert.ToByte((byte)dataDir << 6);
            DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);
            // Key and offset are written for both Get and Set, so a read is directed at one button
            // and starting position.
            packet.Data[0] = Convert.ToByte(key & 0xFF);
            packet.Data[1] = Convert.ToByte(offset & 0xFF);
            if (dataDir == DataDir.Set)
            {
                // Each time takes two bytes from Data[2] on, low byte first: times {500, 1000}
                // give 0xF4, 0x01, 0xE8, 0x03.
                for(int i = 0; i < times.Length*2; i += 2)
                {
                    packet.Data[i+2] = Convert.ToByte(times[i/2] & 0xFF);
                    packet.Data[i+3] = Convert.ToByte((times[i/2] >> 8) & 0xFF);
                }
            }
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Settings.DEC.Timeouts.FXX_StateTimes);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
        /// <summary>
        /// Get/Set the LED settings for a FXX button
        /// </summary>
        /// <param name="dataDir">Get or Set</param>
        /// <param name="key">FXX button</param>
        /// <param name="led">FXX LED</param>
        /// <param name="xVal">X value</param>
        /// <param name="yVal_L">Lower Y value</param>
        /// <param name="yVal_H">Upper Y value</param>
        public byte[] FXX_LED(DataDir dataDir = DataDir.Get, int key = 0, int led = 0, UInt32 xVal = 0, int yVal_L = 0, int yVal_H = 0)
        {
            byte group = Protocol.CommandGroups.Settings;
            byte type = Protocol.Settings.DEC.FXX_LED;
            byte flags = Convert.ToByte((int)dataDir << 6);
            DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);
            // key fills bits 0–4 and led bits 5–7 without masking, so key must be below 32 and led
            // below 8, or Convert.ToByte may throw once the value exceeds 255.
            packet.Data[0] = Convert.ToByte(key | (led << 5));
            if (dataDir == DataDir.Set)
            {
                // xVal goes out little-endian over four bytes, and the two Y values take one byte
                // each.
                packet.Data[1] = Convert.ToByte(xVal & 0xFF);
                packet.Data[2] = Convert.ToByte((xVal >> 0x08) & 0xFF);
                packet.Data[3] = Convert.ToByte((xVal >> 0x10) & 0xFF);
                packet.Data[4] = Convert.ToByte((xVal >> 0x18) & 0xFF);
                packet.Data[5] = Convert.ToByte(yVal_L & 0xFF);
                packet.Data[6] = Convert.ToByte(yVal_H & 0xFF);
            }
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Settings.DEC.Timeouts.FXX_LED);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
        public byte[] Customization_Name(DataDir dataDir = DataDir.Get, int offset = 0, params char[] chars)
        {
            byte group = Protocol.CommandGroups.Settings;
            byte type = Protocol.Settings.DEC.Customization_Name;
            // offset is ORed into the flags unmasked, so it must not reach bit 6 or push the value
            // past 255.
            byte flags = Convert.ToByte((int)dataDir << 6 | offset);
            DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);
			if (dataDir == DataDir.Set)
			{
				// Only the low byte of each char is sent: 'é' (U+00E9) stays 0xE9, but '€'
				// (U+20AC) becomes 0xAC.
				for (int i = 0; i < chars.Length; i++)
				{
					packet.Data[i] = Convert.ToByte(chars[i] & 0xFF);
				}
			}
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Settings.DEC.Timeouts.Customization_Name);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
        public byte[] Customization_PortsE(DataDir dataDir = DataDir.Get, int port = 0, int offset = 0, params char[] chars)
        {
            byte group = Protocol.CommandGroups.Settings;
            byte type = Protocol.Settings.DEC.Customization_PortsE;
            // Flags layout: offset's lowest bit goes to bit 3 and the port to bits 0–2, so only
            // ports 0–7 can be chosen.
            byte flags = Convert.ToByte((int)dataDir << 6 | (offset & 0x01) << 3 | port & 0x7);
            DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);
			if (dataDir == DataDir.Set)
			{
				for (int i = 0; i < chars.Length; i++)
				{
					packet.Data[i] = Convert.ToByte(chars[i] & 0xFF);
				}
			}
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Settings.DEC.Timeouts.Customization_PortsE);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
        public byte[] Customization_Description(DataDir dataDir = DataDir.Get, int offset = 0, params char[] chars)
        {
            byte group = Protocol.CommandGroups.Settings;
            byte type = Protocol.Settings.DEC.Customization_Description;
            byte flags = Convert.ToByte((int)dataDir << 6 | offset);
            DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);
			if (dataDir == DataDir.Set)
			{
				for (int i = 0; i < chars.Length; i++)
				{
					packet.Data[i] = Convert.ToByte(chars[i] & 0xFF);
				}
			}
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Settings.DEC.Timeouts.Customization_Description);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
		public byte[] Customization_Ports(DataDir dataDir = DataDir.Get, int port = 0, int offset = 0, params char[] chars)
		{
			byte group = Protocol.CommandGroups.Settings;
			byte type = Protocol.Settings.DEC.Customization_Ports;
			// Unlike Customization_PortsE, the port is not in the flags; the offset is ORed in
			// unmasked.
			byte flags = Convert.ToByte((int)dataDir << 6 | offset);
			DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);
			// The port goes in Data[0] for both Get and Set, so the text starts at Data[1].
			packet.Data[0] = Convert.ToByte(port & 0xFF);
			if (dataDir == DataDir.Set)
			{
				for (int i = 0; i < chars.Length; i++)
				{
					packet.Data[i+1] = Convert.ToByte(chars[i] & 0xFF);
				}
			}
			PortTransfer transfer = this.Host.Transfer(packet, Protocol.Settings.DEC.Timeouts.Customization_Ports);
			if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
			return null;
		}
        public byte[] Customization_Icon(DataDir dataDir = DataDir.Get, int offset = 0, params char[] chars)
        {
            byte group = Protocol.CommandGroups.Settings;
            byte type = Protocol.Settings.DEC.Customization_Icon;
            byte flags = Convert.ToByte((int)dataDir << 6 | offset);
            DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);
			if (dataDir == DataDir.Set)
			{
				for (int i = 0; i < chars.Length; i++)
				{
					packet.Data[i] = Convert.ToByte(chars[i] & 0xFF);
				}
			}
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Settings.DEC.Timeouts.Customization_Icon);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
        public byte[] Customization_FXX(DataDir dataDir = DataDir.Get, int fxx = 0, int offset = 0, params char[] chars)
        {
            byte group = Protocol.CommandGroups.Settings;
            byte type = Protocol.Settings.DEC.Customization_FXX;
            // offset is ORed into the flags without a mask, the same limit as in
            // Customization_Name.
            byte flags = Convert.ToByte((int)dataDir << 6 | offset);
            DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);
            // The button index is sent for Get as well, and the characters follow from Data[1].
            packet.Data[0] = Convert.ToByte(fxx & 0xFF);
			if (dataDir == DataDir.Set)
			{
				for (int i = 0; i < chars.Length; i++)
				{
					packet.Data[i+1] = Convert.ToByte(chars[i] & 0xFF);
				}
			}
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Settings.DEC.Timeouts.Customization_FXX);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
        public byte[] DCC_MotorProfile(DataDir dataDir = DataDir.Get, MotorDir dir = MotorDir.Forwards, int offset = 0, params byte[] profile)
        {
            byte group = Protocol.CommandGroups.Settings;
            byte type = Protocol.Settings.DEC.DCC_MotorProfile;
            // Flags layout: dir shifted to bit 3 and the offset's three low bits in bits 0–2, so
            // offset 9 is sent as 1.
            byte flags = Convert.ToByte((int)dataDir << 6 | (int)dir << 3 | offset & 0x07);
            DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);
			if (dataDir == DataDir.Set)
			{
				for (int i = 0; i < profile.Length; i++)
				{
					packet.Data[i] = Convert.ToByte(profile[i] & 0xFF);
				}
			}
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Settings.DEC.Timeouts.DCC_MotorProfile);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
        public byte[] HW_LEDMode(DataDir dataDir = DataDir.Get, int ledMode = 0)
        {
            byte group = Protocol.CommandGroups.Settings;
            byte type = Protocol.Settings.DEC.HW_LEDMode;
            byte flags = Convert.ToByte((int)dataDir << 6);
            DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);
			if (dataDir == DataDir.Set)
			{
				// Only the low byte of ledMode is sent, and only for a Set.
				packet.Data[0] = Convert.ToByte(ledMode & 0xFF);
			}
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Settings.DEC.Timeouts.HW_LEDMode);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
        /// <summary>
        /// The default of 87 goes out only for a Set; a Get ignores the scale argument.
        /// </summary>
        public byte[] DCC_Scale(DataDir dataDir = DataDir.Get, int scale = 87)
        {
            byte group = Protocol.CommandGroups.Settings;
            byte type = Protocol.Settings.DEC.DCC_Scale;
            byte flags = Convert.ToByte((int)dataDir << 6);
            DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);
			if (dataDir == DataDir.Set)
			{
				packet.Data[0] = Convert.ToByte(scale & 0xFF);
			}
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Settings.DEC.Timeouts.DCC_Scale);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
		public byte[] ACC_Config(DataDir dataDir = DataDir.Get, int configGroup = 0, params byte[] data)
		{
			byte group = Protocol.CommandGroups.Settings;
			byte type = Protocol.Settings.DEC.ACC_Config;
			// The mask keeps configGroup within a byte, but values of 64 or more overlap the
			// DataDir bits.
			byte flags = Convert.ToByte((int)dataDir << 6 | configGroup & 0xFF);
			DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);
			// The payload is copied only for a Set with exactly eight bytes; any other length
			// sends the Set without writing Data.
			if (dataDir == DataDir.Set && data != null && data.Length == 8)
			{
				for (int i = 0; i < 8; i++)
				{
					packet.Data[i] = data[i];
				}
			}
			PortTransfer transfer = this.Host.Transfer(packet, Protocol.Settings.DEC.Timeouts.ACC_Config);
			if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
			return null;
		}
    }
    /// <summary>
    /// Works like the settings helper but uses the Control command group, with its timeouts taken
    /// from Protocol.Control.DEC.
    /// </summary>
    public class Controller_DEC_Control
    {
        private Controller_DEC Host { get; set; }

        public Controller_DEC_Control(Controller_DEC host)
        {
            this.Host = host;
        }
        /// <summary>
        /// Get/Set the DCC data for a car
        /// </summary>
        /// <param name="dataDir">Get or Set</param>
        /// <param name="speedDir">Speed and direction</param>
        /// <param name="functions">Active functions</param>
        public byte[] DCC(DataDir dataDir = DataDir.Get, byte speedDir = 0, UInt32 functions = 0)
        {
            byte group = Protocol.CommandGroups.Control;
            byte type = Protocol.Control.DEC.DCC;
            byte flags = Convert.ToByte((int)dataDir << 6);
            DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);
            if (dataDir == DataDir.Set)
            {
                // speedDir fills Data[0] and the 32-bit function mask follows little-endian:
                // functions 0x105 gives Data[1..4] = 0x05, 0x01, 0x00, 0x00.
                packet.Data[0] = Convert.ToByte(speedDir & 0xFF);
                packet.Data[1] = Convert.ToByte(functions & 0xFF);
                packet.Data[2] = Convert.ToByte((functions >> 0x08) & 0xFF);
                packet.Data[3] = Convert.ToByte((functions >> 0x10) & 0xFF);
                packet.Data[4] = Convert.ToByte((functions >> 0x18) & 0xFF);
            }
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Control.DEC.Timeouts.DCC);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }

        /// <summary>
        /// Get/Set the port test data
        /// </summary>
        /// <param name="dataDir">Get or Set</param>
        /// <param name="ledMode">LEd mode (off, static, flashing)</param>
        /// <param name="ledMask">Led mask (24 bit)</param>
        /// <param name="brightness">LED brightness</param>
        public byte[] PortTest(DataDir dataDir = DataDir.Get, int ledMode = 0, UInt32 ledMask = 0, int brightness = 0)
        {
            byte group = Protocol.CommandGroups.Control;
            byte type = Protocol.Control.DEC.PortTest;
            byte flags = Convert.ToByte((int)dataDir << 6);
            DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);
            if (dataDir == DataDir.Set)
            {
                // Only bits 0–23 of ledMask are sent in Data[1..3]; higher bits are dropped, and
                // brightness fills Data[4].
                packet.Data[0] = Convert.ToByte(ledMode & 0xFF);
                packet.Data[1] = Convert.ToByte(ledMask & 0xFF);
                packet.Data[2] = Convert.ToByte((ledMask >> 0x08) & 0xFF);
                packet.Data[3] = Convert.ToByte((ledMask >> 0x10) & 0xFF);
                packet.Data[4] = Convert.ToByte(brightness & 0xFF);
            }
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Control.DEC.Timeouts.PortTest);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }

        /// <summary>
        /// Emulated DCC accsesories
        /// </summary>
        /// <param name="action">Action</param>
        public byte[] ACC(int action = 0)
        {
            byte group = Protocol.CommandGroups.Control;
            byte type = Protocol.Control.DEC.ACC;
            // The action byte is the whole request: the flags carry no DataDir bits and no payload
            // is written.
            byte flags = Convert.ToByte(action & 0xFF);
            DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Control.DEC.Timeouts.ACC);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
    }
    /// <summary>
    /// Ties the two helpers to one controller address and port manager, and hands ControllerID.DEC
    /// to the base Controller.
    /// </summary>
    public class Controller_DEC : Controller
    {
        public Controller_DEC_Settings Settings { get; set; }
        public Controller_DEC_Control Control { get; set; }

        public Controller_DEC(ushort address, PortManager portManager) : base(address, portManager, ControllerID.DEC)
        {
            // Both helpers receive this instance, so their Transfer calls go through this
            // controller's address and port manager.
            this.Settings = new Controller_DEC_Settings(this);
            this.Control = new Controller_DEC_Control(this);
        }
    }
}
