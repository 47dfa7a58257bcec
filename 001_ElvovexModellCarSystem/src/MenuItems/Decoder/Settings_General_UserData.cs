/*
 * Pairs a car address with a general settings object in two plain settable properties, with no
 * logic.
 */
using IxveTor;
using IxveTor.Controls.Dialogs;
using IxveTor.Data.Car.Settings;
using System.Windows;
using System.Windows.Controls;

namespace _Elvovex_Modell__Car_System.MenuItems.Decoder
{
    public class Settings_General_UserData
    {
        public int CarAddress { get; set; }
        public CarData_Settings_General GeneralSettings { get; set; }
    }
}
