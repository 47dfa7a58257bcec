/*
 * Moves a decoder's car settings between the decoder and typed setting objects, one settings group
 * at a time. Read and Write each switch on the group and call one private method per group. Each
 * of these methods fetches or sends the group in fixed-size pages through decoder.Settings and
 * stops at the first call that returns null. Read then returns null and Write returns false.
 * Values wider than a byte travel as little-endian pairs. Text goes in fixed-length chunks that
 * are padded with NULs on write and cut at the first NUL on read. Compare checks two objects of
 * the same group for equality.
 */
using System;
using System.Linq;
using IxveTor.Data.Car;
using IxveTor.Data.Car.Settings;

namespace IxveTor.Communication.Settings
{
	public static class DecoderSettings
	{
		#region Read
		/// <summary>
		/// Returns the group's object or array, or null if any transfer fails. For a group that no
		/// case handles it returns a boxed false, so callers should test the result's type as well
		/// as null.
		/// </summary>
		public static Object Read(Controller_DEC decoder, CarSettings settings)
		{
			switch (settings) {
				case CarSettings.General:			return Read_General(decoder);
				case CarSettings.PortMapping:		return Read_PortMapping(decoder);
				case CarSettings.MotorCharacteristics:	return Read_MotorCharacteristics(decoder);
				case CarSettings.MotorMapping:		return Read_MotorMapping(decoder);
				case CarSettings.MotorProfile:		return Read_MotorProfile(decoder);
				case CarSettings.ACC:				return Read_ACC(decoder);
				case CarSettings.CarLights:			return Read_CarLights(decoder);
				case CarSettings.FxxConfig:			return Read_FxxConfig(decoder);
				case CarSettings.PortMappingE:		return Read_PortMappingE(decoder);
			}

			return false;
		}

		private static CarData_Settings_General Read_General(Controller_DEC decoder)
		{
			// The name comes in eight chunks, the description in sixteen and the icon name in
			// eight. Each chunk is decoded as UTF-8 and appended to the text, and the joined text
			// is cut at its first NUL.
			CarData_Settings_General read = new CarData_Settings_General();
			byte[] data;

			read.Name = "";
		   	for (int i=0; i<8; i++) {
				data = decoder.Settings.Customization_Name(DataDir.Get, i);
				if (data == null)
					return null;

				read.Name += System.Text.Encoding.UTF8.GetString(data);
			}

			int nullIndex = read.Name.IndexOf('\0');
			if (nullIndex > -1)
				read.Name = read.Name.Substring(0, nullIndex);


			read.Description = "";
		   	for (int i=0; i<16; i++) {
				data = decoder.Settings.Customization_Description(DataDir.Get, i);
				if (data == null) return null;
				read.Description += System.Text.Encoding.UTF8.GetString(data);
			}

			nullIndex = read.Description.IndexOf('\0');
			if (nullIndex > -1)
				read.Description = read.Description.Substring(0, nullIndex);


			data = decoder.Settings.DCC_Scale(DataDir.Get);
			if (data == null) return null;
			read.Scale = data[0];


			data = decoder.Settings.HW_LEDMode(DataDir.Get);
			if (data == null) return null;
			read.LEDMode = data[0];


			read.IconName = "";
		   	for (int i=0; i<8; i++) {
				data = decoder.Settings.Customization_Icon(DataDir.Get, i);
				if (data == null) return null;
				read.IconName += System.Text.Encoding.UTF8.GetString(data);
			}

			nullIndex = read.IconName.IndexOf('\0');
			if (nullIndex > -1)
				read.IconName = read.IconName.Substring(0, nullIndex);


			data = decoder.Settings.DCC_MotorGeneral(DataDir.Get);
			if (data == null) return null;
			read.ReverseDir        = data[0];
			read.BrakeLightThreshold = data[1];
			// Little-endian 16-bit value: bytes 0xF4, 0x01 give 0x01F4 = 500.
			read.BrakeLightDelay     = data[2] | data[3] << 8;

			return read;
		}

		private static CarData_Settings_PortMapping[] Read_PortMapping(Controller_DEC decoder)
		{
			// Sixteen ports, numbered 0-15. Each caption is read in eight chunks.
			CarData_Settings_PortMapping[] read = new CarData_Settings_PortMapping[16];
			byte[] data;

			for (int i=0; i<16; i++) {
				read[i] = new CarData_Settings_PortMapping() {
					PortNumber = i,
					Caption    = "",
				};

			   	for (int j=0; j<8; j++) {
					data = decoder.Settings.Customization_Ports(DataDir.Get, i, j);
					if (data == null) return null;
					// Only bytes 1 to 6 of each reply become text, so a caption holds at most 48
					// characters. Write_PortMapping sends 6-character chunks to match.
					read[i].Caption += System.Text.Encoding.UTF8.GetString(data, 1, 6);
				}

				int nullIndex = read[i].Caption.IndexOf('\0');
				if (nullIndex > -1)
					read[i].Caption = read[i].Caption.Substring(0, nullIndex);
			}

			return read;
		}

