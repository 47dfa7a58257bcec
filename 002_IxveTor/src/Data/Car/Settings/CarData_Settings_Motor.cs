/*
 * Holds a car's motor settings in four independent records: a speed profile with F and B arrays of
 * 28 steps, acceleration and braking characteristics, and a 32-entry mapping table. Each record
 * follows the same pattern. The constructor calls Reset for defaults, Clone makes an independent
 * copy, and a static Compare returns false for a null or differing field. The profile can also
 * turn its stored speeds into rounded whole numbers.
 */
using System;
using System.Linq;

namespace IxveTor.Data.Car.Settings
{


    public class CarData_Settings_MotorConfig_SpeedProfileData
    {
        public bool UserDefined { get; set; }
        public int Speed { get; set; } = 1;

        /// <summary>
        /// The constructor and Reset agree, so a new step is not user-defined and has Speed 1.
        /// </summary>
        public CarData_Settings_MotorConfig_SpeedProfileData()
        {
            Reset();
        }
        public void Reset()
        {
            UserDefined = false;
            Speed = 1;
        }
        public CarData_Settings_MotorConfig_SpeedProfileData Clone()
        {
            return new CarData_Settings_MotorConfig_SpeedProfileData()
            {
                UserDefined = UserDefined,
                Speed = Speed
            };
        }
    }

    public class CarData_Settings_MotorProfile
    {
        /// <summary>
        /// SyncState is held on the instance, but Reset, Clone and Compare never touch it.
        /// </summary>
        public SyncState SyncState { get; set; }
        public CarData_Settings_MotorConfig_SpeedProfileData[] F { get; set; }
        public CarData_Settings_MotorConfig_SpeedProfileData[] B { get; set; }

