/*
 * Checks that cloning a car's light, function-key and motor-profile groups gives copies deep
 * enough that one changed nested value makes Compare report a difference from the car. Each edit
 * gets its own fresh set of clones, so every assertion tests one field alone.
 */
using System.Linq;
using IxveTor.Data.Car;
using IxveTor.Data.Car.Settings;
using Xunit;

namespace IxveTor.Tests
{
    public class CarSettingsTests
    {
        [Fact]
        public void EditsOnAPagesWorkingCopyArePending()
        {
            // The settings pages edit clones of the car's groups, and SavePending is
            // !Compare(clone, car): a clone sharing objects with the car would hide every edit.
            CarData_Settings car = new CarData_Settings(true);
            // Key 0 is put in Standard mode with one active LED before cloning, so the brightness
            // and sequence edits below land on a key in use and on its LED 0.
            car.FxxConfig[0].FxxMode = FxxMode.Standard;
            car.FxxConfig[0].ActiveLEDs = 1;

            // Only the copies are edited. If a copy shared its LED or PWM arrays with the car, the
            // car would change as well and Compare would return true.
            CarData_Settings_CarLight[] lights = car.CarLights.Select(light => light.Clone()).ToArray();
            lights[1].LED[2].PWM[1] = 9;
            CarData_Settings_CarLight[] ports = car.CarLights.Select(light => light.Clone()).ToArray();
            ports[3].LED[0].Port = 18;
            CarData_Settings_FxxConfig[] brightness = car.FxxConfig.Select(key => key.Clone()).ToArray();
            brightness[0].LED[0].PWM_On = 9;
            CarData_Settings_FxxConfig[] sequence = car.FxxConfig.Select(key => key.Clone()).ToArray();
            sequence[0].LED[0].State[1].Sequence = StateSequence.Rise;
            CarData_Settings_MotorProfile profile = car.MotorProfile.Clone();
            profile.F[3].Speed = 9;

            // Each Compare gets one copy with a single changed field, so a Compare that skipped
            // that field's kind of value would fail here.
            Assert.False(CarData_Settings_CarLight.Compare(lights, car.CarLights));
            Assert.False(CarData_Settings_CarLight.Compare(ports, car.CarLights));
            Assert.False(CarData_Settings_FxxConfig.Compare(brightness, car.FxxConfig));
            Assert.False(CarData_Settings_FxxConfig.Compare(sequence, car.FxxConfig));
            Assert.False(CarData_Settings_MotorProfile.Compare(profile, car.MotorProfile));
        }
    }
}