		/// <summary>
		/// Reads 28 speed points per direction. They come in seven pages of four 16-bit values, and
		/// page p fills entries 4p to 4p+3.
		/// </summary>
		private static CarData_Settings_MotorProfile Read_MotorProfile(Controller_DEC decoder)
		{
			CarData_Settings_MotorProfile read = new CarData_Settings_MotorProfile();
			read.F = new CarData_Settings_MotorConfig_SpeedProfileData[28];
			read.B = new CarData_Settings_MotorConfig_SpeedProfileData[28];
			byte[] data;

			for (int i=0; i<28; i++) {
				read.F[i] = new CarData_Settings_MotorConfig_SpeedProfileData();
				read.B[i] = new CarData_Settings_MotorConfig_SpeedProfileData();
			}

			for (int i=0; i<28; i+= 4) {
				data = decoder.Settings.DCC_MotorProfile(DataDir.Get, MotorDir.Forwards, i / 4);
				if (data == null) return null;

				for (int j=0; j<8; j+=2) {
					int value = data[j] | data[j+1] << 8;
					// Bit 15 is the user-defined flag and the low 15 bits are the speed. For bytes
					// 0x34, 0x92 the value is 0x9234, so UserDefined is true and Speed is 0x1234 =
					// 4660.
					read.F[i + j / 2].UserDefined = (value & 0x8000) != 0;
					read.F[i + j / 2].Speed       = value & 0x7FFF;
				}

				data = decoder.Settings.DCC_MotorProfile(DataDir.Get, MotorDir.Backwards, i / 4);
				if (data == null) return null;

				for (int j=0; j<8; j+=2) {
					int value = data[j] | data[j+1] << 8;
					read.B[i + j / 2].UserDefined = (value & 0x8000) != 0;
					read.B[i + j / 2].Speed       = value & 0x7FFF;
				}
			}

			return read;
		}

		/// <summary>
		/// Reads 32 mapping entries per direction, in four pages of eight single bytes.
		/// </summary>
		private static CarData_Settings_MotorMapping Read_MotorMapping(Controller_DEC decoder)
		{
			CarData_Settings_MotorMapping read = new CarData_Settings_MotorMapping();
			read.F = new int[32];
			read.B = new int[32];
			byte[] data;

			for (int i=0; i<32; i+= 8) {
				data = decoder.Settings.DCC_MotorMapping(DataDir.Get, MotorDir.Forwards, i / 8);
				if (data == null) return null;

				for (int j=0; j<8; j++) {
					int value      = data[j];
					// A stored byte b > 0 stands for the value b - 4 and 0 stands for 0, which
					// undoes Write_MotorMapping's +4. A stored 14 reads back as 10, and a stored 1
					// to 3 reads as a negative number.
					read.F[i + j] = (data[j] > 0) ? (value - 4) : 0;
				}

				data = decoder.Settings.DCC_MotorMapping(DataDir.Get, MotorDir.Backwards, i / 8);
				if (data == null) return null;

				for (int j=0; j<8; j++) {
					int value      = data[j];
					read.B[i + j] = (data[j] > 0) ? (value - 4) : 0;
				}
			}

			return read;
		}

		/// <summary>
		/// Reads one page per direction. Bytes 0 and 1 are the acceleration and braking profiles,
		/// bytes 2-3 the acceleration time and bytes 4-5 the braking time, each time as a
		/// little-endian 16-bit value.
		/// </summary>
		private static CarData_Settings_MotorCharacteristics Read_MotorCharacteristics(Controller_DEC decoder)
		{
			CarData_Settings_MotorCharacteristics read = new CarData_Settings_MotorCharacteristics();
			byte[] data = decoder.Settings.DCC_CurveGeneral(DataDir.Get, MotorDir.Forwards);
			if (data == null) return null;

			read.AccelerationProfileF = data[0];
			read.BrakingProfileF      = data[1];
			read.AccelerationTimeF    = data[2] | data[3] << 8;
			read.BrakingTimeF         = data[4] | data[5] << 8;

			data = decoder.Settings.DCC_CurveGeneral(DataDir.Get, MotorDir.Backwards);
			if (data == null) return null;

			read.AccelerationProfileB = data[0];
			read.BrakingProfileB      = data[1];
			read.AccelerationTimeB    = data[2] | data[3] << 8;
			read.BrakingTimeB         = data[4] | data[5] << 8;

			return read;
		}