        public CarData_Settings_MotorProfile()
        {
            Reset();
        }
        public void Reset()
        {
            // Both arrays get 28 distinct step objects; if one object were shared, an edit to one
            // step would change every step.
            F = new CarData_Settings_MotorConfig_SpeedProfileData[28];
            for (int i = 0; i < F.Length; i++)
                F[i] = new CarData_Settings_MotorConfig_SpeedProfileData();
            B = new CarData_Settings_MotorConfig_SpeedProfileData[28];
            for (int i = 0; i < B.Length; i++)
                B[i] = new CarData_Settings_MotorConfig_SpeedProfileData();
        }
        /// <summary>
        /// The arrays and their step objects are copied, so the clone shares no step with the
        /// source.
        /// </summary>
        public CarData_Settings_MotorProfile Clone()
        {
            // Only F and B are copied, so SyncState stays at its default on the new instance.
            return new CarData_Settings_MotorProfile()
            {
                F = F.Select(step => step.Clone()).ToArray(),
                B = B.Select(step => step.Clone()).ToArray()
            };
        }
        /// <summary>
        /// Steps are matched by index on UserDefined and Speed, so the same speeds in a different
        /// order count as different. A null step object throws.
        /// </summary>
        public static bool Compare(CarData_Settings_MotorProfile obj1, CarData_Settings_MotorProfile obj2)
        {
            if (obj1 == null || obj2 == null)
                return false;
            if (obj1.F == null || obj2.F == null)
                return false;
            if (obj1.B == null || obj2.B == null)
                return false;
            if (obj1.F.Length != obj2.F.Length)
                return false;
            if (obj1.B.Length != obj2.B.Length)
                return false;
            for (int i = 0; i < obj1.F.Length; i++)
            {
                if (obj1.F[i].UserDefined != obj2.F[i].UserDefined)
                    return false;
                if (obj1.F[i].Speed != obj2.F[i].Speed)
                    return false;
            }
            for (int i = 0; i < obj1.B.Length; i++)
            {
                if (obj1.B[i].UserDefined != obj2.B[i].UserDefined)
                    return false;
                if (obj1.B[i].Speed != obj2.B[i].Speed)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Each side is converted only when its array exists and its last step has a Speed of at
        /// least 10; otherwise that side is null. The result has 29 entries: a leading 0, then
        /// round(Speed × 86 × 3.6 / 1000) for each of the 28 steps. A Speed of 500 gives 154.8,
        /// which rounds to 155. Item1 holds F and Item2 holds B.
        /// </summary>
        public Tuple<int[], int[]> CalculateRealWorldSpeed()
        {
            int[] F_speed, B_speed;
            if (B == null || B.Last().Speed < 10)
                B_speed = null;
            else
            {
                B_speed = new int[29];
                B_speed[0] = 0;
                for (int i = 0; i < 28; i++)
                    B_speed[i + 1] = (int)Math.Round(((B[i].Speed * 86.0 * 3.6) / 1000.0), 0);
            }
            if (F == null || F.Last().Speed < 10)
                F_speed = null;
            else
            {
                F_speed = new int[29];
                F_speed[0] = 0;
                for (int i = 0; i < 28; i++)
                    F_speed[i + 1] = (int)Math.Round(((F[i].Speed * 86.0 * 3.6) / 1000.0), 0);
            }
            return Tuple.Create(F_speed, B_speed);
        }

        public static string FileName { get; } = "CarSystem_Car_#.motorprofile";
    }

    /// <summary>
    /// Eight integers, each with an F and a B variant, all reset to 0 and compared field by field.
    /// </summary>
    public class CarData_Settings_MotorCharacteristics
    {
        public int AccelerationProfileF { get; set; }
        public int AccelerationProfileB { get; set; }
        public int BrakingProfileF { get; set; }
        public int BrakingProfileB { get; set; }
        public int AccelerationTimeF { get; set; }
        public int AccelerationTimeB { get; set; }
        public int BrakingTimeF { get; set; }
        public int BrakingTimeB { get; set; }

        public CarData_Settings_MotorCharacteristics()
        {
            Reset();
        }
        public void Reset()
        {
            AccelerationProfileF = 0;
            AccelerationProfileB = 0;
            BrakingProfileF = 0;
            BrakingProfileB = 0;
            AccelerationTimeF = 0;
            AccelerationTimeB = 0;
            BrakingTimeF = 0;
            BrakingTimeB = 0;
        }
        public CarData_Settings_MotorCharacteristics Clone()
        {
            return new CarData_Settings_MotorCharacteristics()
            {
                AccelerationProfileF = AccelerationProfileF,
                AccelerationProfileB = AccelerationProfileB,
                BrakingProfileF = BrakingProfileF,
                BrakingProfileB = BrakingProfileB,
                AccelerationTimeF = AccelerationTimeF,
                AccelerationTimeB = AccelerationTimeB,
                BrakingTimeF = BrakingTimeF,
                BrakingTimeB = BrakingTimeB
            };
        }
        public static bool Compare(CarData_Settings_MotorCharacteristics obj1, CarData_Settings_MotorCharacteristics obj2)
        {
            if (obj1 == null || obj2 == null)
                return false;
            if (!obj1.AccelerationProfileF.Equals(obj2.AccelerationProfileF))
                return false;
            if (!obj1.AccelerationProfileB.Equals(obj2.AccelerationProfileB))
                return false;
            if (!obj1.BrakingProfileF.Equals(obj2.BrakingProfileF))
                return false;
            if (!obj1.BrakingProfileB.Equals(obj2.BrakingProfileB))
                return false;
            if (!obj1.AccelerationTimeF.Equals(obj2.AccelerationTimeF))
                return false;
            if (!obj1.AccelerationTimeB.Equals(obj2.AccelerationTimeB))
                return false;
            if (!obj1.BrakingTimeF.Equals(obj2.BrakingTimeF))
                return false;
            if (!obj1.BrakingTimeB.Equals(obj2.BrakingTimeB))
                return false;
            return true;
        }

        public static string FileName { get; } = "CarSystem_Car_#.motorcharacteristics";
    }

    public class CarData_Settings_MotorMapping
    {
        public SyncState SyncState { get; set; }
        public int[] F { get; set; }
        public int[] B { get; set; }
        /// <summary>
        /// Being static, this 49-entry array is shared by every instance; readonly guards only the
        /// reference, so a changed element would show everywhere.
        /// </summary>
        public static readonly string[] Voltages = new string[]
        {
            "0.00V", "0.48V", "0.56V", "0.64V", "0.72V", "0.80V", "0.88V", "0.96V", "1.04V", "1.12V", "1.20V", "1.29V", "1.37V", "1.45V", "1.53V", "1.61V", "1.69V", "1.77V", "1.85V", "1.93V", "2.01V", "2.09V", "2.17V", "2.25V", "2.33V", "2.41V", "2.49V", "2.57V", "2.65V", "2.73V", "2.81V", "2.89V", "2.97V", "3.05V", "3.13V", "3.21V", "3.29V", "3.37V", "3.45V", "3.53V", "3.61V", "3.69V", "3.77V", "3.86V", "3.94V", "4.02V", "4.10V", "4.18V", "4.26V"
        };

        public CarData_Settings_MotorMapping()
        {
            Reset();
        }

        public void Reset()
        {
            // Both arrays start as the identity 0, 1, ..., 31, so each entry holds its own index
            // until edited.
            F = new int[32];
            B = new int[32];
            for (int i = 0; i < F.Length; i++)
                F[i] = B[i] = i;
        }
        public CarData_Settings_MotorMapping Clone()
        {
            // A missing array on the source is repaired before copying, and this resets both F and
            // B even if only one was null. SyncState is not copied.
            if (F == null || B == null)
                Reset();
            return new CarData_Settings_MotorMapping()
            {
                F = (int[])F.Clone(),
                B = (int[])B.Clone()
            };
        }
        /// <summary>
        /// Arrays must match in length and element by element in order; SyncState is ignored.
        /// </summary>
        public static bool Compare(CarData_Settings_MotorMapping obj1, CarData_Settings_MotorMapping obj2)
        {
            if (obj1 == null || obj2 == null)
                return false;
            if (obj1.F == null || obj2.F == null)
                return false;
            if (obj1.B == null || obj2.B == null)
                return false;
            if (obj1.F.Length != obj2.F.Length)
                return false;
            if (obj1.B.Length != obj2.B.Length)
                return false;
            if (!obj1.F.SequenceEqual(obj2.F))
                return false;
            if (!obj1.B.SequenceEqual(obj2.B))
                return false;
            return true;
        }

        public static string FileName { get; } = "CarSystem_Car_#.motormapping";
    }


}
