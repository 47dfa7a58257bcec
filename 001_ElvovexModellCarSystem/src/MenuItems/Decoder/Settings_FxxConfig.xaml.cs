/*
 * Edits the 24 function-key configurations of the garage's selected car in a buffer, and writes
 * them to the car only on Save. Load clones each of the car's entries into UserData, builds the
 * port caption list and selects key 0. Selecting a key copies its stored values into the controls,
 * and each control handler writes its value back into that key's buffered entry. Changing the mode
 * combo resets the entry to that mode's defaults and refreshes the list icons. Verify checks only
 * Light keys, Save replaces the car's array and persists it, and SavePending compares the buffer
 * with the car's array.
 */
using IxveTor;
using IxveTor.Controls.Dialogs;
using IxveTor.Controls.ListBoxItems;
using IxveTor.Data.Car;
using IxveTor.Data.Car.Settings;
using FenveTra;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace _Elvovex_Modell__Car_System.MenuItems.Decoder
{
    // Interaction logic for Settings_FxxConfig.xaml
    public partial class Settings_FxxConfig : UserControl, IxveTor.Data.Car.Settings.ICarSettings_UI
    {
        /// <summary>
        /// Edit buffer holding the car address and the 24 cloned key entries; every handler writes
        /// here, not to the car, until Save.
        /// </summary>
        private Settings_FxxConfig_UserData UserData { get; set; }
        /// <summary>
        /// Captions passed to the light editor: built-in port captions first, then extension ports
        /// with an " [EXT]" suffix, so each extension caption comes after all the built-in ones.
        /// </summary>
        private List<string> PortNames { get; set; }

        public Settings_FxxConfig ()
        {
            InitializeComponent();
        }

        public void Load ()
        {
            // Load needs a selected car whose FxxConfig holds at least 24 entries, since all 24
            // are cloned below.
            var car = CarSystem.Garage.SelectedCar;

            // Fill the user data object.
            UserData = new Settings_FxxConfig_UserData()
            {
                CarAddress = car.Address,

                FxxConfig = new CarData_Settings_FxxConfig[24],
            };
            PortNames = new List<string>();
            // Create the PortNames list.
            for (int i = 0; i < car.Settings.PortMapping.Length; i++)
                PortNames.Add(car.Settings.PortMapping[i].Caption);
            for (int i = 0; i < car.Settings.PortMappingE.Length; i++)
                PortNames.Add($"{car.Settings.PortMappingE[i].Caption} [EXT]");
            // Copy the keys array.
            for (int i = 0; i < UserData.FxxConfig.Length; i++)
                UserData.FxxConfig[i] = car.Settings.FxxConfig[i].Clone();
            // Icons are set before the first selection so the list shows each key's mode at once.
            SetKeyIcons();

            // Trigger an event.
            if (fKeys.SelectedIndex == 0)
                fKeys.SelectedIndex = -1;
            // Going through -1 makes the change to 0 raise SelectionChanged even when key 0 was
            // already selected; the -1 pass itself returns early in FKeys_SelectionChanged, so the
            // controls are refilled once, from the new buffer.
            fKeys.SelectedIndex = 0;
        }
        public void Unload ()
        {
        }
        /// <summary>
        /// Only Light keys are checked, and the first failure shows an error dialog and returns
        /// false. Duplicates are searched within one key, so two keys sharing a port still pass. A
        /// key just switched to Light has one active LED with no port, so it fails here until a
        /// port is attached.
        /// </summary>
        public bool Verify ()
        {
            for (int i = 0; i < 24; i++) {
                switch (UserData.FxxConfig[i].FxxMode) {
                case FxxMode.Off: continue;
                case FxxMode.Light:
                    // Check that all atached ports are not null.
                    var attachedPorts = new List<int>();
                    // Only the first ActiveLEDs entries of the LED array are checked; entries
                    // beyond that count may hold any port, null included.
                    for (int k = 0; k < UserData.FxxConfig[i].ActiveLEDs; k++) {
                        if (UserData.FxxConfig[i].LED[k].AttachedPort == null) {
                            OverlayDialog.Display((MahApps.Metro.Controls.MetroWindow)Application.Current.MainWindow, (OverlayDialogConfig)TryFindResource("DecoderSettings_FxxConfig_ErrorDialog_NullPorts"));
                            return false;
                        }
                        // Check if two ports have the same value.
                        if (!attachedPorts.Contains((int)UserData.FxxConfig[i].LED[k].AttachedPort))
                            attachedPorts.Add((int)UserData.FxxConfig[i].LED[k].AttachedPort);
                        else {
                            OverlayDialog.Display((MahApps.Metro.Controls.MetroWindow)Application.Current.MainWindow, (OverlayDialogConfig)TryFindResource("DecoderSettings_FxxConfig_ErrorDialog_DuplicatePorts"));
                            return false;
                        }
                    }
                    break;
                case FxxMode.LightFunction: continue;
                case FxxMode.ACC: continue;
                case FxxMode.Input: continue;
                }
            }
            return true;
        }
        public void Save ()
        {
            // Builds a new array and stores a Clone of each buffered entry, then persists only the
            // FxxConfig settings group.
            CarSystem.Garage.SelectedCar.Settings.FxxConfig = new CarData_Settings_FxxConfig[24];
            for (var i = 0; i < 24; i++)
                CarSystem.Garage.SelectedCar.Settings.FxxConfig[i] = UserData.FxxConfig[i].Clone();
            CarSystem.Garage.SaveCarSettings(CarSettings.FxxConfig);
        }
        public bool SavePending
        {
            get
            {
                // With no selected car nothing is reported pending; otherwise any difference found
                // by Compare marks the page as pending.
                if (CarSystem.Garage.SelectedCar == null)
                    return false;
                return !CarData_Settings_FxxConfig.Compare(UserData.FxxConfig, CarSystem.Garage.SelectedCar.Settings.FxxConfig);
            }
        }

        private int SelectedKey
        {
            get { return fKeys.SelectedIndex; }
            set { fKeys.SelectedIndex = value; }
        }
        /// <summary>
        /// The selected key's buffered entry, or null when no key is selected or Load has not yet
        /// filled the buffer.
        /// </summary>
        private CarData_Settings_FxxConfig SelectedFxxConfig
        {
            get
            {
                if (SelectedKey < 0)
                    return null;
                if (UserData == null)
                    return null;
                if (UserData.FxxConfig == null)
                    return null;
                return UserData.FxxConfig[SelectedKey];
            }
        }

        private void FKeys_SelectionChanged (object sender, SelectionChangedEventArgs e)
        {
            // A negative index, such as the -1 step in Load, leaves the controls untouched.
            var senderBox = sender as ListBox;
            if ((senderBox != null) && (senderBox.SelectedIndex >= 0))
                SelectedKey = senderBox.SelectedIndex;
            else
                return;

            if (SelectedFxxConfig == null)
                return;

            // The combo index set for each mode equals the enum value that
            // FxxMode_SelectionChanged casts back, so the combo's item order must follow FxxMode.
            // Because the index then matches the stored mode, FxxMode_SelectionChanged skips its
            // reset; setting the other controls also fires their handlers, which store the values
            // just read.
            switch (SelectedFxxConfig.FxxMode) {
            case FxxMode.Off:
                cbFxxMode.SelectedIndex = 0;
                // Setting the text box also runs FxxName_TextChanged, which clears the Off key's
                // stored Name.
                tbName.Text = "";
                break;
            case FxxMode.Light:
                cbFxxMode.SelectedIndex = 1;
                tbName.Text = SelectedFxxConfig.Name;
                fxxEditor.LoadSettings(SelectedFxxConfig, PortNames);
                break;
            case FxxMode.LightFunction:
                cbFxxMode.SelectedIndex = 2;
                cbLightFunction.SelectedIndex = (int)SelectedFxxConfig.LightFunction;
                tbAutoOff.Value = SelectedFxxConfig.LightAutoOff;
                tbFrequency.Value = SelectedFxxConfig.LightFrequency;
                tbName.Text = SelectedFxxConfig.Name;
                break;
            case FxxMode.ACC:
                cbFxxMode.SelectedIndex = 3;
                tbName.Text = SelectedFxxConfig.Name;
                break;
            case FxxMode.Input:
                cbFxxMode.SelectedIndex = 4;
                // IOSettings packs the input port in bits 0-1 and the priority in bits 2-3; e.g.
                // 0b1110 gives port 2 and priority 3.
                cbIOPort.SelectedIndex = (SelectedFxxConfig.IOSettings & 0x03);
                tbIOPriority.Value = (SelectedFxxConfig.IOSettings >> 2) & 0x03;
                // IOValue 0 means off, 0xFFFF means on, and any other value is a servo value
                // stored with an offset of 180.
                switch (SelectedFxxConfig.IOValue) {
                case 0x0000:
                    cbIOMode_Off.IsChecked = true;
                    tbIOPWM.Value = 0;
                    break;
                case 0xFFFF:
                    cbIOMode_On.IsChecked = true;
                    tbIOPWM.Value = 0;
                    break;
                default:
                    cbIOMode_Servo.IsChecked = true;
                    // The servo radio is checked before the field is set, so IOPWM_ValueChanged
                    // stores the same value back; e.g. IOValue 250 shows 70, and 70 + 180 gives
                    // 250 again.
                    tbIOPWM.Value = SelectedFxxConfig.IOValue - 180;
                    break;
                }
                tbName.Text = SelectedFxxConfig.Name;
                break;
            }
        }
        private void FxxMode_SelectionChanged (object sender, SelectionChangedEventArgs e)
        {
            if (SelectedFxxConfig == null)
                return;

            if (cbFxxMode.SelectedIndex < 0)
                return;
            // Acts only when the combo differs from the stored mode, that is on a user change and
            // not on the sync done by FKeys_SelectionChanged. Off and ACC change just the mode and
            // keep the other fields as they were.
            if (((int)SelectedFxxConfig.FxxMode) != cbFxxMode.SelectedIndex) {
                SelectedFxxConfig.FxxMode = (FxxMode)cbFxxMode.SelectedIndex;
                switch (SelectedFxxConfig.FxxMode) {
                case FxxMode.Light:
                    SelectedFxxConfig.Name = "";
                    // Light defaults: one active LED and one active state, 100 for all 12 state
                    // times and for every LED state, and all 8 LEDs unattached with PWM on 32 and
                    // off 0.
                    SelectedFxxConfig.ActiveLEDs = 0x01;
                    SelectedFxxConfig.ActiveStates = 0x01;
                    for (byte i = 0; i < 12; i++)
                        SelectedFxxConfig.StateTimes[i] = 100;
                    for (int i = 0; i < 8; i++) {
                        SelectedFxxConfig.LED[i].AttachedPort = null;
                        SelectedFxxConfig.LED[i].PWM_On = 32;
                        SelectedFxxConfig.LED[i].PWM_Off = 0;
                        for (int k = 0; k < 12; k++) {
                            SelectedFxxConfig.LED[i].State[k].Duration = 100;
                            SelectedFxxConfig.LED[i].State[k].Sequence = StateSequence.Static;
                        }
                    }
                    tbName.Text = SelectedFxxConfig.Name;
                    fxxEditor.LoadSettings(SelectedFxxConfig, PortNames);
                    break;
                case FxxMode.LightFunction:
                    SelectedFxxConfig.Name = "";
                    SelectedFxxConfig.LightFunction = LightFunction.CarOff;
                    SelectedFxxConfig.LightAutoOff = 0x00;
                    SelectedFxxConfig.LightFrequency = 0x00;
                    // -1 leaves the combo blank while CarOff stays stored, because
                    // LightFunction_SelectionChanged ignores negative indices.
                    cbLightFunction.SelectedIndex = -1;
                    tbAutoOff.Value = 0;
                    tbFrequency.Value = 0;
                    tbName.Text = SelectedFxxConfig.Name;
                    break;
                case FxxMode.Input:
                    // The control resets below re-fire the port and priority handlers, which write
                    // port 0 and priority 0 back into the zeroed byte.
                    SelectedFxxConfig.IOSettings = 0x00;
                    SelectedFxxConfig.IOValue = 0x0000;
                    cbIOPort.SelectedIndex = 0;
                    tbIOPriority.Value = 0;
                    cbIOMode_Off.IsChecked = true;
                    tbIOPWM.Value = 0;
                    break;
                }
                // Refreshes the list icons so the key shows its new mode before Save.
                SetKeyIcons();
            }
        }

        /// <summary>
        /// Sets the icon of each of the 24 list items from its buffered mode, and for LightFunction
        /// keys from the chosen function; the list must hold at least 24 IconTextListBoxItem
        /// entries.
        /// </summary>
        private void SetKeyIcons ()
        {
            // Returns without changes until Load has built the buffer.
            if (UserData == null)
                return;
            if (UserData.FxxConfig == null)
                return;

            for (int i = 0; i < 24; i++) {
                IconTextListBoxItem item = fKeys.Items[i] as IconTextListBoxItem;
                switch (UserData.FxxConfig[i].FxxMode) {
                case FxxMode.Off:
                    item.Icon = (System.Windows.Media.Imaging.BitmapImage)FindResource("Icon_LightBulbOff");
                    break;
                case FxxMode.Light:
                    item.Icon = (System.Windows.Media.Imaging.BitmapImage)FindResource("Icon_LightBulbOn");
                    break;
                case FxxMode.LightFunction:
                    switch (UserData.FxxConfig[i].LightFunction) {
                    case LightFunction.CarOff: item.Icon = (System.Windows.Media.Imaging.BitmapImage)FindResource("Icon_CarFrontBlue"); break;
                    case LightFunction.HighBeam: item.Icon = (System.Windows.Media.Imaging.BitmapImage)FindResource("Icon_CarLight_HighBeam"); break;
                    case LightFunction.IndicLeft: item.Icon = (System.Windows.Media.Imaging.BitmapImage)FindResource("Icon_CarLight_IndR"); break;
                    case LightFunction.IndicRight: item.Icon = (System.Windows.Media.Imaging.BitmapImage)FindResource("Icon_CarLight_IndL"); break;
                    case LightFunction.Warning: item.Icon = (System.Windows.Media.Imaging.BitmapImage)FindResource("Icon_CarLight_Hazard"); break;
                    case LightFunction.Light: item.Icon = (System.Windows.Media.Imaging.BitmapImage)FindResource("Icon_Sun_Yellow"); break;
                    case LightFunction.FogLight: item.Icon = (System.Windows.Media.Imaging.BitmapImage)FindResource("Icon_CarLight_FogLight"); break;
                    case LightFunction.RearFogLight: item.Icon = (System.Windows.Media.Imaging.BitmapImage)FindResource("Icon_CarLight_RearFogLight"); break;
                    case LightFunction.RearPositionLight: item.Icon = (System.Windows.Media.Imaging.BitmapImage)FindResource("Icon_CarLight_ParkingLight"); break;
                    }
                    break;
                case FxxMode.ACC:
                    item.Icon = (System.Windows.Media.Imaging.BitmapImage)FindResource("Icon_ACC_OneCar");
                    break;
                case FxxMode.Input:
                    item.Icon = (System.Windows.Media.Imaging.BitmapImage)FindResource("Icon_Plug");
                    break;
                }
            }
        }

        private void LightFunction_SelectionChanged (object sender, SelectionChangedEventArgs e)
        {
            if (SelectedFxxConfig == null)
                return;

            if (cbLightFunction.SelectedIndex < 0)
                return;
            // The index is cast straight to LightFunction, so the combo's item order must follow
            // that enum.
            SelectedFxxConfig.LightFunction = (LightFunction)cbLightFunction.SelectedIndex;

            // The icon of a LightFunction key depends on the function, so the list is refreshed.
            SetKeyIcons();
        }
        private void AutoOff_ValueChanged (object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            if (SelectedFxxConfig == null)
                return;

            if (!tbAutoOff.Value.HasValue)
                return;
            // The spinner value is truncated to an int, e.g. 2.7 stores 2.
            SelectedFxxConfig.LightAutoOff = (int)tbAutoOff.Value.Value;
        }
        private void Frequency_ValueChanged (object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            if (SelectedFxxConfig == null)
                return;

            if (!tbFrequency.Value.HasValue)
                return;
            SelectedFxxConfig.LightFrequency = tbFrequency.Value.Value;
        }

        private void IOPort_SelectionChanged (object sender, SelectionChangedEventArgs e)
        {
            if (SelectedFxxConfig == null)
                return;

            if (cbIOPort.SelectedIndex < 0)
                return;
            // Clears bits 0-1 and puts the port index there, leaving the priority bits intact;
            // e.g. 0b1101 with port 2 becomes 0b1110.
            SelectedFxxConfig.IOSettings &= 0b_1111_1100;
            SelectedFxxConfig.IOSettings |= (byte)((byte)cbIOPort.SelectedIndex & 0x03);
        }
        private void IOPriority_ValueChanged (object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            if (SelectedFxxConfig == null)
                return;

            if (cbIOPort.SelectedIndex < 0)
                return;
            if (!tbIOPriority.Value.HasValue)
                return;
            SelectedFxxConfig.IOSettings &= 0b_1111_0011;
            // Keeps only the low two bits of the priority and shifts them into bits 2-3; e.g.
            // priority 3 on 0b0001 gives 0b1101, and priority 5 is stored as 1.
            SelectedFxxConfig.IOSettings |= (byte)(((byte)tbIOPriority.Value.Value & 0x03) << 2);
        }
        private void IOPWM_ValueChanged (object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            if (SelectedFxxConfig == null)
                return;

            if (!tbIOPWM.Value.HasValue)
                return;
            // Only a servo key keeps the field's value; off and on reset the field to 0 as well.
            if (cbIOMode_Servo.IsChecked != true)
                return;
            // Adds the 180 offset that FKeys_SelectionChanged subtracts; e.g. a field value of 70
            // stores 250.
            SelectedFxxConfig.IOValue = (ushort)(tbIOPWM.Value + 180).Value;
        }
        /// <summary>
        /// Each radio's Tag picks off (0x0000), on (0xFFFF) or servo, which starts at 180 so the
        /// field reads 0.
        /// </summary>
        private void IOMode_Click (object sender, RoutedEventArgs e)
        {
            switch ((sender as RadioButton).Tag as string) {
            case "0":
                SelectedFxxConfig.IOValue = 0x0000;
                break;
            case "1":
                SelectedFxxConfig.IOValue = 0xFFFF;
                break;
            case "2":
                SelectedFxxConfig.IOValue = 180;
                break;
            }
            // Resetting the field also fires IOPWM_ValueChanged, which stores it only for servo.
            tbIOPWM.Value = 0;
        }

        /// <summary>
        /// Stores the text as the key's name in every mode, including when the selection handlers
        /// set the box from code.
        /// </summary>
        private void FxxName_TextChanged (object sender, TextChangedEventArgs e)
        {
            if (SelectedFxxConfig == null)
                return;
            SelectedFxxConfig.Name = tbName.Text;
        }
    }
}