		/// <summary>
		/// Reads seven pages of eight bytes. Page i fills Profile and SpeedDelta at 4i to 4i+3, so
		/// both arrays must already hold at least 28 entries when the object is built.
		/// </summary>
		private static CarData_Settings_ACC Read_ACC(Controller_DEC decoder)
		{
			CarData_Settings_ACC read = new CarData_Settings_ACC();
			byte[] data;

			for (int i=0; i<7; i++) {
				int offset = i * 4;

				data = decoder.Settings.ACC_Config(DataDir.Get, i);
				if (data == null) return null;

				read.Profile[offset + 0] = data[0];
				read.Profile[offset + 1] = data[1];
				read.Profile[offset + 2] = data[2];
				read.Profile[offset + 3] = data[3];

				read.SpeedDelta[offset + 0] = data[4];
				read.SpeedDelta[offset + 1] = data[5];
				read.SpeedDelta[offset + 2] = data[6];
				read.SpeedDelta[offset + 3] = data[7];
			}

			return read;
		}

		/// <summary>
		/// Reads one setup page for each of the seven car lights. Only the first ActiveLEDs LEDs
		/// then get a config page each.
		/// </summary>
		private static CarData_Settings_CarLight[] Read_CarLights(Controller_DEC decoder)
		{
			CarData_Settings_CarLight[] read = new CarData_Settings_CarLight[7];
			byte[] data;

			for (int i=0; i<7; i++) {
				read[i] = new CarData_Settings_CarLight();

				data = decoder.Settings.DCC_CarLightSetup(DataDir.Get, (CarLight) i);
				if (data == null) return null;

				read[i].ActiveLEDs = data[0];

				// Each port number is five bits: a nibble from byte 5 or 6, plus one bit of byte 7
				// worth 16. With data[5] = 0x3A and data[7] = 0x02, port 0 is 10 and port 1 is 3 +
				// 16 = 19.
				int[] port = new int[] {
					(data[5] & 0x0F)        + (data[7] & 0x01) *  16,
					((data[5] >> 4) & 0x0F) + ((data[7] >> 1) & 0x01) *  16,
					(data[6] & 0x0F)        + ((data[7] >> 2) & 0x01) *  16,
					((data[6] >> 4) & 0x0F) + ((data[7] >> 3) & 0x01) *  16,
				};

				if (read[i].ActiveLEDs < 1) {
					read[i].IsEnabled = false;

				} else {
					read[i].IsEnabled = true;

					// ActiveLEDs comes from the decoder. The loop indexes the four-entry port
					// table and the object's LED array with it, so a value above four goes past
					// the port table.
					for (int j=0; j<read[i].ActiveLEDs; j++) {
						data = decoder.Settings.DCC_CarLightConfig(DataDir.Get, (CarLight) i, j);
						if (data == null) return null;

						read[i].LED[j].Port    = port[j];
						read[i].LED[j].PWM[0]  = data[0];
						read[i].LED[j].PWM[1]  = data[1];
						read[i].LED[j].PWM[2]  = data[2];
						read[i].LED[j].PWM[3]  = data[3];
						read[i].LED[j].Fade[0] = data[4] | data[5] << 8;
						read[i].LED[j].Fade[1] = data[6] | data[7] << 8;
					}
				}
			}

			return read;
		}

