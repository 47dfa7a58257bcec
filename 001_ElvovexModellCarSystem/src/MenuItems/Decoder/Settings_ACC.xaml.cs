using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
using IxveTor.Data.Car;
using IxveTor.Data.Car.Settings;

namespace _Elvovex_Modell__Car_System.MenuItems.Decoder
{
    /// <summary>
    /// One DataGrid row per speed step; the setters raise PropertyChanged so edited cells and code
    /// changes stay in sync.
    /// </summary>
    public class Settings_ACC_SpeedStepData : INotifyPropertyChanged
    {
        // SpeedStep
        private int speedStep;
        public int SpeedStep
        {
            get
            {
                return speedStep;
            }
            set
            {
                speedStep = value;

                OnPropertyChanged("SpeedStep");
            }
        }

        // Distance
        private int distance;
        public int Distance
        {
            get
            {
                return distance;
            }
            set
            {
                distance = value;

                OnPropertyChanged("Distance");
            }
        }

        // Delta
        private int delta;
        public int Delta
        {
            get
            {
                return delta;
            }
            set
            {
                delta = value;

                OnPropertyChanged("Delta");
            }
        }

        // INotifyPropertyChanged Interface
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }


    /// <summary>
    /// Working copy of the selected car's ACC settings, kept apart from the car until Save.
    /// </summary>
    public class Settings_ACC_UserData
    {
        // CarAddress
        public int CarAddress { get; set; }

        // ACC Settings
        public CarData_Settings_ACC ACCSettings { get; set; }
    }

    /// <summary>
    /// Interaction logic for Settings_ACC.xaml
    /// </summary>
    public partial class Settings_ACC : UserControl, ICarSettings_UI
    {
        List<Settings_ACC_SpeedStepData> Profile { get; set; }
        Settings_ACC_UserData UserData { get; set; }

        // Constructor
        public Settings_ACC()
        {
            InitializeComponent();
        }

#region ICarSettings_UI
        // Wird von der UI aufgerufen, sobald das Tab aktiv wird (daher nicht im Konstruktor, da die ASettings_UI Auflistungen vorher schon initiiert werden)
        public void Load()
        {
            // Profile als DataGridSource zuweisen
            Profile = new List<Settings_ACC_SpeedStepData>();
            // The grid is bound to the new list before it is filled; a plain List sends no change
            // notice, so rows added here show only because the grid has not rendered yet.
            dgProfile.ItemsSource = Profile;

            // SelectedCar holen
            CarData selectedcar = CarSystem.Garage.SelectedCar;

            // UserData neu erstellen und anlegen
            UserData = new Settings_ACC_UserData()
            {
                CarAddress = selectedcar.Address,
                ACCSettings = selectedcar.Settings.ACC.Clone()
            };

            // ACC-Geschwindigkeitsprofil in DataGrid aktualisieren
            Profile.Clear();
            // Steps run 1 to 28 while array indexes run 0 to 27, so row i+1 maps to Profile[i] and
            // SpeedDelta[i]; both arrays need at least 28 entries.
            for (int i = 0; i < 28; i++)
            {
                Profile.Add(new Settings_ACC_SpeedStepData() { 
                    SpeedStep = i + 1, 
                    Distance = UserData.ACCSettings.Profile[i],
                    Delta = UserData.ACCSettings.SpeedDelta[i]
                });
            }
        }

        // Wird aufgerufen, wenn im Tab gespeichert wird
        public void Save()
        {
            // UserData in Settings verwursten :)
            ProfileToUserData();

            // --> erst werden die Userdaten (Tabs) --> dann Car/Garage (FxxEditor/Programmer)

            // ACC-Settings ins Car speichern
            CarSystem.Garage.SelectedCar.Settings.ACC = UserData.ACCSettings.Clone();

            // speichert alle Settings im aktuell ausgewählten Car
            CarSystem.Garage.SaveCarSettings(IxveTor.Data.Car.CarSettings.ACC);
        }

        // Wird von der UI aufgerufen, sobald das Tab abgewählt wird (passiert NICHT bei Fahrzeugwechsel)
        public void Unload()
        {
        }

        // Wird vor dem Speichern aufgerufen
        public bool Verify()
        {
            // Every profile is accepted as valid; no range check happens before saving.
            return true;
        }

        // Gibt an, ob gespeichert werden muss
        public bool SavePending
        {
            // Copies the grid values into UserData as a side effect, then compares them with the
            // car's stored settings.
            get
            {
                // Kein Fahrzeug ausgewählt --> nichts zu speichern
                if (CarSystem.Garage.SelectedCar == null)
                    return false;

                // UserData für Car updaten
                ProfileToUserData();

                // Config mit gespeicherter Config vergleichen
                return !CarData_Settings_ACC.Compare(UserData.ACCSettings, CarSystem.Garage.SelectedCar.Settings.ACC);
            }
        }
#endregion

        // SelectedCells DataGridAuswahl auflösen
        private void DataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Resetting SelectedIndex clears row selection after each cell selection change, so no
            // row stays highlighted.
            DataGrid datagrid = sender as DataGrid;
            if (datagrid != null)
                datagrid.SelectedIndex = -1;
        }


        /// <summary>
        /// The wizard has the decoder measure the range sensor's offset and crosstalk, then resets it.
        /// </summary>
        private void RangeCalibration_Click(object sender, RoutedEventArgs e)
        {
            Window wizard = new Wizards.RangeCalibrationWizard(CarSystem.Garage.SelectedCar) { Owner = CarSystem.UI.MainWindow };

            CarSystem.UI.MainWindow.OverlayEnabled = true;
            wizard.ShowDialog();
            CarSystem.UI.MainWindow.OverlayEnabled = false;
        }

        /// <summary>
        /// Writes the grid rows back into UserData; expects Load to have run, because Profile and
        /// UserData are null before it.
        /// </summary>
        private void ProfileToUserData()
        {
            for (int i = 0; i < 28; i++)
            {
                UserData.ACCSettings.Profile[i] = Profile[i].Distance;
                UserData.ACCSettings.SpeedDelta[i] = Profile[i].Delta;
            }
        }
    }
}
