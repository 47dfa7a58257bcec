/*
 * Runs the decoder settings page: a tab control whose tab positions double as DecoderSettings
 * values, with each tab's content implementing ICarSettings_UI (Load, Unload, Verify, Save,
 * SavePending). The navigation methods unload the current tab before loading another, and Unload
 * leaves the control with no tab selected. Edits go into the selected car's settings held by
 * CarSystem.Garage and are pushed to the decoder through a modal DecoderSettingsSyncWizard. The
 * main window's overlay is switched on while each wizard runs. ReadAll and WriteAll cover all nine
 * settings groups at once, while Save and Reset handle only the groups behind the current tab.
 */
using IxveTor.Controls.Buttons;
using IxveTor.Controls.Dialogs;
using IxveTor.Data.Car;
using IxveTor.Data.Car.Settings;
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;

namespace _Elvovex_Modell__Car_System.MenuItems.Decoder
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : UserControl, IMenuItem
    {
        /// <summary>
        /// Registers this instance in CarSystem.UI.Decoder.Settings so other code reaches the page
        /// through that shared reference; a later instance replaces it there.
        /// </summary>
        public Settings()
        {
            InitializeComponent();
            CarSystem.UI.Decoder.Settings = this;
        }

        /// <summary>
        /// Unloads first so the tab's own Unload runs and no tab stays selected, then hands
        /// navigation back to the dashboard.
        /// </summary>
        public void Exit() { Unload(); CarSystem.UI.Decoder.Main.GoToDashboard(); }

        /// <summary>
        /// Selects the tab whose position equals the enum value, so the tab order must match the
        /// enum; for example DecoderSettings.Motor (2) picks the third tab. The selected content
        /// must implement ICarSettings_UI, otherwise the as-cast yields null and the Load call
        /// throws.
        /// </summary>
        public void Load(DecoderSettings settings = DecoderSettings.General)
        {
            settingsItems.SelectedIndex = (int)settings;
            ((settingsItems.SelectedItem as TabItem).Content as ICarSettings_UI).Load();
        }

        /// <summary>
        /// Satisfies IMenuItem and always opens the first tab, the General settings.
        /// </summary>
        public void Load()
        {
            settingsItems.SelectedIndex = 0;
            ((settingsItems.SelectedItem as TabItem).Content as ICarSettings_UI).Load();
        }

        /// <summary>
        /// An index of -1 means nothing is loaded, so a second call does nothing instead of
        /// unloading the tab twice.
        /// </summary>
        public void Unload()
        {
            if (settingsItems.SelectedIndex != -1)
            {
                ((ICarSettings_UI)(settingsItems.SelectedItem as TabItem).Content).Unload();
                settingsItems.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Maps the selected tab back to DecoderSettings by its position. If the tab control is not
        /// built yet, or Unload has cleared the selection, it falls back to General.
        /// </summary>
        private DecoderSettings SelectedSettings
        {
            get
            {
                if (settingsItems == null) return DecoderSettings.General;
                if (settingsItems.SelectedIndex < 0) return DecoderSettings.General;

                return (DecoderSettings)settingsItems.SelectedIndex;
            }
        }

        /// <summary>
        /// Unloading and then loading the current tab makes it read the stored settings again,
        /// which Reset_Click relies on to show the freshly reset values.
        /// </summary>
        private void Reload()
        {
            ((settingsItems.SelectedItem as TabItem).Content as ICarSettings_UI).Unload();

            ((settingsItems.SelectedItem as TabItem).Content as ICarSettings_UI).Load();
        }

        /// <summary>
        /// Pushes every group of the selected car to the decoder; the overlay covers the main
        /// window only while the modal wizard runs.
        /// </summary>
        public void WriteAll()
        {
            CarSystem.UI.MainWindow.OverlayEnabled = true;

            // Writes all nine settings groups; the settings array and the action array are paired
            // by position and must have the same length.
            Window syncWizard = new Wizards.DecoderSettingsSyncWizard(CarSystem.Garage.SelectedCar,
                                                                      new CarSettings[] { CarSettings.General, CarSettings.PortMapping, CarSettings.PortMappingE, CarSettings.CarLights,
                                                                                          CarSettings.FxxConfig, CarSettings.MotorProfile, CarSettings.MotorCharacteristics,
                                                                                          CarSettings.MotorMapping, CarSettings.ACC },
                                                                      new Wizards.DecoderSettingsSyncWizard.SyncAction[] { Wizards.DecoderSettingsSyncWizard.SyncAction.Write, Wizards.DecoderSettingsSyncWizard.SyncAction.Write, Wizards.DecoderSettingsSyncWizard.SyncAction.Write,
                                                                                                                           Wizards.DecoderSettingsSyncWizard.SyncAction.Write, Wizards.DecoderSettingsSyncWizard.SyncAction.Write, Wizards.DecoderSettingsSyncWizard.SyncAction.Write,
                                                                                                                           Wizards.DecoderSettingsSyncWizard.SyncAction.Write, Wizards.DecoderSettingsSyncWizard.SyncAction.Write, Wizards.DecoderSettingsSyncWizard.SyncAction.Write })
            { Owner = CarSystem.UI.MainWindow };

            syncWizard.ShowDialog();

            CarSystem.UI.MainWindow.OverlayEnabled = false;
        }

        public void ReadAll()
        {
            CarSystem.UI.MainWindow.OverlayEnabled = true;

            // A new SyncAction array of length nine holds only the enum's default value (0) in
            // every slot, so every group gets the same action. This method is the read-back path.
            Window syncWizard = new Wizards.DecoderSettingsSyncWizard(CarSystem.Garage.SelectedCar,
                                                                      new CarSettings[] { CarSettings.General, CarSettings.PortMapping, CarSettings.PortMappingE, CarSettings.CarLights,
                                                                                          CarSettings.FxxConfig, CarSettings.MotorProfile, CarSettings.MotorCharacteristics,
                                                                                          CarSettings.MotorMapping, CarSettings.ACC },
                                                                      new Wizards.DecoderSettingsSyncWizard.SyncAction[9])
            { Owner = CarSystem.UI.MainWindow };

            syncWizard.ShowDialog();

            CarSystem.UI.MainWindow.OverlayEnabled = false;

            // Only a true dialog result leads to saving. All nine groups are then saved through
            // the garage, in the same order as the array above.
            if (syncWizard.DialogResult.Value)
            {
                CarSystem.Garage.SaveCarSettings(CarSettings.General);
                CarSystem.Garage.SaveCarSettings(CarSettings.PortMapping);
                CarSystem.Garage.SaveCarSettings(CarSettings.PortMappingE);
                CarSystem.Garage.SaveCarSettings(CarSettings.CarLights);
                CarSystem.Garage.SaveCarSettings(CarSettings.FxxConfig);
                CarSystem.Garage.SaveCarSettings(CarSettings.MotorProfile);
                CarSystem.Garage.SaveCarSettings(CarSettings.MotorCharacteristics);
                CarSystem.Garage.SaveCarSettings(CarSettings.MotorMapping);
                CarSystem.Garage.SaveCarSettings(CarSettings.ACC);
            }
        }

        /// <summary>
        /// Restores defaults for the groups behind the current tab in the stored car settings and
        /// saves them. No sync wizard is started, so the decoder keeps its old values until the
        /// next write.
        /// </summary>
        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            // Without a selected car there are no settings to reset.
            if (CarSystem.Garage.SelectedCar == null) return;

            ControlButton choice = OverlayDialog.Display((MetroWindow)Application.Current.MainWindow, (OverlayDialogConfig)TryFindResource("DecoderSettings_ErrorDialog_ResetConfirmation"));

            // Any answer other than Abort counts as confirmation.
            if (choice == ControlButton.Abort) return;

            switch (SelectedSettings)
            {
                case DecoderSettings.General:
                    CarSystem.Garage.SelectedCar.Settings.General.Reset();
                    CarSystem.Garage.SaveCarSettings(CarSettings.General);
                    break;
                case DecoderSettings.PortMapping:
                    // Each of the 16 outputs is mapped back to its own port. For example, index 3
                    // gets PortNumber 3 and the caption "Ausgang [3]". PortMappingE is not touched
                    // here.
                    for (int index = 0; index < 16; index++)
                    {
                        CarSystem.Garage.SelectedCar.Settings.PortMapping[index].PortNumber = index;
                        CarSystem.Garage.SelectedCar.Settings.PortMapping[index].Caption = "Ausgang [" + index + "]";
                    }
                    CarSystem.Garage.SaveCarSettings(CarSettings.PortMapping);
                    break;
                case DecoderSettings.CarLights:
                    // All 7 light entries, and below all 24 function entries, are replaced by
                    // newly constructed objects rather than reset in place.
                    for (int index = 0; index < 7; index++)
                    {
                        CarSystem.Garage.SelectedCar.Settings.CarLights[index] = new CarData_Settings_CarLight();
                    }
                    CarSystem.Garage.SaveCarSettings(CarSettings.CarLights);
                    break;
                case DecoderSettings.FxxConfig:
                    for (int index = 0; index < 24; index++)
                    {
                        CarSystem.Garage.SelectedCar.Settings.FxxConfig[index] = new CarData_Settings_FxxConfig();
                    }
                    CarSystem.Garage.SaveCarSettings(CarSettings.FxxConfig);
                    break;
                // The motor tab also covers General, so that group is reset and saved along with
                // the three motor groups.
                case DecoderSettings.Motor:
                    CarSystem.Garage.SelectedCar.Settings.General.Reset();
                    CarSystem.Garage.SelectedCar.Settings.MotorCharacteristics.Reset();
                    CarSystem.Garage.SelectedCar.Settings.MotorMapping.Reset();
                    CarSystem.Garage.SelectedCar.Settings.MotorProfile.Reset();
                    CarSystem.Garage.SaveCarSettings(CarSettings.General);
                    CarSystem.Garage.SaveCarSettings(CarSettings.MotorProfile);
                    CarSystem.Garage.SaveCarSettings(CarSettings.MotorCharacteristics);
                    CarSystem.Garage.SaveCarSettings(CarSettings.MotorMapping);
                    break;
                case DecoderSettings.ACC:
                    CarSystem.Garage.SelectedCar.Settings.ACC.Reset();
                    CarSystem.Garage.SaveCarSettings(CarSettings.ACC);
                    break;
            }

            // Runs even when no case matched, so the current tab always re-reads the stored values
            // before the notification appears.
            Reload();

            CarSystem.UI.MainWindow.ShowNotification(
                (string)TryFindResource("DecoderSettings_Notification_ResetDone_Title"),
                (string)TryFindResource("DecoderSettings_Notification_ResetDone_Content"),
                (System.Windows.Media.Imaging.BitmapImage)Application.Current.Resources["Icon_OK_Green"], 300, 75, 20, 80, 2000, 1000);
        }

        /// <summary>
        /// Verify gates the whole save: if it fails, nothing is saved or written and the tab keeps
        /// its edits.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            ICarSettings_UI contentUI = (settingsItems.SelectedItem as TabItem).Content as ICarSettings_UI;

            if (contentUI.Verify())
            {
                // Save puts the tab's edits into the car settings first, because the wizard is
                // handed the selected car and writes from it.
                contentUI.Save();

                CarSystem.UI.MainWindow.OverlayEnabled = true;

                Window syncWizard = null;

                switch (SelectedSettings)
                {
                    case DecoderSettings.General:
                        syncWizard = new Wizards.DecoderSettingsSyncWizard(CarSystem.Garage.SelectedCar, CarSettings.General,
                                                                           Wizards.DecoderSettingsSyncWizard.SyncAction.Write)
                        { Owner = CarSystem.UI.MainWindow };
                        break;
                    // The outputs tab edits the extension ports too.
                    case DecoderSettings.PortMapping:
                        syncWizard = new Wizards.DecoderSettingsSyncWizard(CarSystem.Garage.SelectedCar,
                                                                           new CarSettings[] { CarSettings.PortMapping, CarSettings.PortMappingE },
                                                                           new Wizards.DecoderSettingsSyncWizard.SyncAction[] { Wizards.DecoderSettingsSyncWizard.SyncAction.Write, Wizards.DecoderSettingsSyncWizard.SyncAction.Write })
                        { Owner = CarSystem.UI.MainWindow };
                        break;
                    // The lights tab and the function tab each write both of these groups.
                    case DecoderSettings.CarLights:
                    case DecoderSettings.FxxConfig:
                        syncWizard = new Wizards.DecoderSettingsSyncWizard(CarSystem.Garage.SelectedCar,
                                                                           new CarSettings[] { CarSettings.CarLights, CarSettings.FxxConfig },
                                                                           new Wizards.DecoderSettingsSyncWizard.SyncAction[] { Wizards.DecoderSettingsSyncWizard.SyncAction.Write, Wizards.DecoderSettingsSyncWizard.SyncAction.Write })
                        { Owner = CarSystem.UI.MainWindow };
                        break;
                    // Motor edits span General plus the three motor groups, the same four groups
                    // Reset_Click resets for this tab.
                    case DecoderSettings.Motor:
                        syncWizard = new Wizards.DecoderSettingsSyncWizard(CarSystem.Garage.SelectedCar,
                                                                           new CarSettings[] { CarSettings.General, CarSettings.MotorProfile,
                                                                                               CarSettings.MotorCharacteristics, CarSettings.MotorMapping },
                                                                           new Wizards.DecoderSettingsSyncWizard.SyncAction[] { Wizards.DecoderSettingsSyncWizard.SyncAction.Write, Wizards.DecoderSettingsSyncWizard.SyncAction.Write,
                                                                                                                                Wizards.DecoderSettingsSyncWizard.SyncAction.Write, Wizards.DecoderSettingsSyncWizard.SyncAction.Write })
                        { Owner = CarSystem.UI.MainWindow };
                        break;

                    case DecoderSettings.ACC:
                        syncWizard = new Wizards.DecoderSettingsSyncWizard(CarSystem.Garage.SelectedCar, CarSettings.ACC, Wizards.DecoderSettingsSyncWizard.SyncAction.Write)
                        { Owner = CarSystem.UI.MainWindow };
                        break;

                    // A value outside the handled cases shows no wizard.
                    default:
                        return;
                }

                syncWizard.ShowDialog();

                CarSystem.UI.MainWindow.OverlayEnabled = false;
            }
        }

        /// <summary>
        /// With unsaved changes the user may save or discard. Saving happens only when Verify
        /// passes; a failed Verify keeps the page open, and any choice other than Ok exits without
        /// saving.
        /// </summary>
        private void Back_Click(object sender, RoutedEventArgs e)
        {
            ICarSettings_UI contentUI = (settingsItems.SelectedItem as TabItem).Content as ICarSettings_UI;

            if (contentUI.SavePending == true)
            {
                ControlButton choice = OverlayDialog.Display((MetroWindow)Application.Current.MainWindow, (OverlayDialogConfig)TryFindResource("DecoderSettings_ErrorDialog_SavePending"));

                if (choice == ControlButton.Ok)
                {
                    if (contentUI.Verify())
                    {
                        // Save_Click runs Verify again and writes the current tab through the
                        // wizard before the page closes.
                        Save_Click(new object(), new RoutedEventArgs());
                        Exit();
                    }
                }
                else Exit();
            }
            else Exit();
        }

        /// <summary>
        /// Switches to the tab whose position equals the clicked button's ID, with the same
        /// save-or-discard prompt as Back_Click. A failed Verify leaves the current tab loaded.
        /// </summary>
        private void OpenSettings_Click(object sender, RoutedEventArgs e)
        {
            IconButton button = (sender as IconButton);
            ICarSettings_UI contentUI = (settingsItems.SelectedItem as TabItem).Content as ICarSettings_UI;

            if (contentUI.SavePending == true)
            {
                ControlButton choice = OverlayDialog.Display((MetroWindow)Application.Current.MainWindow, (OverlayDialogConfig)TryFindResource("DecoderSettings_ErrorDialog_SavePending"));

                if (choice == ControlButton.Ok)
                {
                    if (contentUI.Verify())
                    {
                        Save_Click(new object(), new RoutedEventArgs());
                        // The old tab is unloaded before Load selects the new one, so only one tab
                        // is loaded at a time.
                        contentUI.Unload();
                        Load((DecoderSettings)button.ID);
                    }
                }
                else
                {
                    contentUI.Unload();
                    Load((DecoderSettings)button.ID);
                }
            }
            else
            {
                contentUI.Unload();
                Load((DecoderSettings)button.ID);
            }
        }
    }
}
