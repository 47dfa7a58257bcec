/*
 * Edits the captions of a car decoder's 24 output ports (16 main, 8 extended) and lets the user
 * light single ports while the page is open. Load clones the selected car's mappings into UserData
 * and fills the boxes tbPort0 to tbPort23, so edits stay local until Save copies them back and
 * persists both setting groups. While the page is loaded the decoder is held in test mode: regular
 * updates for the car are paused and port test commands are sent. The test buttons choose
 * SelectedPort, and SelectedPWM pushes the chosen PWM level to that port. Unload must run before
 * UserData is dropped, since leaving test mode reads the car address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using IxveTor.Communication;
using IxveTor.Controls.Buttons;
using IxveTor.Controls.Dialogs;
using IxveTor.Data.Car;
using IxveTor.Data.Car.Settings;

namespace _Elvovex_Modell__Car_System.MenuItems.Decoder
{
    /// <summary>
    /// Interaction logic for Settings_PortMapping.xaml
    /// </summary>
    public partial class Settings_PortMapping : UserControl, ICarSettings_UI
    {
        #region Properties -----------------------------------------------------
        /// <summary>
        /// Working copies of the mappings plus the car address; null before Load and after Unload.
        /// </summary>
        private Settings_PortMapping_UserData UserData { get; set; }

        private int? selectedPort;
        /// <summary>
        /// Null means no port is chosen. Setting it resets the slider to 0 without sending a
        /// command, shows the port's caption in the shared tbPort box and lights only the button
        /// whose ID matches.
        /// </summary>
        private int? SelectedPort
        {
            get => selectedPort;
            set
            {
                selectedPort = value;
                if (SelectedPort != null)
                {
                    slPWM.IsEnabled = true;
                    slPWM.Value = 0;
                    tbPort.IsEnabled = true;

                    // Ports 0-15 are main mappings and 16-23 are extended ones, so port 18 reads
                    // PortMappingE[2].
                    if (SelectedPort < 16)
                        tbPort.Text = UserData.PortMapping[(int)SelectedPort].Caption;
                    else
                        tbPort.Text = UserData.PortMappingE[(int)SelectedPort - 16].Caption;

                    quickPWM.IsEnabled = true;
                    foreach (IconButton b in testButtons.Children.OfType<IconButton>())
                        b.Icon = (BitmapImage)Application.Current.Resources[b.ID == SelectedPort ? "Icon_LightBulbOn" : "Icon_LightBulbOff"];
                    foreach (IconButton b in exttestButtons.Children.OfType<IconButton>())
                        b.Icon = (BitmapImage)Application.Current.Resources[b.ID == SelectedPort ? "Icon_LightBulbOn" : "Icon_LightBulbOff"];
                }
                else
                {
                    slPWM.IsEnabled = false;
                    slPWM.Value = 0;
                    tbPort.IsEnabled = false;
                    tbPort.Text = (string)TryFindResource("DecoderSettings_PortMapping_SelectedPort_Null");
                    
                    quickPWM.IsEnabled = false;
                    foreach (IconButton b in testButtons.Children.OfType<IconButton>())
                        b.Icon = (BitmapImage)Application.Current.Resources["Icon_LightBulbOff"];
                    foreach (IconButton b in exttestButtons.Children.OfType<IconButton>())
                        b.Icon = (BitmapImage)Application.Current.Resources["Icon_LightBulbOff"];
                }
            }
        }

        private int selectedPWM = 0;
        /// <summary>
        /// Setting this mirrors the value on the slider and, only in test mode, sends it to the
        /// selected port, or to port 0 when none is selected.
        /// </summary>
        private int SelectedPWM
        {
            get => selectedPWM;
            set
            {
                selectedPWM = value;
                if (slPWM != null)
                    slPWM.Value = value;

                if (TestModeActive)
                {
                    try
                    {
                        SetPortPWM(SelectedPort ?? 0, SelectedPWM);
                    }
                    catch
                    {
                        ExitTestMode();
                    }
                }
            }
        }

        private async void SetPortPWM(int port, int pwm)
        {
            // An async void method's exception goes to the dispatcher, not to the caller's catch,
            // so a failed send leaves test mode here.
            try
            {
                // The port is passed as a single-bit mask: port 3 gives 1 << 3 = 8. Ports 24 and
                // above send nothing.
                if (port < 24)
                    await Task.Run(() => CarSystem.Master.Decoder[UserData.CarAddress].Control.PortTest(DataDir.Set, 1, (uint)(1 << port), pwm));
            }
            catch
            {
                ExitTestMode();
            }
        }

        /// <summary>
        /// True between a successful EnterTestMode and ExitTestMode; both methods check it to skip
        /// repeated calls.
        /// </summary>
        private bool TestModeActive { get; set; }
        #endregion Properties

        #region Constructor(s) -------------------------------------------------
        public Settings_PortMapping()
        {
            InitializeComponent();
        }
        #endregion Constructor(s)

        #region ICarSettings_UI implementation ---------------------------------
        /// <summary>
        /// Writes to the working copy only: ids 0-15 go to the main mappings, ids 16-23 go to the
        /// extended ones with offset 16, and larger ids or a missing UserData are ignored.
        /// </summary>
        public void SetCaption(int id, string text)
        {
            if (UserData == null) return;
            if (id < 16 && UserData.PortMapping != null)
                UserData.PortMapping[id].Caption = text;
            else if (id < 24 && UserData.PortMappingE != null)
                UserData.PortMappingE[id - 16].Caption = text;
        }

        public void Load()
        {
            CarData car = CarSystem.Garage.SelectedCar;

            UserData = new Settings_PortMapping_UserData();
            UserData.CarAddress = car.Address;
            UserData.PortMapping = new CarData_Settings_PortMapping[16];
            UserData.PortMappingE = new CarData_Settings_PortMappingE[8];

            for (int i = 0; i < UserData.PortMapping.Length; i++)
            {
                // Clones, so the car's stored settings stay unchanged until Save, and SavePending
                // can compare the two.
                UserData.PortMapping[i] = car.Settings.PortMapping[i].Clone();
                TextBox tb = (TextBox)FindName("tbPort" + i);
                tb.Text = UserData.PortMapping[i].Caption;
            }

            for (int i = 0; i < UserData.PortMappingE.Length; i++)
            {
                UserData.PortMappingE[i] = car.Settings.PortMappingE[i].Clone();
                // Extended port i uses the box tbPort(i+16), so i = 0 fills tbPort16.
                TextBox tb = (TextBox)FindName("tbPort" + (i + 16).ToString());
                tb.Text = UserData.PortMappingE[i].Caption;
            }

            // Clearing the selection resets the slider and the button icons; the null branch does
            // not touch UserData.
            SelectedPort = default;
            // Reset so that the guard in EnterTestMode does not skip entering test mode.
            TestModeActive = false;

            exttestButtons.IsEnabled = car.DCC.EXT_OK;
            EnterTestMode();
        }

        public void Unload()
        {
            // Test mode is left while UserData is still set, because leaving it needs the car
            // address.
            ExitTestMode();
            UserData = null;
        }

        public bool Verify()
        {
            List<string> captions = new List<string>();

            // Checks all 24 boxes in port order and stops at the first empty or duplicate caption,
            // compared as exact strings. For example, if ports 0 and 5 both read Light, the
            // duplicate dialog appears at i = 5. Captions before the failing box have already been
            // written to UserData.
            for (int i = 0; i < UserData.PortMapping.Length + UserData.PortMappingE.Length; i++)
            {
                TextBox tb = (TextBox)FindName("tbPort" + i.ToString());
                if (tb.Text == string.Empty || tb.Text == null)
                {
                    OverlayDialog.Display((MahApps.Metro.Controls.MetroWindow)Application.Current.MainWindow, (OverlayDialogConfig)TryFindResource("DecoderSettings_PortMapping_ErrorDialog_NullText"));
                    return false;
                }

                if (captions.Contains(tb.Text))
                {
                    OverlayDialog.Display((MahApps.Metro.Controls.MetroWindow)Application.Current.MainWindow, (OverlayDialogConfig)TryFindResource("DecoderSettings_PortMapping_ErrorDialog_DuplicateText"));

                    return false;
                }

                captions.Add(tb.Text);

                SetCaption(i, tb.Text);
            }

            return true;
        }

        public void Save()
        {
            // Copies of the edited entries are stored, so after this SavePending reports no change
            // until the next edit.
            for (int i = 0; i < UserData.PortMapping.Length; i++)
                CarSystem.Garage.SelectedCar.Settings.PortMapping[i] = UserData.PortMapping[i].Clone();

            for (int i = 0; i < UserData.PortMappingE.Length; i++)
                CarSystem.Garage.SelectedCar.Settings.PortMappingE[i] = UserData.PortMappingE[i].Clone();

            CarSystem.Garage.SaveCarSettings(CarSettings.PortMapping);
            CarSystem.Garage.SaveCarSettings(CarSettings.PortMappingE);
        }

        public bool SavePending
        {
            get
            {
                if (CarSystem.Garage.SelectedCar == null)
                    return false;
                // Uses & so both arrays are compared; the result is true when either group differs
                // from the car's stored settings.
                return !(CarData_Settings_PortMapping.Compare(UserData.PortMapping, CarSystem.Garage.SelectedCar.Settings.PortMapping) &
                        CarData_Settings_PortMappingE.Compare(UserData.PortMappingE, CarSystem.Garage.SelectedCar.Settings.PortMappingE));
            }
        }
        #endregion ICarSettings_UI implementation

        private void PortTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb=sender as TextBox;
            int id;

            // A box without a Tag is the shared editor for the selected port, and its text is
            // copied into that port's own box. Tagged boxes carry their port number as a string.
            if (tb.Tag == null)
            {
                if (SelectedPort != null)
                {
                    id = (int)SelectedPort;
                    SetCaption(id, tb.Text);
                    TextBox portTextBox = (TextBox)FindName("tbPort" + id);
                    portTextBox.Text = tb.Text;
                }
            }
            else
            {
                id = int.Parse((string)tb.Tag);
                SetCaption(id, tb.Text);

                if (SelectedPort != null)
                    if (id == SelectedPort)
                        tbPort.Text = tb.Text;
            }
        }

        private void EnterTestMode()
        {
            if (TestModeActive == true) return;

            try
            {
                // Pauses the car's regular updates, then starts port test with an empty mask,
                // waiting at most one second. Only an exception from the task, rethrown by Wait,
                // leaves test mode inactive; a timeout still marks it active.
                Task.Run(() =>
                {
                    CarSystem.Master.SetUpdateState(UserData.CarAddress, false, 200).Wait();
                    CarSystem.Master.Decoder[UserData.CarAddress].Control.PortTest(DataDir.Set, 1, 0, 0);
            }).Wait(1000);
                TestModeActive = true;
            }
            catch
            {
                TestModeActive = false;
            }
        }

        private void ExitTestMode()
        {
            if (TestModeActive == false) return;

            try
            {
                // Runs in the reverse order of EnterTestMode: port test ends before updates
                // resume. Test mode counts as left whatever the outcome.
                Task.Run(() =>
                {
                    CarSystem.Master.Decoder[UserData.CarAddress].Control.PortTest(DataDir.Set, 0, 0, 0);
                    CarSystem.Master.SetUpdateState(UserData.CarAddress, true, 200).Wait();
                }).Wait(1000);
                TestModeActive = false;
            }
            catch
            {
                TestModeActive = false;
            }
        }

        private void QuickPWM_Click(object sender, RoutedEventArgs e)
        {
            // Quick PWM buttons carry their level as a string Tag.
            SelectedPWM = Convert.ToInt32((string)(sender as IconTextButton).Tag);
        }

        private void PWM_ValueChanged(object sender, MouseButtonEventArgs e)
        {
            // Reads the slider when this mouse button event fires; moving the slider from code
            // does not call it.
            SelectedPWM = (int)slPWM.Value;
        }

        private void OutputTestButton_Click(object sender, RoutedEventArgs e)
        {
            IconButton ib=sender as IconButton;

            // The first click selects the port and lights it at PWM 8. SelectedPort is set before
            // SelectedPWM because its setter resets the slider to 0.
            if (SelectedPort == null)
            {
                SelectedPort = ib.ID;
                SelectedPWM = 8;
                return;
            }

            // Clicking the lit port again switches its output off and then deselects it.
            if (ib.ID == SelectedPort)
            {
                // PWM 0 is sent while the port is still selected; in the reverse order it would go
                // to port 0 through the ?? fallback.
                SelectedPWM = 0;
                SelectedPort = default;
                return;
            }

            // Switching to another port moves the selection and sends PWM 8 with only the new
            // port's bit set.
            SelectedPort = ib.ID;
            SelectedPWM = 8;
        }

        private void QuickPort_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
