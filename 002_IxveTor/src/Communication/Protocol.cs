/*
 * Holds the numeric constants of the serial protocol: timeout values, command-group numbers with
 * their shifted masks, and the command codes of each group, split by target (RF, MCU, DEC, AUX)
 * where the targets differ. Each command class pairs its codes with a nested Timeouts class whose
 * fields reuse the codes' names. Those fields take their values from the shared Protocol.Timeouts
 * table, so editing one table entry retimes every command mapped to it. Codes restart at 0x00 in
 * each class and overlap across classes; only the class they are read from tells them apart.
 */
namespace IxveTor.Communication
{
    public class Protocol
    {
        /// <summary>
        /// Shared timeout table that the per-command Timeouts classes copy during their own static
        /// initialization. Several entries hold the same value (T0R0, T10R3, T20R3 and T200R3 are
        /// all 1000), so commands mapped to different entries can still wait equally long.
        /// </summary>
        public class Timeouts
        {
            public static readonly int T0R0 = 1000;
            public static readonly int T10R3 = 1000;
            public static readonly int T20R3 = 1000;
            public static readonly int T200R3 = 1000;
            /// <summary>
            /// T500R3 is the first entry above 1000, at 1500, and T1000R3 doubles it to 3000.
            /// </summary>
            public static readonly int T500R3 = 1500;
            public static readonly int T1000R3 = 3000;
            /// <summary>
            /// T4000R0 and T8000R0 both hold 4000.
            /// </summary>
            public static readonly int T4000R0 = 4000;
            public static readonly int T8000R0 = 4000;
            /// <summary>
            /// The largest value, 15000, used by the whole-memory erase and copy commands in
            /// Programming and by the DEC ACC control command.
            /// </summary>
            public static readonly int T5000R3 = 15000;
            
        }

        public class CommandGroups
        {
            /// <summary>
            /// Shifting by 12 puts a group number in the top four bits of a ushort, so a group
            /// value must stay at or below 0x0F to fit.
            /// </summary>
            public static readonly byte GroupShift = 12;

            /// <summary>
            /// Group numbers run from 0x00 to 0x05 without gaps.
            /// </summary>
            public static readonly byte General = 0x00;
            public static readonly byte Diagnostics = 0x01;
            public static readonly byte Programming = 0x02;
            public static readonly byte Settings = 0x03;
            public static readonly byte Control = 0x04;
            public static readonly byte Events = 0x05;

            /// <summary>
            /// General is 0x00, so its mask is 0x0000. The mask names follow their own scheme:
            /// Status_Mask is built from Diagnostics, DCCSettings_Mask from Settings,
            /// HWSettings_Mask from Control and DCCCommands_Mask from Events.
            /// </summary>
            public static readonly ushort General_Mask = (ushort)(General << GroupShift);
            public static readonly ushort Status_Mask = (ushort)(Diagnostics << GroupShift);
            public static readonly ushort Programming_Mask = (ushort)(Programming << GroupShift);
            public static readonly ushort DCCSettings_Mask = (ushort)(Settings << GroupShift);
            /// <summary>
            /// Control 0x04 shifted by 12 gives 0x4000, and Events 0x05 in the next line gives
            /// 0x5000.
            /// </summary>
            public static readonly ushort HWSettings_Mask = (ushort)(Control << GroupShift);
            public static readonly ushort DCCCommands_Mask = (ushort)(Events << GroupShift);
        }

        /// <summary>
        /// General command codes run from 0x00 to 0x06.
        /// </summary>
        public class General
        {
            public static readonly byte StartProgram = 0x00;
            public static readonly byte StartBootloader = 0x01;
            public static readonly byte Reset = 0x02;
            public static readonly byte Identify = 0x03;
            public static readonly byte GetUniqueID = 0x04;
            public static readonly byte GetVersion = 0x05;
            public static readonly byte GetOPState = 0x06;

            /// <summary>
            /// StartProgram, StartBootloader and Reset take the T8000R0 value, 4000, while the
            /// query commands use T20R3, 1000.
            /// </summary>
            public class Timeouts
            {
                public static readonly int StartProgram = Protocol.Timeouts.T8000R0;
                public static readonly int StartBootloader = Protocol.Timeouts.T8000R0;
                public static readonly int Reset = Protocol.Timeouts.T8000R0;
                public static readonly int Identify = Protocol.Timeouts.T20R3;
                public static readonly int GetUniqueID = Protocol.Timeouts.T20R3;
                public static readonly int GetVersion = Protocol.Timeouts.T20R3;
                public static readonly int GetOPState = Protocol.Timeouts.T20R3;

            }
        }

        /// <summary>
        /// Two read commands at 0x00 and 0x01, both timed by T20R3.
        /// </summary>
        public class Diagnostics
        {
            public static readonly byte GetCPUTemp = 0x00;
            public static readonly byte GetPowerInfo = 0x01;

