/*
 * Holds the general settings of one car, with Reset supplying the defaults the constructor starts
 * from. Clone copies every field, and because all fields are strings or ints, the copy shares
 * nothing mutable. Compare returns true only when both objects are non-null and all eight fields
 * are equal, with strings compared ordinally.
 */
namespace IxveTor.Data.Car.Settings
{


    public class CarData_Settings_General
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public int Scale { get; set; }
        public int LEDMode { get; set; }
        public string IconName { get; set; }
        public int ReverseDir { get; set; }
        public int BrakeLightThreshold { get; set; }
        public int BrakeLightDelay { get; set; }


        public CarData_Settings_General()
        {
            Reset();
        }
        public void Reset()
        {
            Name = "Demo-Model";
            Description = "Car-System";
            Scale = 87;
            LEDMode = 0;
            IconName = "";
            ReverseDir = 0;
            BrakeLightThreshold = 2;
            BrakeLightDelay = 800;
        }
        public CarData_Settings_General Clone()
        {
            return new CarData_Settings_General()
            {
                Name = Name,
                Description = Description,
                Scale = Scale,
                LEDMode = LEDMode,
                IconName = IconName,
                ReverseDir = ReverseDir,
                BrakeLightThreshold = BrakeLightThreshold,
                BrakeLightDelay = BrakeLightDelay
            };
        }
        public static bool Compare(CarData_Settings_General obj1, CarData_Settings_General obj2)
        {
            // Two nulls also count as different, so Compare(null, null) is false.
            if (obj1 == null || obj2 == null)
                return false;
            // A null Name, Description or IconName on obj1 throws instead of returning false.
            if (!obj1.Name.Equals(obj2.Name))
                return false;
            if (!obj1.Description.Equals(obj2.Description))
                return false;
            if (!obj1.Scale.Equals(obj2.Scale))
                return false;
            if (!obj1.LEDMode.Equals(obj2.LEDMode))
                return false;
            if (!obj1.IconName.Equals(obj2.IconName))
                return false;
            if (!obj1.ReverseDir.Equals(obj2.ReverseDir))
                return false;
            if (!obj1.BrakeLightThreshold.Equals(obj2.BrakeLightThreshold))
                return false;
            if (!obj1.BrakeLightDelay.Equals(obj2.BrakeLightDelay))
                return false;
            return true;
        }

        public static string FileName { get; } = "CarSystem_Car_#.general";
    }


}