		/// <summary>
		/// Reads 24 functions. For each one it reads the name, then the general word pair, and then
		/// mode-specific data.
		/// </summary>
		private static CarData_Settings_FxxConfig[] Read_FxxConfig(Controller_DEC decoder)
		{
			CarData_Settings_FxxConfig[] read = new CarData_Settings_FxxConfig[24];
			byte[] data;

			for (int i=0; i<24; i++) {
				read[i] = new CarData_Settings_FxxConfig();

				read[i].Name = "";
			   	for (int j=0; j<6; j++) {
					data = decoder.Settings.Customization_FXX(DataDir.Get, i, j);
					if (data == null) return null;
					// As with port captions, bytes 1 to 6 of each of the six replies make up the
					// name, for at most 36 characters.
					read[i].Name += System.Text.Encoding.UTF8.GetString(data, 1, 6);
				}

				int nullIndex = read[i].Name.IndexOf('\0');
				if (nullIndex > -1)
					read[i].Name = read[i].Name.Substring(0, nullIndex);


				data = decoder.Settings.FXX_General(DataDir.Get, i, 0, 0);
				if (data == null) return null;

				ushort general = (ushort) (data[0] | data[1] << 8);
				ushort extgen  = (ushort) (data[2] | data[3] << 8);

				// The low three bits of the general word select the mode. A value that matches
				// none of the cases below leaves only the name and the mode set.
				read[i].FxxMode = (FxxMode) (general & 0x07);
				switch (read[i].FxxMode) {
					case FxxMode.Disabled: break;

					case FxxMode.CarLight:
						read[i].LightFunction = (LightFunction) ((general >> 3) & 0x1F);
						// The top six bits of the extended word hold the frequency in tenths, and
						// the low ten bits hold the auto-off time in steps of 10. An extended word
						// of (25 << 10) | 30 gives 2.5 and 300.
						read[i].LightFrequency =  ((extgen >> 10) & 0x3F) / 10.0;
						read[i].LightAutoOff = ((extgen) & 0x3FF) * 10;
						break;

					case FxxMode.Standard:
						// Bits 3-7 of the general word hold the number of states.
						int states = (general >> 3) & 0x1F;
						int ledCount = 0;
						byte io = (byte) ((general >> 8) & 0xFF);
						// The ports form a 24-bit mask, as Write_FxxConfig sends it: the extended
						// word holds ports 0-15 and the upper general byte ports 16-23.
						int ports = extgen | io << 16;

						for (int j=0; j<24; j++) {
							if (ledCount >= 8)
								break;

							if (((ports >> j) & 0x01) != 0) {
								// A set bit j attaches the next LED to port j, so the LEDs come
								// in port order. Only the first eight set bits are taken.
								read[i].LED[ledCount].AttachedPort = j;
								ledCount++;
							}
						}

						// A Standard function with no ports selected is reported as Disabled. The
						// LED entries filled in above remain on the object.
						if (ports < 1) {
							read[i].FxxMode = FxxMode.Disabled;
							break;
						}

						read[i].ActiveLEDs   = ledCount;
						read[i].ActiveStates = states;

						// Four pages of three times each fill StateTimes 0 to 11, and every page
						// is read whatever the state count. The times come from bytes 2-7 of each
						// reply.
						for (int j=0; j<12; j+=3) {
							data = decoder.Settings.FXX_StateTimes(DataDir.Get, i, j / 3, new int[0]);
							if (data == null) return null;

							read[i].StateTimes[j + 0] = data[2] | data[3] << 8;
							read[i].StateTimes[j + 1] = data[4] | data[5] << 8;
							read[i].StateTimes[j + 2] = data[6] | data[7] << 8;
						}

						for (int j=0; j<ledCount; j++) {
							data = decoder.Settings.FXX_LED(DataDir.Get, i, j, 0, 0, 0);
							if (data == null) return null;

							// Bytes 1-4 form a 32-bit sequence word that gives each state two
							// bits. State k uses bits 2k and 2k+1, and bytes 5 and 6 are the off
							// and on PWM levels.
							uint sequence = data[1] | (uint) data[2] << 8 | (uint) data[3] << 16 | (uint) data[4] << 24;
							read[i].LED[j].PWM_Off = data[5];
							read[i].LED[j].PWM_On  = data[6];

							for (int k=0; k<states; k++) {
								read[i].LED[j].State[k].Sequence = (StateSequence) ((sequence >> k*2) & 0x03);
								// Each LED state copies its duration from the shared state time at
								// the same index.
								read[i].LED[j].State[k].Duration = read[i].StateTimes[k];
							}
						}

						break;

					case FxxMode.AUX:
						// In AUX mode bits 3-7 of the general word are the IO settings and the
						// whole extended word is the IO value.
						read[i].IOSettings = (byte) ((general >> 3) & 0x1F);
						read[i].IOValue    = extgen;
						break;
				}
			}

			return read;
		}

