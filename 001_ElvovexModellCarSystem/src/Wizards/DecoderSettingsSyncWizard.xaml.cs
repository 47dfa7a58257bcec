/*
 * Shows a progress window while one car's decoder settings are read from, or written to, the
 * decoder one group at a time. The constructors store the car, the setting groups and a parallel
 * list of read or write actions, and start a spinning arc. When the window loads, the decoder is
 * put into sync mode and each group is handled on a worker thread. Processing stops at the first
 * group that fails. Sync mode is then closed, and the window shows a green or red result, sets
 * DialogResult and closes.
 */
using IxveTor.Controls.Dialogs;
using IxveTor.Data.Car;
using MahApps.Metro.Controls;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace _Elvovex_Modell__Car_System.Wizards
{
    public partial class DecoderSettingsSyncWizard : MetroWindow
    {
        /// <summary>
        /// Chooses, for each setting group, whether the decoder's values are copied into CarData
        /// (Read) or CarData's values are sent to the decoder (Write).
        /// </summary>
        public enum SyncAction
        {
            Read, Write
        }
        /// <summary>
        /// The car being synced; Read replaces sub-objects of CarData.Settings with the values read
        /// from the decoder.
        /// </summary>
        private CarData CarData { get; set; }
        /// <summary>
        /// Parallel to Settings: Actions[i] is applied to Settings[i], so this array must be at
        /// least as long as Settings or the load loop throws an index error.
        /// </summary>
        private SyncAction[] Actions { get; set; }
        private CarSettings[] Settings { get; set; }

        /// <summary>
        /// Start Animation of Rotating Arc
        /// </summary>
        public void StartAnimation()
        {
            // Width of the visible arc segment in degrees.
            int angle = 20;
            // Init Animation
            var firstGoAround = new System.Windows.Media.Animation.DoubleAnimation(360, TimeSpan.FromSeconds(1));
            // The end angle is animated to 360 + 20 = 380 while the start goes to 360, so the two
            // stay 20 degrees apart and a fixed-width segment turns once per second.
            var secondGoAround = new System.Windows.Media.Animation.DoubleAnimation(360 + angle, TimeSpan.FromSeconds(1));
            firstGoAround.RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever;
            secondGoAround.RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever;
            // Set Start State for Animation
            statusArc.StartAngle = 0;
            // The animations have no From value, so they start from these base values: start 0 →
            // 360 and end 20 → 380.
            statusArc.EndAngle = angle;
            // Start Animation
            statusArc.BeginAnimation(Microsoft.Expression.Shapes.Arc.StartAngleProperty, firstGoAround);
            statusArc.BeginAnimation(Microsoft.Expression.Shapes.Arc.EndAngleProperty, secondGoAround);
        }
        /// <summary>
        /// Shows which setting group is being processed and whether it is being read or written. It
        /// is called from the worker threads started in DialogWindow_Loaded, so every UI change is
        /// marshalled through Dispatcher.Invoke. TryFindResource yields null when a text resource
        /// is missing, but FindResource throws when an icon is missing; an unmatched enum value
        /// leaves the previous label and icon in place.
        /// </summary>
        public void SetIcon( CarSettings settings, SyncAction action)
        {
            switch (settings)
            {
                case CarSettings.General:
                    Dispatcher.Invoke(() =>
                    {
                        settingsText.Text = (string)TryFindResource("DecoderSettings_SettingsGroup_General");
                        settingsIcon.Source = (BitmapImage)FindResource("Icon_SwissArmyKnife");
                    });
                    break;
                case CarSettings.PortMapping:
                // Both port mapping groups share one label and icon.
                case CarSettings.PortMappingE:
                    Dispatcher.Invoke(() =>
                    {
                        settingsText.Text = (string)TryFindResource("DecoderSettings_SettingsGroup_PortMapping");
                        settingsIcon.Source = (BitmapImage)FindResource("Icon_Circuit");
                    });
                    break;
                case CarSettings.CarLights:
                    Dispatcher.Invoke(() =>
                    {
                        settingsText.Text = (string)TryFindResource("DecoderSettings_SettingsGroup_CarLights");
                        settingsIcon.Source = (BitmapImage)FindResource("Icon_CarFrontBlue");
                    });
                    break;
                case CarSettings.FxxConfig:
                    Dispatcher.Invoke(() =>
                    {
                        settingsText.Text = (string)TryFindResource("DecoderSettings_SettingsGroup_Functions");
                        settingsIcon.Source = (BitmapImage)FindResource("Icon_LightBulbOn");
                    });
                    break;
                case CarSettings.MotorCharacteristics:
                    Dispatcher.Invoke(() =>
                    {
                        settingsText.Text = (string)TryFindResource("DecoderSettings_SettingsGroup_MotorCharacteristics");
                        settingsIcon.Source = (BitmapImage)FindResource("Icon_SineWave");
                    });
                    break;
                case CarSettings.MotorMapping:
                    Dispatcher.Invoke(() =>
                    {
                        settingsText.Text = (string)TryFindResource("DecoderSettings_SettingsGroup_MotorMapping");
                        settingsIcon.Source = (BitmapImage)FindResource("Icon_Engine");
                    });
                    break;
                case CarSettings.MotorProfile:
                    Dispatcher.Invoke(() =>
                    {
                        settingsText.Text = (string)TryFindResource("DecoderSettings_SettingsGroup_MotorProfile");
                        settingsIcon.Source = (BitmapImage)FindResource("Icon_Tacho");
                    });
                    break;
                case CarSettings.ACC:
                    Dispatcher.Invoke(() =>
                    {
                        settingsText.Text = (string)TryFindResource("DecoderSettings_SettingsGroup_ACC");
                        settingsIcon.Source = (BitmapImage)FindResource("Icon_ACC_OneCar");
                    });
                    break;
            }
            switch(action)
            {
                case SyncAction.Read:
                    Dispatcher.Invoke(() =>
                    {
                        statusText.Text = (string)TryFindResource("DecoderSettingsSyncWizard_Label_State_Reading");
                        statusIcon.Source = (BitmapImage)FindResource("Icon_Search");
                    });
                    break;
                case SyncAction.Write:
                    Dispatcher.Invoke(() =>
                    {
                        statusText.Text = (string)TryFindResource("DecoderSettingsSyncWizard_Label_State_Writing");
                        statusIcon.Source = (BitmapImage)FindResource("Icon_DecoderUpdate_Save");
                    });
                    break;
            }
        }

        /// <summary>
        /// Single-group form: wraps the one setting group and action into one-element arrays so the
        /// load loop treats both constructors alike.
        /// </summary>
        public DecoderSettingsSyncWizard(CarData carData, CarSettings settings, SyncAction action)
        {
            InitializeComponent();
            CarData = carData;
            // Throws if carData is null, so the null check in DialogWindow_Loaded is only reached
            // if CarData is null after construction.
            header.Header = CarData.Settings.General.Name;
            Settings = new CarSettings[] { settings };
            Actions = new SyncAction[] { action };
            StartAnimation();
        }
        /// <summary>
        /// The caller pairs settings[i] with actions[i]; with an empty settings array no group
        /// runs, Success stays false and the window ends in the error state.
        /// </summary>
        public DecoderSettingsSyncWizard(CarData carData, CarSettings[] settings, SyncAction[] actions)
        {
            InitializeComponent();
            CarData = carData;
            header.Header = CarData.Settings.General.Name;
            Settings = settings;
            Actions = actions;
            StartAnimation();
        }

        /// <summary>
        /// Sends one setting group from CarData to the decoder, retrying up to three times. After
        /// the first accepted write, it saves the decoder-side sections that hold that group, then
        /// returns true. It returns false only after three rejected writes.
        /// </summary>
        private bool WriteSettings(IxveTor.Communication.Controller_DEC decoder, CarSettings settings)
        {
            SetIcon(settings, SyncAction.Write);
            // Declared dynamic so that one Write call accepts whichever settings object the switch
            // picks.
            dynamic data = null;
            switch (settings)
            {
                case CarSettings.General:
                    data = CarData.Settings.General;
                    break;
                case CarSettings.PortMapping:
                    data = CarData.Settings.PortMapping;
                    break;
                case CarSettings.PortMappingE:
                    data = CarData.Settings.PortMappingE;
                    break;
                case CarSettings.CarLights:
                    data = CarData.Settings.CarLights;
                    break;
                case CarSettings.FxxConfig:
                    data = CarData.Settings.FxxConfig;
                    break;
                case CarSettings.MotorCharacteristics:
                    data = CarData.Settings.MotorCharacteristics;
                    break;
                case CarSettings.MotorMapping:
                    data = CarData.Settings.MotorMapping;
                    break;
                case CarSettings.MotorProfile:
                    data = CarData.Settings.MotorProfile;
                    break;
                case CarSettings.ACC:
                    data = CarData.Settings.ACC;
                    break;
            }
            // Three attempts in all; a later attempt runs only when the earlier one returned
            // false.
            for (int i = 0; i < 3; i++)
            {
                var written = IxveTor.Communication.Settings.DecoderSettings.Write(decoder, settings, data);
                if (written)
                {
                    switch (settings)
                    {
                        case CarSettings.General:
                            // The General group is persisted to three decoder sections: General,
                            // Macros and PortMapping.
                            decoder.Settings.Save(IxveTor.Communication.Controller_DEC_Settings.Settings.General);
                            decoder.Settings.Save(IxveTor.Communication.Controller_DEC_Settings.Settings.Macros);
                            decoder.Settings.Save(IxveTor.Communication.Controller_DEC_Settings.Settings.PortMapping);
                            break;
                        case CarSettings.PortMapping:
                        case CarSettings.PortMappingE:
                            decoder.Settings.Save(IxveTor.Communication.Controller_DEC_Settings.Settings.PortMapping);
                            break;
                        case CarSettings.CarLights:
                            // CarLights, MotorCharacteristics, MotorMapping and MotorProfile have
                            // no section of their own here and are saved with the General section.
                            decoder.Settings.Save(IxveTor.Communication.Controller_DEC_Settings.Settings.General);
                            break;
                        case CarSettings.FxxConfig:
                            decoder.Settings.Save(IxveTor.Communication.Controller_DEC_Settings.Settings.FxxConfig);
                            break;
                        case CarSettings.MotorCharacteristics:
                            decoder.Settings.Save(IxveTor.Communication.Controller_DEC_Settings.Settings.General);
                            break;
                        case CarSettings.MotorMapping:
                            decoder.Settings.Save(IxveTor.Communication.Controller_DEC_Settings.Settings.General);
                            break;
                        case CarSettings.MotorProfile:
                            decoder.Settings.Save(IxveTor.Communication.Controller_DEC_Settings.Settings.General);
                            break;
                        case CarSettings.ACC:
                            // ACC values are persisted in the Macros section.
                            decoder.Settings.Save(IxveTor.Communication.Controller_DEC_Settings.Settings.Macros);
                            break;
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Reads one setting group from the decoder into CarData, retrying up to three times. A
        /// null result counts as a failed read; the first non-null result replaces the matching
        /// CarData.Settings property and the method returns true.
        /// </summary>
        private bool ReadSettings(IxveTor.Communication.Controller_DEC decoder, CarSettings settings)
        {
            SetIcon(settings, SyncAction.Read);
            for (int i = 0; i < 3; i++)
            {
                // The result is dynamic, so its conversion to the target property's type is
                // checked only at run time when it is assigned below.
                dynamic data = IxveTor.Communication.Settings.DecoderSettings.Read(decoder, settings);
                if (data!=null)
                {
                    switch (settings)
                    {
                        case CarSettings.General:
                            CarData.Settings.General = data;
                            break;
                        case CarSettings.PortMapping:
                            CarData.Settings.PortMapping = data;
                            break;
                        case CarSettings.PortMappingE:
                            CarData.Settings.PortMappingE = data;
                            break;
                        case CarSettings.CarLights:
                            CarData.Settings.CarLights = data;
                            break;
                        case CarSettings.FxxConfig:
                            CarData.Settings.FxxConfig = data;
                            break;
                        case CarSettings.MotorCharacteristics:
                            CarData.Settings.MotorCharacteristics = data;
                            break;
                        case CarSettings.MotorMapping:
                            CarData.Settings.MotorMapping = data;
                            break;
                        case CarSettings.MotorProfile:
                            CarData.Settings.MotorProfile = data;
                            break;
                        case CarSettings.ACC:
                            CarData.Settings.ACC = data;
                            break;
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Result of the last processed group. The loop stops at the first false, and the reset,
        /// result colours and DialogResult all depend on it.
        /// </summary>
        private bool Success { get; set; }
        /// <summary>
        /// Runs the whole sync as async void, so the window stays responsive while each group is
        /// processed in the background. The decoder is put into sync mode before the loop and taken
        /// out afterwards whether or not the loop succeeded.
        /// </summary>
        private async void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (CarData == null)
            {
                Close();
                return;
            }
            // Set Decoder In Sync Mode
            CarSystem.Master.RF.Control.Garage_Car_UpdateState(IxveTor.Communication.DataDir.Set, (UInt16)CarData.Address, false);
            // The decoder is looked up by the car's address, the same address used for the
            // sync-mode calls.
            var decoder = CarSystem.Master.Decoder[CarData.Address];
            // Reset before the loop so that a run with no groups reports failure.
            Success = false;
            // Groups run strictly one after another: each task is awaited before i advances. That
            // is also why the lambdas can read the shared loop variable i and still see the
            // current index.
            for (int i = 0; i < Settings.Length; i++)
            {
                switch (Actions[i])
                {
                    case SyncAction.Read:
                        // Read and write calls block on decoder communication, so they run on the
                        // thread pool after a 200 ms pause rather than on the UI thread.
                        Success = await Task.Run<bool>(async () =>
                        {
                            await Task.Delay(200);
                            return ReadSettings(decoder, Settings[i]);
                        });
                        break;
                    case SyncAction.Write:
                        Success = await Task.Run<bool>(async () =>
                        {
                            await Task.Delay(200);
                            return WriteSettings(decoder, Settings[i]);
                        });
                        break;
                }
                // Later groups are skipped after a failure, so groups before it stay written or
                // read and groups after it are not touched.
                if (!Success)
                {
                    break;
                }
            }
            // Reset The Decoder
            if (Success)
            {
                // The decoder is reset only when every group succeeded.
                decoder.General.Reset();
            }
            // Close Sync Mode
            CarSystem.Master.RF.Control.Garage_Car_UpdateState(IxveTor.Communication.DataDir.Set, (UInt16)CarData.Address, true);
            // Stop Animation
            statusArc.BeginAnimation(Microsoft.Expression.Shapes.Arc.StartAngleProperty, null);
            // Passing null removes the running animations so the angles set below take effect.
            statusArc.BeginAnimation(Microsoft.Expression.Shapes.Arc.EndAngleProperty, null);
            // Create Full Circle
            statusArc.StartAngle = 0;
            statusArc.EndAngle = 360;
            // Set Icons
            if (Success)
            {
                // Success: green full circle with an OK icon; the group label is cleared and the
                // action icon hidden.
                statusArc.Fill = Brushes.Lime;
                statusText.Text = (string)TryFindResource("DecoderSettingsSyncWizard_Label_Result_OK");
                settingsIcon.Source = (BitmapImage)FindResource("Icon_OK_Green");
                settingsText.Text = "";
                statusIcon.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                // Failure: red full circle with a delete icon, using the same layout as the
                // success case.
                statusArc.Fill = Brushes.Red;
                statusText.Text = (string)TryFindResource("DecoderSettingsSyncWizard_Label_Result_Error");
                settingsIcon.Source = (BitmapImage)FindResource("Icon_Delete");
                settingsText.Text = "";
                statusIcon.Visibility = System.Windows.Visibility.Hidden;
            }
            // Short pause so the final state is visible before the window closes.
            await Task.Delay(250);
            // The caller reads this as the overall outcome of the sync; in WPF, setting
            // DialogResult is only allowed on a window opened with ShowDialog.
            DialogResult = Success;
            Close();
        }
    }
}
