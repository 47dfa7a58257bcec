/*
 * Exercises DecoderSettings.Write, Read and Compare for a decoder on the RF port, one settings
 * group at a time, keyed by CarSettings. SyncedGroups maps each group to its object in a
 * CarData_Settings. One set of non-default values can then be written, read back, and compared
 * both with what was written and with fresh defaults. Further tests check how the decoder orders
 * function-key LEDs, cuts long texts, moves car-light LEDs into the first slots and keeps key
 * names through a save and reset.
 */
using System.Collections.Generic;
using IxveTor.Communication;
using IxveTor.Communication.Settings;
using IxveTor.Data.Car;
using IxveTor.Data.Car.Settings;
using Xunit;

namespace IxveTor.Tests
{
    public class DecoderSettingsTests
    {
        /// <summary>
        /// Each entry holds what the settings object's property returns for that group.
        /// DecoderSettings takes and returns them as object, so the tests below cast each read back
        /// to the group's array or class type.
        /// </summary>
        private static Dictionary<CarSettings, object> SyncedGroups(CarData_Settings settings)
        {
            // The groups DecoderSettingsSyncWizard reads and writes.
            return new Dictionary<CarSettings, object>()
            {
                { CarSettings.General, settings.General },
                { CarSettings.PortMapping, settings.PortMapping },
                { CarSettings.PortMappingE, settings.PortMappingE },
                { CarSettings.CarLights, settings.CarLights },
                { CarSettings.FxxConfig, settings.FxxConfig },
                { CarSettings.MotorCharacteristics, settings.MotorCharacteristics },
                { CarSettings.MotorMapping, settings.MotorMapping },
                { CarSettings.MotorProfile, settings.MotorProfile },
                { CarSettings.ACC, settings.ACC },
            };
        }

        [Fact]
        public void EverySyncedGroupIsWrittenAndReadBack()
        {
            using ConnectedMaster master = new ConnectedMaster();
            Controller_DEC decoder = master.AddDecoder(12);
            CarData_Settings settings = new CarData_Settings(true);
            // At least one value in every synced group differs from its default, so each group's
            // read-back can be told apart from a fresh CarData_Settings.
            settings.General.Name = "Unimog";
            settings.PortMapping[4].Caption = "Blinker links";
            settings.PortMappingE[6].Caption = "Kran";
            settings.CarLights[2].IsEnabled = true;
            settings.CarLights[2].ActiveLEDs = 2;
            settings.CarLights[2].LED[0].Port = 4;
            settings.CarLights[2].LED[1].Port = 18;
            // Light 2 has two LEDs with ports and ActiveLEDs of 2. LED 0 gets four PWM values and
            // LED 1 gets two fade values.
            settings.CarLights[2].LED[0].PWM = new[] { 1, 2, 3, 4 };
            settings.CarLights[2].LED[1].Fade = new[] { 100, 300 };
            CarData_Settings_FxxConfig beacon = settings.FxxConfig[0];
            beacon.Name = "Rundumleuchte";
            beacon.FxxMode = FxxMode.Standard;
            beacon.ActiveStates = 2;
            beacon.StateTimes[1] = 500;
            beacon.ActiveLEDs = 2;
            beacon.LED[0].AttachedPort = 3;
            beacon.LED[0].State[0].Sequence = StateSequence.On;
            beacon.LED[0].PWM_On = 200;
            beacon.LED[1].AttachedPort = 5;
            beacon.LED[1].State[1].Sequence = StateSequence.Rise;
            settings.FxxConfig[1].FxxMode = FxxMode.CarLight;
            settings.FxxConfig[1].LightFunction = LightFunction.IndLeft;
            settings.FxxConfig[1].LightFrequency = 2.5;
            settings.FxxConfig[1].LightAutoOff = 120;
            settings.FxxConfig[2].FxxMode = FxxMode.AUX;
            settings.FxxConfig[2].IOSettings = 5;
            settings.FxxConfig[2].IOValue = 1234;
            settings.MotorCharacteristics.AccelerationTimeF = 300;
            settings.MotorMapping.F[2] = 17;
            // Point 27 of the B profile is replaced by a new user-defined point rather than edited
            // in place.
            settings.MotorProfile.B[27] = new CarData_Settings_MotorConfig_SpeedProfileData() { UserDefined = true, Speed = 100 };
            settings.ACC.Profile[1] = 42;
            // A second, untouched settings object supplies the defaults that each read-back must
            // not equal.
            Dictionary<CarSettings, object> defaults = SyncedGroups(new CarData_Settings(true));

            foreach (KeyValuePair<CarSettings, object> group in SyncedGroups(settings))
            {
                // The group's name is the assertion message, so a failure names the group.
                Assert.True(DecoderSettings.Write(decoder, group.Key, group.Value), group.Key.ToString());
                object read = DecoderSettings.Read(decoder, group.Key);
                // The read must equal what was written. The next check must fail against the
                // defaults, which catches a Write that left a decoder still holding default
                // values.
                Assert.True(DecoderSettings.Compare(group.Key, group.Value, read), group.Key.ToString());
                Assert.False(DecoderSettings.Compare(group.Key, defaults[group.Key], read), group.Key.ToString());
            }
        }