		private static CarData_Settings_PortMappingE[] Read_PortMappingE(Controller_DEC decoder)
		{
			// The extended ports are numbered 16 to 23. Each caption is read in two chunks.
			CarData_Settings_PortMappingE[] read = new CarData_Settings_PortMappingE[8];
			byte[] data;

			for (int i=0; i<8; i++) {
				read[i] = new CarData_Settings_PortMappingE() {
					PortNumber = i + 16,
					Caption    = "",
				};

			   	for (int j=0; j<2; j++) {
					data = decoder.Settings.Customization_PortsE(DataDir.Get, i, j);
					if (data == null) return null;
					// Unlike the other text pages, all eight reply bytes are text, for at most 16
					// characters.
					read[i].Caption += System.Text.Encoding.UTF8.GetString(data, 0, 8);
				}

				int nullIndex = read[i].Caption.IndexOf('\0');
				if (nullIndex > -1)
					read[i].Caption = read[i].Caption.Substring(0, nullIndex);
			}

			return read;
		}
		#endregion
		#region Write
		/// <summary>
		/// The cast must match the group, for example an array for PortMapping. A mismatched object
		/// throws InvalidCastException. An unhandled group returns false.
		/// </summary>
		public static bool Write(Controller_DEC decoder, CarSettings settings, Object writeData)
		{
			switch (settings) {
				case CarSettings.General:			return Write_General	   (decoder, (CarData_Settings_General)			   writeData);
				case CarSettings.PortMapping:		return Write_PortMapping   (decoder, (CarData_Settings_PortMapping[])	   writeData);
				case CarSettings.MotorCharacteristics:	return Write_MotorCharacteristics(decoder, (CarData_Settings_MotorCharacteristics) writeData);
				case CarSettings.MotorMapping:		return Write_MotorMapping  (decoder, (CarData_Settings_MotorMapping)	   writeData);
				case CarSettings.MotorProfile:		return Write_MotorProfile  (decoder, (CarData_Settings_MotorProfile)	   writeData);
				case CarSettings.ACC:				return Write_ACC		   (decoder, (CarData_Settings_ACC)				   writeData);
				case CarSettings.CarLights:			return Write_CarLights	   (decoder, (CarData_Settings_CarLight[])		   writeData);
				case CarSettings.FxxConfig:			return Write_FxxConfig	   (decoder, (CarData_Settings_FxxConfig[])		   writeData);
				case CarSettings.PortMappingE:		return Write_PortMappingE  (decoder, (CarData_Settings_PortMappingE[])	   writeData);
			}

			return false;
		}

		private static bool Write_General(Controller_DEC decoder, CarData_Settings_General writeData)
		{
			// Writes in this order: name, description, scale, LED mode, icon name, then the motor
			// and brake-light values. It stops at the first failed call, so the groups before that
			// call remain written.
			char[] paddedText = new char[64];
			// The name is copied into a zeroed 64-char buffer so that unused tail chunks are sent
			// as NULs. A name longer than 64 is cut to 64.
			System.Array.Copy(writeData.Name.ToArray(), paddedText, Math.Min(writeData.Name.Length, paddedText.Length));

		   	for (int i=0; i<8; i++) {
			   	char[] buffer = new char[8];
				System.Array.Copy(paddedText, i*8, buffer, 0, 8);

				if (decoder.Settings.Customization_Name(DataDir.Set, i, buffer) == null)
					return false;
			}

			
			// The description buffer is 128 characters, sent as sixteen 8-character chunks, and
			// longer text is cut to 128.
			paddedText = new char[128];
			System.Array.Copy(writeData.Description.ToArray(), paddedText, Math.Min(writeData.Description.Length, paddedText.Length));

		   	for (int i=0; i<16; i++) {
				char[] buffer = new char[8];
				System.Array.Copy(paddedText, i*8, buffer, 0, 8);

				if (decoder.Settings.Customization_Description(DataDir.Set, i, buffer) == null)
					return false;
			}


			if (decoder.Settings.DCC_Scale(DataDir.Set, writeData.Scale) == null)
				return false;


			if (decoder.Settings.HW_LEDMode(DataDir.Set, writeData.LEDMode) == null)
				return false;


			paddedText = new char[64];
			System.Array.Copy(writeData.IconName.ToArray(), paddedText, writeData.IconName.Length);

		   	for (int i=0; i<8; i++) {
			   	char[] buffer = new char[8];
				System.Array.Copy(paddedText, i*8, buffer, 0, 8);

				if (decoder.Settings.Customization_Icon(DataDir.Set, i, buffer) == null)
					return false;
			}


			// Reverse direction, brake-light threshold and delay are passed as separate values.
			// Read_General decodes them as one byte, one byte and a 16-bit pair.
			if (decoder.Settings.DCC_MotorGeneral(DataDir.Set, writeData.ReverseDir, writeData.BrakeLightThreshold, writeData.BrakeLightDelay) == null)
				return false;


			return true;
		}

		private static bool Write_PortMapping(Controller_DEC decoder, CarData_Settings_PortMapping[] writeData)
		{
			for (int iPort=0; iPort<16; iPort++) {
				// Each of the sixteen captions is padded or cut to 48 characters and sent as eight
				// 6-character chunks.
				char[] paddedText = new char[48];
				System.Array.Copy(writeData[iPort].Caption.ToArray(), paddedText, Math.Min(writeData[iPort].Caption.Length, paddedText.Length));

			   	for (int i=0; i<8; i++) {
					char[] buffer = new char[6];
					System.Array.Copy(paddedText, i*6, buffer, 0, 6);

					if (decoder.Settings.Customization_Ports(DataDir.Set, iPort, i, buffer) == null)
						return false;
				}
			}

			return true;
		}