            public class Timeouts
            {
                public static readonly int GetCPUTemp = Protocol.Timeouts.T20R3;
                public static readonly int GetPowerInfo = Protocol.Timeouts.T20R3;
            }
        }

        /// <summary>
        /// Ten codes from 0x00 to 0x09. App and Boot variants mirror each other for erase, word
        /// write and checksum, and only the Boot side has a copy step.
        /// </summary>
        public class Programming
        {
            public static readonly byte Init = 0x00;
            public static readonly byte DeInit = 0x01;
            public static readonly byte AppEraseMemory = 0x02;
            public static readonly byte AppErasePage = 0x03;
            public static readonly byte AppWriteWord = 0x04;
            public static readonly byte AppGetChecksum = 0x05;
            public static readonly byte BootEraseMemory = 0x06;
            public static readonly byte BootWriteWord = 0x07;
            public static readonly byte BootGetChecksum = 0x08;
            public static readonly byte BootCopyToStartLoc = 0x09;

            public class Timeouts
            {
                public static readonly int Init = Protocol.Timeouts.T20R3;
                public static readonly int DeInit = Protocol.Timeouts.T20R3;
                /// <summary>
                /// A whole-memory erase uses T5000R3 (15000), ten times the single-page erase below
                /// at T500R3 (1500).
                /// </summary>
                public static readonly int AppEraseMemory = Protocol.Timeouts.T5000R3;
                public static readonly int AppErasePage = Protocol.Timeouts.T500R3;
                public static readonly int AppWriteWord = Protocol.Timeouts.T20R3;        
                /// <summary>
                /// Checksum reads take T1000R3, 3000, while word writes use the short T20R3.
                /// </summary>
                public static readonly int AppGetChecksum = Protocol.Timeouts.T1000R3;
                public static readonly int BootEraseMemory = Protocol.Timeouts.T5000R3;
                public static readonly int BootWriteWord = Protocol.Timeouts.T20R3;
                public static readonly int BootGetChecksum = Protocol.Timeouts.T1000R3;
                public static readonly int BootCopyToStartLoc = Protocol.Timeouts.T5000R3;
            }
        }

        /// <summary>
        /// Load, Save and Reset are shared by every target at 0x00 to 0x02, and each target's own
        /// setting codes begin at 0x03 right after them.
        /// </summary>
        public class Settings
        {
            public static readonly byte Load = 0x00;
            public static readonly byte Save = 0x01;
            public static readonly byte Reset = 0x02;

            /// <summary>
            /// Each target repeats Load, Save and Reset in its own Timeouts, all at T1000R3,
            /// because the shared codes have no timeouts of their own.
            /// </summary>
            public class RF
            {
                public static readonly byte HSI_Mapping = 0x03;
                public static readonly byte HSI_Mode = 0x04;
                public class Timeouts
                {
                    public static readonly int Load = Protocol.Timeouts.T1000R3;
                    public static readonly int Save = Protocol.Timeouts.T1000R3;
                    public static readonly int Reset = Protocol.Timeouts.T1000R3;
                    public static readonly int HSI_Mapping = Protocol.Timeouts.T20R3;
                    public static readonly int HSI_Mode = Protocol.Timeouts.T20R3;
                }
            }

            /// <summary>
            /// MCU adds no setting codes beyond the shared three; it only gives their timeouts.
            /// </summary>
            public class MCU
            {
                public class Timeouts
                {
                    public static readonly int Load = Protocol.Timeouts.T1000R3;
                    public static readonly int Save = Protocol.Timeouts.T1000R3;
                    public static readonly int Reset = Protocol.Timeouts.T1000R3;
                }
            }

            public class DEC
            {
                /// <summary>
                /// DEC setting codes run from 0x03 to 0x15 without gaps. Their order is not grouped
                /// by name prefix; for example, DCC_MotorProfile at 0x12 comes after the
                /// Customization codes.
                /// </summary>
                public static readonly byte DCC_Address = 0x03;
                public static readonly byte DCC_MotorGeneral = 0x04;
                public static readonly byte DCC_MotorMapping = 0x05;
                public static readonly byte DCC_CurveGeneral = 0x06;
                public static readonly byte DCC_CarLightSetup = 0x07;
                public static readonly byte DCC_CarLightConfig = 0x08;
                public static readonly byte FXX_General = 0x09;
                public static readonly byte FXX_StateTimes = 0x0A;
                public static readonly byte FXX_LED = 0x0B;
                public static readonly byte Customization_Name = 0x0C;
                public static readonly byte Customization_PortsE = 0x0D;
                public static readonly byte Customization_Description = 0x0E;
                public static readonly byte Customization_Ports = 0x0F;
                public static readonly byte Customization_Icon = 0x10;
                public static readonly byte Customization_FXX = 0x11;
                public static readonly byte DCC_MotorProfile = 0x12;
                public static readonly byte HW_LEDMode = 0x13;
                public static readonly byte DCC_Scale = 0x14;
                public static readonly byte ACC_Config = 0x15;

