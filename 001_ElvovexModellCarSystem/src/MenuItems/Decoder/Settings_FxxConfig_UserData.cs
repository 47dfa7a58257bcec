/*
 * Holds a car address together with an array of key-function configurations.
 */
using IxveTor.Data.Car.Settings;

namespace _Elvovex_Modell__Car_System.MenuItems.Decoder
{
    public class Settings_FxxConfig_UserData
    {
        public int CarAddress { get; set; }
        public CarData_Settings_FxxConfig[] FxxConfig { get; set; }
    }
}
