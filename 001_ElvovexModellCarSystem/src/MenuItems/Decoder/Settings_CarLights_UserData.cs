/*
 * Plain container pairing a car address with an array of that car's light settings; it has no
 * logic of its own.
 */
using System.Text;
using IxveTor.Data.Car;
using IxveTor.Data.Car.Settings;

namespace _Elvovex_Modell__Car_System.MenuItems.Decoder
{
    public class Settings_CarLights_UserData
    {
        // CarAdress
        public int CarAddress { get; set; }

        // Car_Settings
        public CarData_Settings_CarLight[] CarLights { get; set; }
    }
}