                public class Timeouts
                {
                    public static readonly int Load = Protocol.Timeouts.T1000R3;
                    public static readonly int Save = Protocol.Timeouts.T1000R3;
                    public static readonly int Reset = Protocol.Timeouts.T1000R3;

                    /// <summary>
                    /// Every DEC setting code, as distinct from Load, Save and Reset, uses T20R3,
                    /// 1000.
                    /// </summary>
                    public static readonly int DCC_Address = Protocol.Timeouts.T20R3;
                    public static readonly int DCC_MotorGeneral = Protocol.Timeouts.T20R3;
                    public static readonly int DCC_MotorMapping = Protocol.Timeouts.T20R3;
                    public static readonly int DCC_CurveGeneral = Protocol.Timeouts.T20R3;
                    public static readonly int DCC_CarLightSetup = Protocol.Timeouts.T20R3;
                    public static readonly int DCC_CarLightConfig = Protocol.Timeouts.T20R3;
                    public static readonly int FXX_General = Protocol.Timeouts.T20R3;
                    public static readonly int FXX_StateTimes = Protocol.Timeouts.T20R3;
                    public static readonly int FXX_LED = Protocol.Timeouts.T20R3;
                    public static readonly int Customization_Name = Protocol.Timeouts.T20R3;
                    public static readonly int Customization_PortsE = Protocol.Timeouts.T20R3;
                    public static readonly int Customization_Description = Protocol.Timeouts.T20R3;
                    public static readonly int Customization_Ports = Protocol.Timeouts.T20R3;
                    public static readonly int Customization_Icon = Protocol.Timeouts.T20R3;
                    public static readonly int Customization_FXX = Protocol.Timeouts.T20R3;
                    public static readonly int DCC_MotorProfile = Protocol.Timeouts.T20R3;
                    public static readonly int HW_LEDMode = Protocol.Timeouts.T20R3;
                    public static readonly int DCC_Scale = Protocol.Timeouts.T20R3;
                    public static readonly int ACC_Config = Protocol.Timeouts.T20R3;
                }
            }

            public class AUX
            {
                /// <summary>
                /// Servo setting codes run from 0x03 to 0x07, after the shared three.
                /// </summary>
                public static readonly byte Servo_General = 0x03;
                public static readonly byte Servo_Positions = 0x04;
                public static readonly byte Servo_BounceAngle = 0x05;
                public static readonly byte Servo_BounceDuration = 0x06;
                public static readonly byte Servo_Name = 0x07;

                public class Timeouts
                {
                    public static readonly int Load = Protocol.Timeouts.T1000R3;
                    public static readonly int Save = Protocol.Timeouts.T1000R3;
                    public static readonly int Reset = Protocol.Timeouts.T1000R3;
                    public static readonly int Servo_General = Protocol.Timeouts.T20R3;
                    public static readonly int Servo_Positions = Protocol.Timeouts.T20R3;
                    public static readonly int Servo_BounceAngle = Protocol.Timeouts.T20R3;
                    public static readonly int Servo_BounceDuration = Protocol.Timeouts.T20R3;
                    public static readonly int Servo_Name = Protocol.Timeouts.T20R3;
                }
            }



        }

        /// <summary>
        /// Command codes per target. RF and MCU share the garage codes 0x00 to 0x08 under matching
        /// names and differ from 0x09 on.
        /// </summary>
        public class Control
        {
            public class RF
            {
                public static readonly byte Garage_AddCar = 0x00;
                public static readonly byte Garage_RemoveCar = 0x01;
                public static readonly byte Garage_NumCars = 0x02;
                public static readonly byte Garage_Reset = 0x03;

                public static readonly byte Garage_IndexOf = 0x04;
                public static readonly byte Garage_AddressOf = 0x05;
                public static readonly byte Garage_Car_DCCOverride = 0x06;
                public static readonly byte Garage_Car_UpdateState = 0x07;
                public static readonly byte Garage_Car_DCC = 0x08;
                /// <summary>
                /// From 0x09 on, RF has supervisor state and data, then board LEDs and two EXP
                /// codes, up to 0x0D.
                /// </summary>
                public static readonly byte Garage_SupervisorState = 0x09;
                public static readonly byte Garage_SupervisorData = 0x0A;

                public static readonly byte BoardLEDs = 0x0B;

                public static readonly byte EXPSupply = 0x0C;
                public static readonly byte EXPConnection = 0x0D;

