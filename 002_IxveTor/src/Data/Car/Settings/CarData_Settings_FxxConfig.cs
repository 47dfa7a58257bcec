/*
 * Holds one Fxx configuration record: a mode, mode-specific light, state-timing and I/O values,
 * and a set of LED entries. Reset fixes the array sizes at 12 state times and 8 LEDs, and Clone
 * copies both arrays deeply. The static Compare checks two arrays of these records pair by pair,
 * using each pair's mode to decide which fields matter.
 */
using System;
using System.Linq;
using System.Windows;

namespace IxveTor.Data.Car.Settings
{


    public class CarData_Settings_FxxConfig
    {
        public string Name { get; set; }
        public string Description { get; set; }

        public FxxMode FxxMode { get; set; }
        public LightFunction LightFunction { get; set; }
        public double LightFrequency { get; set; }
        public int LightAutoOff { get; set; }
        public int ActiveStates { get; set; }
        public int ActiveLEDs { get; set; }
        public CarData_Settings_FxxConfig_LED[] LED { get; set; }
        public int[] StateTimes { get; set; }
        public byte IOSettings { get; set; }
        public ushort IOValue { get; set; }


        public CarData_Settings_FxxConfig()
        {
            // Running Reset here means a new instance starts with non-null StateTimes and LED
            // arrays, which Clone needs.
            Reset();
        }
        public CarData_Settings_FxxConfig Clone()
        {
            return new CarData_Settings_FxxConfig()
            {
                Name = Name,
                Description = Description,
                FxxMode = FxxMode,
                LightFunction = LightFunction,
                LightFrequency = LightFrequency,
                LightAutoOff = LightAutoOff,
                ActiveStates = ActiveStates,
                ActiveLEDs = ActiveLEDs,
                StateTimes = (int[])StateTimes.Clone(),
                LED = LED.Select(led => led.Clone()).ToArray(),
                IOSettings = IOSettings,
                IOValue = IOValue
            };
        }
        public void Reset()
        {
            Name = String.Empty;
            Description = String.Empty;
            FxxMode = FxxMode.Disabled;
            LightFunction = LightFunction.Disabled;
            LightFrequency = 0;
            LightAutoOff = 0;
            ActiveStates = 0;
            ActiveLEDs = 0;
            StateTimes = new int[12];
            // Each LED slot gets its own object, so after a reset Compare and Clone find no null
            // entries.
            LED = new CarData_Settings_FxxConfig_LED[8];
            for (int i = 0; i < LED.Length; i++)
                LED[i] = new CarData_Settings_FxxConfig_LED();
            IOSettings = 0;
            IOValue = 0;
        }
        /// <summary>
        /// Returns true only when both arrays are non-null, have equal length and every pair at the
        /// same index matches; Description is never compared. Any exception is caught and reported
        /// as a mismatch, such as a null element or an ActiveLEDs count larger than the LED array.
        /// </summary>
        public static bool Compare(CarData_Settings_FxxConfig[] obj1, CarData_Settings_FxxConfig[] obj2)
        {
            try
            {
                if (obj1 == null || obj2 == null)
                    return false;
                if (obj1.Length != obj2.Length)
                    return false;
                for (int i = 0; i < obj1.Length; i++)
                {
                    if (!obj1[i].Name.Equals(obj2[i].Name))
                        return false;
                    if (!obj1[i].FxxMode.Equals(obj2[i].FxxMode))
                        return false;
                    // Disabled compares nothing beyond name and mode, and CarLight compares only
                    // its three light fields; both use continue, so their LED arrays are skipped.
                    // Standard, AUX and any other value break out of the switch and go on to the
                    // LED check.
                    switch (obj1[i].FxxMode)
                    {
                        case FxxMode.Disabled:
                            continue;
                        case FxxMode.CarLight:
                            if (!obj1[i].LightFunction.Equals(obj2[i].LightFunction))
                                return false;
                            if (!obj1[i].LightFrequency.Equals(obj2[i].LightFrequency))
                                return false;
                            if (!obj1[i].LightAutoOff.Equals(obj2[i].LightAutoOff))
                                return false;
                            continue;
                        case FxxMode.Standard:
                            if (!obj1[i].ActiveLEDs.Equals(obj2[i].ActiveLEDs))
                                return false;
                            if (!obj1[i].ActiveStates.Equals(obj2[i].ActiveStates))
                                return false;
                            // A null state-time array on either side counts as a mismatch instead
                            // of throwing inside SequenceEqual.
                            if (obj1[i].StateTimes == null || obj2[i].StateTimes == null)
                                return false;
                            if (!obj1[i].StateTimes.SequenceEqual(obj2[i].StateTimes))
                                return false;
                            break;
                        case FxxMode.AUX:
                            if (!obj1[i].IOSettings.Equals(obj2[i].IOSettings))
                                return false;
                            if (!obj1[i].IOValue.Equals(obj2[i].IOValue))
                                return false;
                            break;
                        default:
                            break;
                    }
                    if (obj1[i].LED == null || obj2[i].LED == null)
                        return false;
                    if (obj1[i].LED.Length != obj2[i].LED.Length)
                        return false;
                    // Only the first ActiveLEDs entries, as counted on obj1, are compared. This
                    // holds even in AUX mode, where ActiveLEDs itself was not compared. For
                    // example, ActiveLEDs 3 leaves LEDs 3 to 7 unchecked.
                    for (int j = 0; j < obj1[i].ActiveLEDs; j++)
                    {
                        if (obj1[i].LED[j] == null || obj2[i].LED[j] == null)
                            return false;
                        if (!obj1[i].LED[j].AttachedPort.Equals(obj2[i].LED[j].AttachedPort))
                            return false;
                        if (!obj1[i].LED[j].PWM_Off.Equals(obj2[i].LED[j].PWM_Off))
                            return false;
                        if (!obj1[i].LED[j].PWM_On.Equals(obj2[i].LED[j].PWM_On))
                            return false;
                        if (obj1[i].LED[j].State == null || obj2[i].LED[j].State == null)
                            return false;
                        if (obj1[i].LED[j].State.Length != obj2[i].LED[j].State.Length)
                            return false;
                        // Each state is compared by its Sequence value only.
                        for (int k = 0; k < obj1[i].LED[j].State.Length; k++)
                        {
                            if (!obj1[i].LED[j].State[k].Sequence.Equals(obj2[i].LED[j].State[k].Sequence))
                                return false;
                        }
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static string FileName { get; } = "CarSystem_Car_#.fxxconfig";
    }


}
