/*
 * Holds two 28-entry integer tables that are saved to their own per-car file, whose "#"
 * GetSettingsFilePath replaces with the car address. Reset fills the defaults, Clone copies both
 * arrays so the copy shares nothing with the original, and Compare tests the two tables element by
 * element.
 */
using System.Linq;
using System.Xml.Serialization;

namespace IxveTor.Data.Car.Settings
{
    public class CarData_Settings_ACC
    {
        public static string FileName { get; } = "CarSystem_Car_#.acc";
        public int[] Profile { get; set; }
        public int[] SpeedDelta { get; set; }

        public CarData_Settings_ACC()
        {
            Reset();
        }

        public void Reset()
        {
            Profile = new int[28];
            SpeedDelta = new int[] { 1, 1, 2, 2, 2, 3, 3, 3, 3, 4, 4, 4, 4, 4, 4, 4, 4, 5, 5, 5, 6, 6, 6, 6, 8, 8, 8, 8 };

            // Profile rises in steps of 5 from 20: index 0 gives 20, index 27 gives 20 + 27 * 5 =
            // 155.
            for (int i = 0; i < 28; i++)
                Profile[i] = 20 + (i * 5);
        }

        public CarData_Settings_ACC Clone()
        {
            return new CarData_Settings_ACC()
            {
                Profile = (int[])Profile.Clone(),
                SpeedDelta = (int[])SpeedDelta.Clone()
            };
        }

        public static bool Compare(CarData_Settings_ACC obj1, CarData_Settings_ACC obj2)
        {
            // Two null arguments also give false, so Compare(null, null) does not count as a
            // match.
            if (obj1 == null || obj2 == null)
                return false;

            if (obj1.Profile == null || obj2.Profile == null)
                return false;
            if (!obj1.Profile.SequenceEqual(obj2.Profile))
                return false;

            if (obj1.SpeedDelta == null || obj2.SpeedDelta == null)
                return false;
            if (!obj1.SpeedDelta.SequenceEqual(obj2.SpeedDelta))
                return false;

            return true;
        }
    }
}
