/*
 * Two settings classes of identical shape pair a port number with a caption and differ only in
 * type and in the file name each exposes. Each copies itself field by field, and a static Compare
 * checks two arrays in index order.
 */
namespace IxveTor.Data.Car.Settings
{


    public class CarData_Settings_PortMappingE
    {
        public int PortNumber { get; set; }
        public string Caption { get; set; }

        public CarData_Settings_PortMappingE Clone()
        {
            return new CarData_Settings_PortMappingE()
            {
                PortNumber = PortNumber,
                Caption = Caption
            };
        }
        /// <summary>
        /// Returns true only for two non-null arrays of equal length whose entries match pairwise
        /// on Caption, compared ordinally, and on PortNumber. The same entries in another order
        /// count as different. A null element, or a null Caption on the obj1 side, throws.
        /// </summary>
        public static bool Compare(CarData_Settings_PortMappingE[] obj1, CarData_Settings_PortMappingE[] obj2)
        {
            if (obj1 == null || obj2 == null)
                return false;
            if (obj1.Length != obj2.Length)
                return false;
            for (int i = 0; i < obj1.Length; i++)
            {
                if (!obj1[i].Caption.Equals(obj2[i].Caption))
                    return false;
                if (!obj1[i].PortNumber.Equals(obj2[i].PortNumber))
                    return false;
            }
            return true;
        }

        public static string FileName { get; } = "CarSystem_Car_#.portmapext";
    }


public class CarData_Settings_PortMapping
{
    public int PortNumber { get; set; }
    public string Caption { get; set; }

    /// <summary>
    /// The empty constructor leaves PortNumber at 0 and Caption null, and Compare would throw on
    /// that null Caption.
    /// </summary>
    public CarData_Settings_PortMapping()
    {
    }
    public CarData_Settings_PortMapping Clone()
    {
        return new CarData_Settings_PortMapping()
        {
            PortNumber = PortNumber,
            Caption = Caption
        };
    }
    /// <summary>
    /// Applies the same rules as CarData_Settings_PortMappingE.Compare to this type.
    /// </summary>
    public static bool Compare(CarData_Settings_PortMapping[] obj1, CarData_Settings_PortMapping[] obj2)
    {
        if (obj1 == null || obj2 == null)
            return false;
        if (obj1.Length != obj2.Length)
            return false;
        for (int i = 0; i < obj1.Length; i++)
        {
            if (!obj1[i].Caption.Equals(obj2[i].Caption))
                return false;
            if (!obj1[i].PortNumber.Equals(obj2[i].PortNumber))
                return false;
        }
        return true;
    }

    public static string FileName { get; } = "CarSystem_Car_#.portmapping";
}
}