		private static bool Write_MotorProfile(Controller_DEC decoder, CarData_Settings_MotorProfile writeData)
		{
			// One 8-byte buffer is reused. Each page overwrites all eight bytes before it is sent,
			// so no value from an earlier page is left in it.
			byte[] sendData = new byte[8];

			for (int i=0; i<28; i += 4) {
				for (int j=0; j<4; j++) {
					sendData[j * 2]     = Convert.ToByte((writeData.F[i+j].Speed >>     0) & 0xFF);
					// The high byte keeps seven bits of Speed and gets UserDefined in its top bit,
					// so speeds above 0x7FFF lose their upper bits. Speed 4660 with the flag set
					// goes out as 0x34, 0x92.
					sendData[j * 2 + 1] = Convert.ToByte((writeData.F[i+j].Speed >> 8) & 0x7F);

					sendData[j * 2 + 1] |= Convert.ToByte((writeData.F[i+j].UserDefined ? 1 : 0) << 7);
				}

				if (decoder.Settings.DCC_MotorProfile(DataDir.Set, MotorDir.Forwards, i / 4, sendData) == null)
					return false;

				for (int j=0; j<4; j++) {
					sendData[j * 2]     = Convert.ToByte((writeData.B[i+j].Speed >>     0) & 0xFF);
					sendData[j * 2 + 1] = Convert.ToByte((writeData.B[i+j].Speed >> 8) & 0x7F);

					sendData[j * 2 + 1] |= Convert.ToByte((writeData.B[i+j].UserDefined ? 1 : 0) << 7);
				}

				if (decoder.Settings.DCC_MotorProfile(DataDir.Set, MotorDir.Backwards, i / 4, sendData) == null)
					return false;
			}

			return true;
		}

		private static bool Write_MotorMapping(Controller_DEC decoder, CarData_Settings_MotorMapping writeData)
		{
			byte[] sendData = new byte[8];

			for (int i=0; i<32; i+= 8) {
				for (int j=0; j<8; j++) {
					int value = writeData.F[i+j];
					// A positive value v is stored as v + 4 and anything else as 0. For example,
					// 10 is sent as 14. Values above 251 make Convert.ToByte throw
					// OverflowException.
					sendData[j] = Convert.ToByte((value > 0) ? (value + 4) : 0);
				}

				if (decoder.Settings.DCC_MotorMapping(DataDir.Set, MotorDir.Forwards, i / 8, sendData) == null)
					return false;

				for (int j=0; j<8; j++) {
					int value = writeData.B[i+j];
					sendData[j] = Convert.ToByte((value > 0) ? (value + 4) : 0);
				}

				if (decoder.Settings.DCC_MotorMapping(DataDir.Set, MotorDir.Backwards, i / 8, sendData) == null)
					return false;
			}

			return true;
		}

		private static bool Write_MotorCharacteristics(Controller_DEC decoder, CarData_Settings_MotorCharacteristics writeData)
		{
			// The forward curve is written before the backward one, and a failed forward write
			// sends nothing for the backward direction.
			if (decoder.Settings.DCC_CurveGeneral(DataDir.Set, MotorDir.Forwards, writeData.AccelerationProfileF, writeData.BrakingProfileF, writeData.AccelerationTimeF, writeData.BrakingTimeF) == null)
				return false;

			if (decoder.Settings.DCC_CurveGeneral(DataDir.Set, MotorDir.Backwards, writeData.AccelerationProfileB, writeData.BrakingProfileB, writeData.AccelerationTimeB, writeData.BrakingTimeB) == null)
				return false;

			return true;
		}

		private static bool Write_ACC(Controller_DEC decoder, CarData_Settings_ACC writeData)
		{
			byte[] sendData = new byte[8];

			for (int i=0; i<7; i++) {
				int offset = i * 4;

				// The (byte) casts keep only the low eight bits in the default unchecked context.
				sendData[0] = (byte) writeData.Profile[offset + 0];
				sendData[1] = (byte) writeData.Profile[offset + 1];
				sendData[2] = (byte) writeData.Profile[offset + 2];
				sendData[3] = (byte) writeData.Profile[offset + 3];

				sendData[4] = (byte) writeData.SpeedDelta[offset + 0];
				sendData[5] = (byte) writeData.SpeedDelta[offset + 1];
				sendData[6] = (byte) writeData.SpeedDelta[offset + 2];
				sendData[7] = (byte) writeData.SpeedDelta[offset + 3];

				if (decoder.Settings.ACC_Config(DataDir.Set, i, sendData) == null)
					return false;
			}

			return true;
		}