        [Fact]
        public void FxxLEDsComeBackInPortOrderWithTheirBrightnessAlsoOnExtensionPorts()
        {
            using ConnectedMaster master = new ConnectedMaster();
            Controller_DEC decoder = master.AddDecoder(13);
            // Key 4 lists its LEDs as port 20 then port 3, with different brightness. A read that
            // reordered ports without their PWM_On values would fail the checks below.
            CarData_Settings_FxxConfig[] keys = new CarData_Settings(true).FxxConfig;
            keys[4].FxxMode = FxxMode.Standard;
            keys[4].ActiveStates = 1;
            keys[4].ActiveLEDs = 2;
            keys[4].LED[0].AttachedPort = 20;
            keys[4].LED[0].PWM_On = 200;
            keys[4].LED[1].AttachedPort = 3;
            keys[4].LED[1].PWM_On = 50;

            Assert.True(DecoderSettings.Write(decoder, CarSettings.FxxConfig, keys));
            CarData_Settings_FxxConfig read = ((CarData_Settings_FxxConfig[])DecoderSettings.Read(decoder, CarSettings.FxxConfig))[4];

            Assert.Equal(FxxMode.Standard, read.FxxMode);
            Assert.Equal(2, read.ActiveLEDs);
            // The read returns the LEDs sorted by port, each with its own brightness: port 3 first
            // with 50, then port 20 with 200.
            Assert.Equal(new int?[] { 3, 20 }, new[] { read.LED[0].AttachedPort, read.LED[1].AttachedPort });
            Assert.Equal(new[] { 50, 200 }, new[] { read.LED[0].PWM_On, read.LED[1].PWM_On });
        }

        [Fact]
        public void TextsLongerThanTheDecodersFieldsAreKeptToThem()
        {
            using ConnectedMaster master = new ConnectedMaster();
            Controller_DEC decoder = master.AddDecoder(14);
            CarData_Settings settings = new CarData_Settings(true);
            // The text is 100 'x' then 100 'y' characters. A cut at 128 keeps all the x's and 28
            // y's; every shorter cut here keeps only x's.
            string text = new string('x', 100) + new string('y', 100);
            settings.General.Name = settings.General.Description = text;
            settings.PortMapping[0].Caption = settings.PortMappingE[0].Caption = settings.FxxConfig[0].Name = text;

            foreach (CarSettings group in new[] { CarSettings.General, CarSettings.PortMapping, CarSettings.PortMappingE, CarSettings.FxxConfig })
                Assert.True(DecoderSettings.Write(decoder, group, SyncedGroups(settings)[group]), group.ToString());
            CarData_Settings_General general = (CarData_Settings_General)DecoderSettings.Read(decoder, CarSettings.General);

            // Each field comes back as the text's first characters up to its size: 64 for the
            // name, 128 for the description, 48 for a port caption, 16 for an extension-port
            // caption and 36 for a key name.
            Assert.Equal(text.Substring(0, 64), general.Name);
            Assert.Equal(text.Substring(0, 128), general.Description);
            Assert.Equal(text.Substring(0, 48), ((CarData_Settings_PortMapping[])DecoderSettings.Read(decoder, CarSettings.PortMapping))[0].Caption);
            Assert.Equal(text.Substring(0, 16), ((CarData_Settings_PortMappingE[])DecoderSettings.Read(decoder, CarSettings.PortMappingE))[0].Caption);
            Assert.Equal(text.Substring(0, 36), ((CarData_Settings_FxxConfig[])DecoderSettings.Read(decoder, CarSettings.FxxConfig))[0].Name);
        }

        [Fact]
        public void CarLightLEDsWithAPortAreWrittenAndReadBackAcrossAnEmptySlot()
        {
            using ConnectedMaster master = new ConnectedMaster();
            Controller_DEC decoder = master.AddDecoder(15);
            CarData_Settings_CarLight[] lights = new CarData_Settings(true).CarLights;
            // As the car lights page's Verify leaves them: ActiveLEDs counts the LEDs with a port.
            lights[0].IsEnabled = true;
            lights[0].ActiveLEDs = 1;
            // The one LED with a port sits in slot 1, leaving slot 0 empty.
            lights[0].LED[1].Port = 5;
            lights[0].LED[1].PWM = new[] { 10, 20, 30, 40 };

            Assert.True(DecoderSettings.Write(decoder, CarSettings.CarLights, lights));
            CarData_Settings_CarLight read = ((CarData_Settings_CarLight[])DecoderSettings.Read(decoder, CarSettings.CarLights))[0];

            // It reads back in slot 0 with its port and all four PWM values, so the empty slot
            // does not survive the round trip.
            Assert.Equal(5, read.LED[0].Port);
            Assert.Equal(new[] { 10, 20, 30, 40 }, read.LED[0].PWM);
        }

        [Fact]
        public void FunctionKeyNamesOutlastTheResetAfterTheSyncWizardsSave()
        {
            using ConnectedMaster master = new ConnectedMaster();
            Controller_DEC decoder = master.AddDecoder(16);
            CarData_Settings_FxxConfig[] keys = new CarData_Settings(true).FxxConfig;
            keys[7].Name = "Hupe";

            // DecoderSettingsSyncWizard writes the keys, saves the section that holds them, then
            // resets the decoder.
            Assert.True(DecoderSettings.Write(decoder, CarSettings.FxxConfig, keys));
            // Save names the FxxConfig section, and Reset follows it in the wizard's order. The
            // read after the reset therefore shows only what the decoder kept.
            decoder.Settings.Save(Controller_DEC_Settings.Settings.FxxConfig);
            Assert.True(decoder.General.Reset());

            Assert.Equal("Hupe", ((CarData_Settings_FxxConfig[])DecoderSettings.Read(decoder, CarSettings.FxxConfig))[7].Name);
        }
    }
}