                /// <summary>
                /// Every RF control command is timed by T10R3, 1000.
                /// </summary>
                public class Timeouts
                {
                    public static readonly int Garage_AddCar = Protocol.Timeouts.T10R3;
                    public static readonly int Garage_RemoveCar = Protocol.Timeouts.T10R3;
                    public static readonly int Garage_NumCars = Protocol.Timeouts.T10R3;
                    public static readonly int Garage_Reset = Protocol.Timeouts.T10R3;
                    public static readonly int Garage_IndexOf = Protocol.Timeouts.T10R3;
                    public static readonly int Garage_AddressOf = Protocol.Timeouts.T10R3;
                    public static readonly int Garage_Car_DCCOverride = Protocol.Timeouts.T10R3;
                    public static readonly int Garage_Car_UpdateState = Protocol.Timeouts.T10R3;
                    public static readonly int Garage_Car_DCC = Protocol.Timeouts.T10R3;
                    public static readonly int Garage_SupervisorState = Protocol.Timeouts.T10R3;
                    public static readonly int Garage_SupervisorData = Protocol.Timeouts.T10R3;
                    public static readonly int BoardLEDs = Protocol.Timeouts.T10R3;
                    public static readonly int EXPSupply = Protocol.Timeouts.T10R3;
                    public static readonly int EXPConnection = Protocol.Timeouts.T10R3;
                }
            }

            public class MCU
            {
                public static readonly byte Garage_AddCar = 0x00;
                public static readonly byte Garage_RemoveCar = 0x01;
                public static readonly byte Garage_NumCars = 0x02;
                public static readonly byte Garage_Reset = 0x03;

                public static readonly byte Garage_IndexOf = 0x04;
                public static readonly byte Garage_AddressOf = 0x05;
                public static readonly byte Garage_Car_DCCOverride = 0x06;
                public static readonly byte Garage_Car_UpdateState = 0x07;
                public static readonly byte Garage_Car_DCC = 0x08;

                /// <summary>
                /// MCU's own codes 0x09 and 0x0A occupy the values that RF uses for its supervisor
                /// commands.
                /// </summary>
                public static readonly byte DCCInputs = 0x09;
                public static readonly byte DCCUpdateState = 0x0A;

                public class Timeouts
                {
                    /// <summary>
                    /// Every MCU control command also uses T10R3.
                    /// </summary>
                    public static readonly int Garage_AddCar = Protocol.Timeouts.T10R3;
                    public static readonly int Garage_RemoveCar = Protocol.Timeouts.T10R3;
                    public static readonly int Garage_NumCars = Protocol.Timeouts.T10R3;
                    public static readonly int Garage_Reset = Protocol.Timeouts.T10R3;
                    public static readonly int Garage_IndexOf = Protocol.Timeouts.T10R3;
                    public static readonly int Garage_AddressOf = Protocol.Timeouts.T10R3;
                    public static readonly int Garage_Car_DCCOverride = Protocol.Timeouts.T10R3;
                    public static readonly int Garage_Car_UpdateState = Protocol.Timeouts.T10R3;
                    public static readonly int Garage_Car_DCC = Protocol.Timeouts.T10R3;
                    public static readonly int DCCInputs = Protocol.Timeouts.T10R3;
                    public static readonly int DCCUpdateState = Protocol.Timeouts.T10R3;
                }
            }

            /// <summary>
            /// DEC control codes run from 0x00 to 0x02.
            /// </summary>
            public class DEC
            {
                public static readonly byte DCC = 0x00;
                public static readonly byte PortTest = 0x01;
                public static readonly byte ACC = 0x02;

                public class Timeouts
                {
                    public static readonly int DCC = Protocol.Timeouts.T20R3;
                    public static readonly int PortTest = Protocol.Timeouts.T20R3;
                    /// <summary>
                    /// ACC takes T5000R3, 15000, far above the other DEC control commands at 1000.
                    /// </summary>
                    public static readonly int ACC = Protocol.Timeouts.T5000R3;
                }
            }

            public class AUX
            {
                /// <summary>
                /// Two AUX servo test codes, both timed by T20R3.
                /// </summary>
                public static readonly byte ServoTestState = 0x00;
                public static readonly byte ServoTest = 0x01;

                public class Timeouts
                {
                    public static readonly int ServoTestState = Protocol.Timeouts.T20R3;
                    public static readonly int ServoTest = Protocol.Timeouts.T20R3;
                }
            }
        }

        /// <summary>
        /// Unlike the rest of Protocol these are const, so they can serve as switch case labels and
        /// are copied into calling code when it is compiled; the codes run from 0x00 to 0x03.
        /// </summary>
        public class Events
        {
            public const byte  Events_MasterRF_RefreshDCC_Done = 0x00;
            public const byte  Events_MasterRF_CarFound = 0x01;
            public const byte  Events_MasterRF_CarLost = 0x02;
            public const byte  Events_MasterMCU_DCCDataChanged = 0x03;
        }
    }
}