		private static bool Write_CarLights(Controller_DEC decoder, CarData_Settings_CarLight[] writeData)
		{
			for (int i=0; i<7; i++) {
				// The LEDs with a port go first, in their order, so the decoder's slots
				// 0..ActiveLEDs-1 hold them wherever they sit on the page. A null port is sent as
				// 0. All four ports are sent even when fewer LEDs are active.
				CarData_Settings_CarLightLED[] led = writeData[i].LED.OrderBy(l => l.Port == null).ToArray();
				// Indexing led[0] to led[3] requires every light to have at least four LED
				// entries.
				int[] port = new int[] {
					led[0].Port ?? 0,
					led[1].Port ?? 0,
					led[2].Port ?? 0,
					led[3].Port ?? 0,
				};

				if (decoder.Settings.DCC_CarLightSetup(DataDir.Set, (CarLight) i, writeData[i].ActiveLEDs, 0, port) == null)
					return false;

				for (int j=0; j<writeData[i].ActiveLEDs; j++) {
					int[] updatelight = new int[] {
						led[j].PWM[0],
						led[j].PWM[1],
						led[j].PWM[2],
						led[j].PWM[3],
						led[j].Fade[0],
						led[j].Fade[1],
					};

					// Sends the LED's four PWM levels and its two fade times as separate arrays.
					// The LED index j is its position after the ordering above.
					if (decoder.Settings.DCC_CarLightConfig(DataDir.Set, (CarLight) i, j, new int[] { updatelight[0], updatelight[1], updatelight[2], updatelight[3] }, new int[] { updatelight[4], updatelight[5] }) == null)
						return false;
				}
			}


			return true;
		}

		private static bool Write_FxxConfig(Controller_DEC decoder, CarData_Settings_FxxConfig[] writeData)
		{
			byte[] recv;

			for (int i=0; i<24; i++) {
				// Each name is padded or cut to 36 characters and sent as six 6-character chunks,
				// before the mode data.
				char[] paddedText = new char[36];
				System.Array.Copy(writeData[i].Name.ToArray(), paddedText, Math.Min(writeData[i].Name.Length, paddedText.Length));

				for (int j=0; j<6; j++) {
					char[] buffer = new char[6];
					System.Array.Copy(paddedText, j*6, buffer, 0, 6);

					recv = decoder.Settings.Customization_FXX(DataDir.Set, i, j, buffer);
					if (recv == null) return false;
				}


				ushort general = 0;
				ushort extgen  = 0;
				switch (writeData[i].FxxMode) {
					case FxxMode.Disabled:
						// A disabled function is sent with both words zero.
						recv = decoder.Settings.FXX_General(DataDir.Set, i, 0, 0);
						if (recv == null)
							return false;
						break;

				   	case FxxMode.CarLight:
						general = (ushort)((ushort)writeData[i].FxxMode | ((ushort)writeData[i].LightFunction << 3));
						// Packs the same layout Read_FxxConfig decodes: auto-off divided by 10
						// goes in the low ten bits and the frequency times 10 in bits 10-15. The
						// frequency is truncated by the cast, so 2.57 is sent as 25.
						extgen  = (ushort)(writeData[i].LightAutoOff / 10 | ((ushort)(writeData[i].LightFrequency * 10) << 10));

						recv = decoder.Settings.FXX_General(DataDir.Set, i, general, extgen);
						if (recv == null)
							return false;
						break;

				   	case FxxMode.ACC:
						// ACC mode sends the general word 3 with an empty extended word.
						recv = decoder.Settings.FXX_General(DataDir.Set, i, 3, 0);
						if (recv == null)
							return false;
						break;

				   	case FxxMode.Standard:
						general = (ushort)((ushort)writeData[i].FxxMode | (ushort)(writeData[i].ActiveStates << 3));

						for (int j=0; j<writeData[i].ActiveLEDs; j++) {
							// AttachedPort.Value throws InvalidOperationException when the port is
							// null, so every active LED needs a port. Ports 0-15 set bits of the
							// extended word. A port p from 16 up sets bit p - 8 of the general
							// word, because the shift binds after the subtraction, so port 18 sets
							// bit 10.
							if (writeData[i].LED[j].AttachedPort.Value < 16)
								extgen |= (ushort) (1 << writeData[i].LED[j].AttachedPort.Value);
							else
								general |= (ushort) (1 << writeData[i].LED[j].AttachedPort.Value - 8);
						}

						recv = decoder.Settings.FXX_General(DataDir.Set, i, general, extgen);
						if (recv == null)
							return false;
						break;

				   	case FxxMode.AUX:
						general = (ushort)((ushort)writeData[i].FxxMode | ((ushort)(writeData[i].IOSettings & 0x1F) << 3));
						extgen  = writeData[i].IOValue;
						recv = decoder.Settings.FXX_General(DataDir.Set, i, general, extgen);
						if (recv == null)
							return false;
						break;
				}

				if (writeData[i].FxxMode == FxxMode.Standard) {
					// Twelve state times go out as four pages of three.
					for (int j=0; j<12; j+=3) {
						int[] stateset = new int[3];
						for (int k=0; k<3; k++)
							stateset[k] = writeData[i].StateTimes[j + k];

						recv = decoder.Settings.FXX_StateTimes(DataDir.Set, i, j / 3, stateset);
						if (recv == null)
							return false;
					}


					var leds = new CarData_Settings_FxxConfig_LED[writeData[i].ActiveLEDs];
					for (int j=0; j<writeData[i].ActiveLEDs; j++)
						leds[j] = writeData[i].LED[j].Clone();

					// The LEDs are written in ascending port order, the order the port mask gives
					// them back in when read.
					leds = leds.OrderBy(x => x.AttachedPort.Value).ToArray();

					// All eight LED slots are written. Slots past ActiveLEDs are cleared to zero
					// so that no earlier LED data is left on them.
					for (int j=0; j<8; j++) {
						if (j < writeData[i].ActiveLEDs) {
							uint sequence = 0;
							for (int k=0; k<12; k++)
								sequence |= (uint)leds[j].State[k].Sequence << k*2;

							recv = decoder.Settings.FXX_LED(DataDir.Set, i, j, sequence, leds[j].PWM_Off, leds[j].PWM_On);
						} else {
							recv = decoder.Settings.FXX_LED(DataDir.Set, i, j, 0, 0, 0);
						}

						if (recv == null)
							return false;
					}
				}
			}


			return true;
		}

