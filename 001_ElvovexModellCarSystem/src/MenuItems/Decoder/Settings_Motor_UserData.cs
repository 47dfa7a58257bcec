/*
 * Holds values for data binding. Settings_Motor_SpeedStepData is one speed-step row and
 * Settings_Motor_GeneralSettings is a set of eleven integer values; both raise PropertyChanged
 * from every setter, so a bound control follows each assignment. Clear zeroes the general values
 * through those setters. Settings_Motor_UserData only groups a car address with four CarData
 * settings objects and raises no change events, so bindings to it are not refreshed when its
 * properties are replaced. Voltages is one static string table shared by all rows.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using IxveTor.Controls.Dialogs;
using IxveTor.Data.Car.Settings;
using IxveTor.Communication;
using IxveTor.Data;

namespace _Elvovex_Modell__Car_System.MenuItems.Decoder
{
    /// <summary>
    /// Every setter stores the value and then notifies without comparing it to the old one, so
    /// assigning the same value still raises PropertyChanged and bound controls refresh.
    /// </summary>
    public class Settings_Motor_SpeedStepData : INotifyPropertyChanged
    {
        private int speedStep;
        public int SpeedStep { get { return speedStep; } set { speedStep = value; OnPropertyChanged("SpeedStep"); } }

        private string mapping;
        public string Mapping { get { return mapping; } set { mapping = value; OnPropertyChanged("Mapping"); } }

        private int measuredSpeed;
        public int MeasuredSpeed { get { return measuredSpeed; } set { measuredSpeed = value; OnPropertyChanged("MeasuredSpeed"); } }

        private bool measurementValid;
        public bool MeasurementValid { get { return measurementValid; } set { measurementValid = value; OnPropertyChanged("MeasurementValid"); } }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The property name is passed as a string literal. If a property is renamed and its string
        /// is not, the event names a property that no longer exists, and bindings to the new name
        /// stop updating.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Static and shared by all rows: 49 strings, index 0 and then 48 more. Readonly fixes only
        /// the array reference, so its elements can still be overwritten, and an index outside
        /// 0..48 throws.
        /// </summary>
        public static readonly string[] Voltages = new string[] {   "0.00V",
                                                                    "0.48V", "0.56V", "0.64V", "0.72V", "0.80V", "0.88V", "0.96V", "1.04V",
                                                                    "1.12V", "1.20V", "1.29V", "1.37V", "1.45V", "1.53V", "1.61V", "1.69V",
                                                                    "1.77V", "1.85V", "1.93V", "2.01V", "2.09V", "2.17V", "2.25V", "2.33V",
                                                                    "2.41V", "2.49V", "2.57V", "2.65V", "2.73V", "2.81V", "2.89V", "2.97V",
                                                                    "3.05V", "3.13V", "3.21V", "3.29V", "3.37V", "3.45V", "3.53V", "3.61V",
                                                                    "3.69V", "3.77V", "3.86V", "3.94V", "4.02V", "4.10V", "4.18V", "4.26V" };
    }

    public class Settings_Motor_GeneralSettings : INotifyPropertyChanged
    {
        private int reverseDir;
        public int ReverseDir { get { return reverseDir; } set { reverseDir = value; OnPropertyChanged("ReverseDir"); } }

        private int accProfileF;
        public int AccProfileF { get { return accProfileF; } set { accProfileF = value; OnPropertyChanged("AccProfileF"); } }

        private int accDurationF;
        public int AccDurationF { get { return accDurationF; } set { accDurationF = value; OnPropertyChanged("AccDurationF"); } }

        private int brkProfileF;
        public int BrkProfileF { get { return brkProfileF; } set { brkProfileF = value; OnPropertyChanged("BrkProfileF"); } }

        private int brkDurationF;
        public int BrkDurationF { get { return brkDurationF; } set { brkDurationF = value; OnPropertyChanged("BrkDurationF"); } }

        private int accProfileB;
        public int AccProfileB { get { return accProfileB; } set { accProfileB = value; OnPropertyChanged("AccProfileB"); } }

        private int accDurationB;
        public int AccDurationB { get { return accDurationB; } set { accDurationB = value; OnPropertyChanged("AccDurationB"); } }

        private int brkProfileB;
        public int BrkProfileB { get { return brkProfileB; } set { brkProfileB = value; OnPropertyChanged("BrkProfileB"); } }

        private int brkDurationB;
        public int BrkDurationB { get { return brkDurationB; } set { brkDurationB = value; OnPropertyChanged("BrkDurationB"); } }

        private int brkLightsDelta;
        public int BrkLightsDelta { get { return brkLightsDelta; } set { brkLightsDelta = value; OnPropertyChanged("BrkLightsDelta"); } }

        private int brkLightsDelay;
        public int BrkLightsDelay { get { return brkLightsDelay; } set { brkLightsDelay = value; OnPropertyChanged("BrkLightsDelay"); } }

        /// <summary>
        /// Assigns through the properties rather than the fields, so each of the eleven raises its
        /// own PropertyChanged and bound controls show 0. Writing the fields directly would leave
        /// those controls showing the old values.
        /// </summary>
        public void Clear()
        {
            ReverseDir = 0;
            AccProfileF = 0;
            AccDurationF = 0;
            BrkProfileF = 0;
            BrkDurationF = 0;
            AccProfileB = 0;
            AccDurationB = 0;
            BrkProfileB = 0;
            BrkDurationB = 0;
            BrkLightsDelta = 0;
            BrkLightsDelay = 0;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no subscriber the null-conditional call does nothing, so setters are usable before
        /// any binding attaches.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Auto-properties with no change notification. The four settings objects stay null and
    /// CarAddress stays 0 until a caller sets them.
    /// </summary>
    public class Settings_Motor_UserData
    {
        public int CarAddress { get; set; }

        public CarData_Settings_MotorCharacteristics MotorCharacteristics { get; set; }
        public CarData_Settings_MotorProfile MotorProfile { get; set; }
        public CarData_Settings_MotorMapping MotorMapping { get; set; }
        public CarData_Settings_General GeneralSettings { get; set; }
    }
}
