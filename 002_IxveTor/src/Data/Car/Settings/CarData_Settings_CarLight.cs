/*
 * Holds one lighting group: an on/off flag, a count of adjustable LEDs and a fixed array of four
 * LED entries. StorageManager keeps seven of these per car in one JSON file. Clone gives a deep
 * copy, and the static Compare tests two such arrays for equal content.
 */
using System.Linq;
using System.Xml.Serialization;

namespace IxveTor.Data.Car.Settings
{
    public class CarData_Settings_CarLight
    {
        public static string FileName { get; } = "CarSystem_Car_#.carlights";

        /// <summary>
        /// Die Beleuchtung ist grundsätzlich aktiv oder nicht
        /// </summary>
        public bool IsEnabled { get; set; }
        /// <summary>
        /// Definiert, wie viele LED's einstellbar sein sollen
        /// </summary>
        public int ActiveLEDs { get; set; }
        /// <summary>
        /// Array mit allen LED's
        /// </summary>
        public CarData_Settings_CarLightLED[] LED { get; set; }

        public CarData_Settings_CarLight()
        {
            IsEnabled = false;
            ActiveLEDs = 0;
            // The array starts with four non-null entries whatever ActiveLEDs is, and ActiveLEDs
            // starts at 0.
            LED = new CarData_Settings_CarLightLED[4];

            for (int i = 0; i < 4; i++)
                LED[i] = new CarData_Settings_CarLightLED();
        }

        public CarData_Settings_CarLight Clone()
        {
            // Each LED is copied through its own Clone, so the copy gets new PWM and Fade arrays
            // and changing them leaves this instance untouched.
            return new CarData_Settings_CarLight()
            {
                IsEnabled = IsEnabled,
                ActiveLEDs = ActiveLEDs,
                LED = LED.Select(led => led.Clone()).ToArray()
            };
        }

        /// <summary>
        /// Compares the arrays element by element, including every LED's Port, PWM and Fade values.
        /// A null anywhere makes the result false, and the catch also turns a null element of the
        /// array into false.
        /// </summary>
        public static bool Compare(CarData_Settings_CarLight[] obj1, CarData_Settings_CarLight[] obj2)
        {
            // Groups are matched by index, so the same groups in a different order count as
            // different.
            try
            {
                if (obj1 == null || obj2 == null)
                    return false;

                if (obj1.Length != obj2.Length)
                    return false;

                for (int i = 0; i < obj1.Length; i++)
                {
                    // A group whose IsEnabled is false is still compared field by field, its LEDs
                    // included.
                    if (!obj1[i].IsEnabled.Equals(obj2[i].IsEnabled)) 
                        return false;
                    
                    if (!obj1[i].ActiveLEDs.Equals(obj2[i].ActiveLEDs))
                        return false;

                    if (obj1[i].LED == null || obj2[i].LED == null) 
                        return false;
                    
                    if (obj1[i].LED.Length != obj2[i].LED.Length)
                        return false;

                    // Every LED entry is compared, including those at or beyond ActiveLEDs: with
                    // ActiveLEDs 2, a difference in LED[3] still gives false.
                    for (int y = 0; y < obj1[i].LED.Length; y++)
                    {
                        if (obj1[i].LED[y] == null || obj2[i].LED[y] == null)
                            return false;

                        // Port is an int?, so two null ports are equal, while null against 0 is
                        // not.
                        if (!obj1[i].LED[y].Port.Equals(obj2[i].LED[y].Port))
                            return false;

                        if (obj1[i].LED[y].PWM == null || obj2[i].LED[y].PWM == null)
                            return false;

                        if (obj1[i].LED[y].Fade == null || obj2[i].LED[y].Fade == null)
                            return false;

                        if (obj1[i].LED[y].PWM.Length != obj2[i].LED[y].PWM.Length)
                            return false;

                        if (obj1[i].LED[y].Fade.Length != obj2[i].LED[y].Fade.Length)
                            return false;

                        if (!obj1[i].LED[y].PWM.SequenceEqual(obj2[i].LED[y].PWM))
                            return false;

                        if (!obj1[i].LED[y].Fade.SequenceEqual(obj2[i].LED[y].Fade))
                            return false;
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