		private static bool Write_PortMappingE(Controller_DEC decoder, CarData_Settings_PortMappingE[] writeData)
		{
			for (int iPort=0; iPort<8; iPort++) {
				// Each of the eight extended captions is padded or cut to 16 characters and sent
				// as two 8-character chunks.
				char[] paddedText = new char[16];
				System.Array.Copy(writeData[iPort].Caption.ToArray(), paddedText, Math.Min(writeData[iPort].Caption.Length, paddedText.Length));

			   	for (int i=0; i<2; i++) {
					char[] buffer = new char[8];
					System.Array.Copy(paddedText, i*8, buffer, 0, 8);

					if (decoder.Settings.Customization_PortsE(DataDir.Set, iPort, i, buffer) == null)
						return false;
				}
			}

			return true;
		}
		#endregion
		#region Compare
		/// <summary>
		/// The dynamic casts choose each type's Compare overload at run time from the objects'
		/// actual types, and arrays are passed as arrays. An unhandled group returns false.
		/// </summary>
		public static bool Compare(CarSettings settings, Object obj1, Object obj2)
		{
			switch (settings) {
				case CarSettings.General:			return CarData_Settings_General.Compare((dynamic) obj1, (dynamic) obj2);
				case CarSettings.PortMapping:		return CarData_Settings_PortMapping.Compare((dynamic) obj1, (dynamic) obj2);
				case CarSettings.MotorCharacteristics:	return CarData_Settings_MotorCharacteristics.Compare((dynamic) obj1, (dynamic) obj2);
				case CarSettings.MotorMapping:		return CarData_Settings_MotorMapping.Compare((dynamic) obj1, (dynamic) obj2);
				case CarSettings.MotorProfile:		return CarData_Settings_MotorProfile.Compare((dynamic) obj1, (dynamic) obj2);
				case CarSettings.ACC:				return CarData_Settings_ACC.Compare((dynamic) obj1, (dynamic) obj2);
				case CarSettings.CarLights:			return CarData_Settings_CarLight.Compare((dynamic) obj1, (dynamic) obj2);
				case CarSettings.FxxConfig:			return CarData_Settings_FxxConfig.Compare((dynamic) obj1, (dynamic) obj2);
				case CarSettings.PortMappingE:		return CarData_Settings_PortMappingE.Compare((dynamic) obj1, (dynamic) obj2);
			}

			return false;
		}
		#endregion
	}
}
