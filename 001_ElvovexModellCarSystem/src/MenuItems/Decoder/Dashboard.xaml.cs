/*
 * Shows the selected car's decoder state as a WPF control and turns the user's clicks into events
 * for whoever subscribes. The constructor registers the control in CarSystem.UI.Decoder.Dashboard,
 * wires the tachometer's requests and sizes both plots to 120 points. Load copies the DCC state,
 * the 24 function-key configurations, the telemetry history and the general settings from
 * CarSystem.Garage.SelectedCar, then subscribes to that car's telemetry. Unload drops the
 * subscription. The function, light and override keys undo their own toggle on click, so what they
 * show changes only when the subscriber sets the write-only properties such as Functions,
 * LightState or DCCOverride. Name, description, icon, import and export write straight into the
 * garage's settings and StorageManager.
 */
using IxveTor.Controls.Buttons;
using IxveTor.Controls.Tachometer;
using IxveTor.Controls.XYPlot;
using IxveTor.Data.Car;
using IxveTor.Data.Car.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Brush = System.Windows.Media.Brush;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;
using UserControl = System.Windows.Controls.UserControl;

namespace _Elvovex_Modell__Car_System.MenuItems.Decoder
{
    public partial class Dashboard : UserControl, IMenuItem
    {
        //Int: SpeedT
        public delegate void SpeedStepArcClickedEvent(object sender, int speedT);
        //Int: SpeedT
        public event SpeedStepArcClickedEvent SpeedStepArcClicked;

        /// <summary>
        /// Carries no direction at all, so the listener must work out the new one from its own
        /// state.
        /// </summary>
        public delegate void DirArrowClickedEvent(object sender);
        public event DirArrowClickedEvent DirArrowClicked;

        //Int: ID
        public delegate void FunctionButtonClickedEvent(object sender, int buttonID);
        /// <summary>
        /// Raised with a zero-based index taken from the button's Fxx text; FunctionButton_Click
        /// shows how it is derived.
        /// </summary>
        public event FunctionButtonClickedEvent FunctionButtonClicked;

        /// <summary>
        /// This and the following click events carry only the sender. Each is raised once per
        /// click, after the button's own toggle has been undone.
        /// </summary>
        public delegate void LightStateButtonClickedEvent(object sender);
        public event LightStateButtonClickedEvent LightStateButtonClicked;

        public delegate void DCCOverrideButtonClickedEvent(object sender);
        public event DCCOverrideButtonClickedEvent DCCOverrideButtonClicked;

        public delegate void ResetButtonClickedEvent(object sender);
        public event ResetButtonClickedEvent ResetButtonClicked;

        public delegate void EmergencyStopButtonClickedEvent(object sender);
        public event EmergencyStopButtonClickedEvent EmergencyStopButtonClicked;

        public Dashboard()
        {
            InitializeComponent();
            // The control stores itself in this static slot so other code can reach it. If a
            // second Dashboard is constructed, it replaces the reference.
            CarSystem.UI.Decoder.Dashboard = this;

            //Set the Event(s)
            tachometer.SpeedRequested += Tachometer_SpeedRequested;
            // Both handlers only pass the request on to this control's own events.
            tachometer.DirToggleRequested += Tachometer_DirToggleRequested;

            //Setup the LivePlot(s)
            speedPlot.Setup(120, Dashboard_PlotConfigurations.Speed);
            voltagePlot.Setup(120, Dashboard_PlotConfigurations.Voltage);
        }

        public void Load()
        {
            // With no selected car nothing changes, so the controls keep whatever the previous car
            // showed and no telemetry handler is added.
            if (CarSystem.Garage.SelectedCar == null)
                return;

            SpeedStepC = CarSystem.Garage.SelectedCar.DCC.SpeedC;
            SpeedStepT = CarSystem.Garage.SelectedCar.DCC.SpeedT;
            DirC = CarSystem.Garage.SelectedCar.DCC.DirC;
            DirT = CarSystem.Garage.SelectedCar.DCC.DirT;
            DCCOverride = CarSystem.Garage.SelectedCar.DCC.Override;
            LightState = CarSystem.Garage.SelectedCar.DCC.LightState;

            // Index i stands for one function key. Column 0 of the icon array is the on icon and
            // column 1 the off icon. An entry stays null when Settings or FxxConfig is missing,
            // when FxxConfig[i] is null, or when its mode or light function matches no case below.
            // The setters then pass those nulls to the buttons.
            string[] fx_names = new string[24];
            BitmapImage[,] fx_icons = new BitmapImage[24, 2];
            
            // These null checks cover only this loop. Settings.General is read further down inside
            // a try.
            if (CarSystem.Garage.SelectedCar.Settings != null && CarSystem.Garage.SelectedCar.Settings.FxxConfig != null)
            {
                for (int i = 0; i < 24; i++)
                {
                    if (CarSystem.Garage.SelectedCar.Settings.FxxConfig[i] != null)
                    {
                        // Only Custom and TrainDepartureLight give a key different on and off
                        // icons; every other case uses one icon for both states. Keys in a
                        // disabled state show the delete icon.
                        switch (CarSystem.Garage.SelectedCar.Settings.FxxConfig[i].FxxMode)
                        {
                            case FxxMode.Disabled:
                                // TryFindResource returns null for a missing key, and a null cast
                                // to string or BitmapImage is still null, so a missing resource
                                // leaves the tooltip or icon empty rather than throwing.
                                fx_names[i] = (string)TryFindResource("DecoderDashboard_FxxToolTip_Disabled");
                                fx_icons[i, 0] = (BitmapImage)TryFindResource("Icon_Delete");
                                fx_icons[i, 1] = (BitmapImage)TryFindResource("Icon_Delete");
                                break;

                            case FxxMode.Custom:
                                // Custom, TrainDepartureLight and DCCFunctionSimulation show the
                                // car's own configured name. The other cases use resource strings.
                                fx_names[i] = CarSystem.Garage.SelectedCar.Settings.FxxConfig[i].Name;
                                fx_icons[i, 0] = (BitmapImage)TryFindResource("Icon_LightBulbOn");
                                fx_icons[i, 1] = (BitmapImage)TryFindResource("Icon_LightBulbOff");
                                break;

                            case FxxMode.PreDefined:
                                // A predefined key picks its tooltip and icon from its light
                                // function. A light function missing from this switch leaves the
                                // key's entries null.
                                switch (CarSystem.Garage.SelectedCar.Settings.FxxConfig[i].LightFunction)
                                {
                                    case LightFunction.Disabled:
                                        fx_names[i] = (string)TryFindResource("DecoderDashboard_FxxToolTip_Disabled");
                                        fx_icons[i, 0] = (BitmapImage)TryFindResource("Icon_Delete");
                                        fx_icons[i, 1] = (BitmapImage)TryFindResource("Icon_Delete");
                                        break;

                                    case LightFunction.Cabin:
                                        fx_names[i] = (string)TryFindResource("DecoderDashboard_FxxToolTip_Cabin");
                                        fx_icons[i, 0] = (BitmapImage)TryFindResource("Icon_Sun_Yellow");
                                        fx_icons[i, 1] = (BitmapImage)TryFindResource("Icon_Sun_Yellow");
                                        break;

                                    case LightFunction.FoglightFront:
                                        fx_names[i] = (string)TryFindResource("DecoderDashboard_FxxToolTip_FogLight");
                                        fx_icons[i, 0] = (BitmapImage)TryFindResource("Icon_CarLight_FogLight");
                                        fx_icons[i, 1] = (BitmapImage)TryFindResource("Icon_CarLight_FogLight");
                                        break;

                                    case LightFunction.FlasherWarning:
                                        fx_names[i] = (string)TryFindResource("DecoderDashboard_FxxToolTip_Hazard");
                                        fx_icons[i, 0] = (BitmapImage)TryFindResource("Icon_CarLight_Hazard");
                                        fx_icons[i, 1] = (BitmapImage)TryFindResource("Icon_CarLight_Hazard");
                                        break;

                                    case LightFunction.HighBeam:
                                        fx_names[i] = (string)TryFindResource("DecoderDashboard_FxxToolTip_HighBeam");
                                        fx_icons[i, 0] = (BitmapImage)TryFindResource("Icon_CarLight_HighBeam");
                                        fx_icons[i, 1] = (BitmapImage)TryFindResource("Icon_CarLight_HighBeam");
                                        break;

                                    case LightFunction.FlasherLeft:
                                        fx_names[i] = (string)TryFindResource("DecoderDashboard_FxxToolTip_IndLeft");
                                        fx_icons[i, 0] = (BitmapImage)TryFindResource("Icon_CarLight_IndL");
                                        fx_icons[i, 1] = (BitmapImage)TryFindResource("Icon_CarLight_IndL");
                                        break;
                                    case LightFunction.FlasherRight:
                                        fx_names[i] = (string)TryFindResource("DecoderDashboard_FxxToolTip_IndRight");
                                        fx_icons[i, 0] = (BitmapImage)TryFindResource("Icon_CarLight_IndR");
                                        fx_icons[i, 1] = (BitmapImage)TryFindResource("Icon_CarLight_IndR");
                                        break;

                                    case LightFunction.Park:
                                        fx_names[i] = (string)TryFindResource("DecoderDashboard_FxxToolTip_Park");
                                        fx_icons[i, 0] = (BitmapImage)TryFindResource("Icon_CarLight_ParkingLight");
                                        fx_icons[i, 1] = (BitmapImage)TryFindResource("Icon_CarLight_ParkingLight");
                                        break;

                                    case LightFunction.FoglightRear:
                                        fx_names[i] = (string)TryFindResource("DecoderDashboard_FxxToolTip_RearFogLight");
                                        fx_icons[i, 0] = (BitmapImage)TryFindResource("Icon_CarLight_RearFogLight");
                                        fx_icons[i, 1] = (BitmapImage)TryFindResource("Icon_CarLight_RearFogLight");
                                        break;
                                }
                                break;

                            case FxxMode.TrainDepartureLight:
                                fx_names[i] = CarSystem.Garage.SelectedCar.Settings.FxxConfig[i].Name;
                                fx_icons[i, 0] = (BitmapImage)TryFindResource("Icon_Fiat500");
                                fx_icons[i, 1] = (BitmapImage)TryFindResource("Icon_ACC_OneCar");
                                break;

                            case FxxMode.DCCFunctionSimulation:
                                fx_names[i] = CarSystem.Garage.SelectedCar.Settings.FxxConfig[i].Name;
                                fx_icons[i, 0] = (BitmapImage)TryFindResource("Icon_Plug");
                                fx_icons[i, 1] = (BitmapImage)TryFindResource("Icon_Plug");
                                break;
                        }
                    }
                }   
            }

            // Each array has exactly the shape its setter checks for (24 names, 24 x 2 icons), so
            // all 24 keys are updated every time.
            FxxButtonNames = fx_names;
            FxxButtonIcons = fx_icons;

            //Reset the LivePlot(s) to the selected car's history (as long as the plots, 120 points)
            SpeedPoints = CarSystem.Garage.SelectedCar.Telemetry.SpeedStepPoints;
            // ConvertAll builds a new list of doubles because VoltagePoints takes List<double>;
            // the telemetry list itself is not changed.
            VoltagePoints = CarSystem.Garage.SelectedCar.Telemetry.VoltagePoints.ConvertAll(value => (double)value);
            speedPlot.Reset();
            voltagePlot.Reset();
            
            // Any exception while reading the name, description or icon, such as a null Settings
            // or General, blanks all three fields.
            try
            {
                tbName.Text = CarSystem.Garage.SelectedCar.Settings.General.Name;
                tbDescription.Text = CarSystem.Garage.SelectedCar.Settings.General.Description;
                btCarIcon.Icon = StorageManager.Icons.Get(CarSystem.Garage.SelectedCar.Settings.General.IconName);
            }
            catch
            {
                tbName.Text = "";
                tbDescription.Text = "";
                btCarIcon.Icon = null;
            }

            // Removing the handler before adding it keeps a repeated Load from attaching it twice.
            // Removing a handler that is not attached does nothing.
            CarSystem.Garage.SelectedCar.Telemetry.PropertyChanged -= DecoderStatus_PropertyChanged;
            CarSystem.Garage.SelectedCar.Telemetry.PropertyChanged += DecoderStatus_PropertyChanged;
        }

        /// <summary>
        /// Detaches from whichever car is selected now, so call it while the car that Load
        /// subscribed to is still the selected one.
        /// </summary>
        public void Unload()
        {
            if (CarSystem.Garage.SelectedCar != null)
                CarSystem.Garage.SelectedCar.Telemetry.PropertyChanged -= DecoderStatus_PropertyChanged;
        }

        /// <summary>
        /// Replaces every point with the list, using the position as x. For example [0, 5, 12]
        /// gives (0,0), (1,5) and (2,12). ForceUpdate is called once after all points are added,
        /// not per point. A null list throws at value.Count.
        /// </summary>
        public List<int> SpeedPoints
        {
            set
            {
                speedPlot.ClearPoints();

                for (int i = 0; i < value.Count; i++)
                    speedPlot.AddPoint(new PlotPoint(Dashboard_PlotConfigurations.Speed.Point, "", i, value[i]));

                speedPlot.ForceUpdate();
            }
        }

        /// <summary>
        /// Works like SpeedPoints, with double values for the voltage plot.
        /// </summary>
        public List<double> VoltagePoints
        {
            set
            {
                voltagePlot.ClearPoints();

                for (int i = 0; i < value.Count; i++)
                    voltagePlot.AddPoint(new PlotPoint(Dashboard_PlotConfigurations.Voltage.Point, "", i, value[i]));

                voltagePlot.ForceUpdate();
            }
        }

        /// <summary>
        /// A null array, or one that is not exactly 24 long, is ignored and leaves the keys
        /// unchanged. Child i of fKeys gets element i, so the first 24 children must be
        /// FunctionButtons. Any other child there makes the as-cast null, and the assignment
        /// throws.
        /// </summary>
        public string[] FxxButtonNames
        {
            set
            {
                if (value == null || value.Length != 24)
                    return;

                for (int i = 0; i < 24; i++)
                    (fKeys.Children[i] as FunctionButton).FxxName = value[i];
            }
        }

        /// <summary>
        /// Accepts only a 24 x 2 array, with the on icon in column 0 and the off icon in column 1.
        /// Any other shape is ignored.
        /// </summary>
        public BitmapImage[,] FxxButtonIcons
        {
            set
            {
                if (value == null || value.GetLength(0) != 24 || value.GetLength(1) != 2)
                    return;

                for (int i = 0; i < 24; i++)
                {
                    (fKeys.Children[i] as FunctionButton).OnIcon = value[i, 0];
                    (fKeys.Children[i] as FunctionButton).OffIcon = value[i, 1];
                }
            }
        }

        /// <summary>
        /// These write-only properties just pass the value to the tachometer. The dashboard keeps
        /// no copy, so nothing can be read back from it.
        /// </summary>
        public int SpeedStepT { set { tachometer.SpeedStepT = value; } }

        public int SpeedStepC { set { tachometer.SpeedStepC = value; } }

        public int DirT { set { tachometer.DirT = value; } }

        public int DirC { set { tachometer.DirC = value; } }

        public int Battery { set { tachometer.Battery = value; } }

        public double Temperature { set { tachometer.Temperature = value; } }

        public int MotorVoltage { set { tachometer.MotorVoltage = value; } }

        public double Range { set { tachometer.Range = value; } }

        /// <summary>
        /// Item1 is the forward array and Item2 the backward one. A null tuple, or an exception
        /// from either tachometer setter, puts 29-element zero arrays on both sides. This happens
        /// even if the forward array was already set.
        /// </summary>
        public Tuple<int[], int[]> RealWorldSpeed
        {
            set
            {
                try
                {
                    tachometer.RealWorldSpeedF = value.Item1;
                    tachometer.RealWorldSpeedB = value.Item2;
                }
                catch
                {
                    tachometer.RealWorldSpeedF = new int[29];
                    tachometer.RealWorldSpeedB = new int[29];
                }
            }
        }

        /// <summary>
        /// Bits 0 to 23 check function keys 0 to 23. Bits 24 to 27 drive the four status frames: a
        /// set bit gives a green border and a full-opacity icon, a clear bit a red border and 0.25
        /// opacity. Bits 28 to 31 are not read. For example, 0x01000005 checks keys 0 and 2, turns
        /// status 1 green and turns statuses 2 to 4 red.
        /// </summary>
        public uint Functions
        {
            set
            {
                for (int i = 0; i < 24; i++)
                    (fKeys.Children[i] as FunctionButton).IsChecked = ((value >> i) & 1) != 0;

                for (int i = 24; i < 28; i++)
                {
                    if (((value >> i) & 1) != 0)
                    {
                        switch (i - 24)
                        {
                            case 0: statusFrame_1.BorderBrush = Brushes.Green; statusIcon_1.Opacity = 1; break;
                            case 1: statusFrame_2.BorderBrush = Brushes.Green; statusIcon_2.Opacity = 1; break;
                            case 2: statusFrame_3.BorderBrush = Brushes.Green; statusIcon_3.Opacity = 1; break;
                            case 3: statusFrame_4.BorderBrush = Brushes.Green; statusIcon_4.Opacity = 1; break;
                        }
                    }
                    else
                    {
                        switch (i - 24)
                        {
                            case 0: statusFrame_1.BorderBrush = Brushes.Red; statusIcon_1.Opacity = 0.25; break;
                            case 1: statusFrame_2.BorderBrush = Brushes.Red; statusIcon_2.Opacity = 0.25; break;
                            case 2: statusFrame_3.BorderBrush = Brushes.Red; statusIcon_3.Opacity = 0.25; break;
                            case 3: statusFrame_4.BorderBrush = Brushes.Red; statusIcon_4.Opacity = 0.25; break;
                        }
                    }
                }
            }
        }

        public bool LightState { set { btLightState.IsChecked = value; } }

        public bool DCCOverride { set { btDCCOverride.IsChecked = value; } }

        /// <summary>
        /// Runs on whatever thread raises PropertyChanged. The plot updates therefore go through
        /// Dispatcher.Invoke, which blocks that thread until the UI thread has run them.
        /// </summary>
        public void DecoderStatus_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CarData_Telemetry status = sender as CarData_Telemetry;
            // Senders that are not CarData_Telemetry are ignored.
            if (status == null)
                return;

            //Do not touch the Dispatcher if not needed...
            switch (e.PropertyName)
            {
                case "Voltage":
                    // status.Voltage is read inside the lambda on the UI thread, so the plotted
                    // value is the one current when the lambda runs.
                    Dispatcher.Invoke(() => { voltagePlot.AddLivePoint(status.Voltage); });
                    break;
                // CPUTemp and any unlisted property name return without using the Dispatcher.
                case "CPUTemp":
                    break;
                case "SpeedStep":
                    Dispatcher.Invoke(() => { speedPlot.AddLivePoint(status.SpeedStep); });
                    break;

            }
        }

        private void Tachometer_SpeedRequested(object sender, int speedT)
        {
            // The tachometer's shown speed is not changed here; it moves only when SpeedStepT is
            // set.
            SpeedStepArcClicked?.Invoke(sender, speedT);
        }

        private void Tachometer_DirToggleRequested(object sender)
        {
            DirArrowClicked?.Invoke(sender);
        }

        private void FunctionButton_Click(object sender, RoutedEventArgs e)
        {
            FunctionButton button = sender as FunctionButton;
            // The ToggleButton has flipped itself before Click; flipping it back keeps the key at
            // the car's state, which the owner of FunctionButtonClicked (given the zero-based
            // index) sends back through Functions.
            button.IsChecked = !button.IsChecked;

            e.Handled = true;

            // The first character of Fxx is dropped, the rest is parsed, and one is subtracted.
            // Fxx "F12" gives 12 - 1 = 11. Text that does not parse throws from Convert.ToInt32.
            FunctionButtonClicked?.Invoke(sender, Convert.ToInt32(button.Fxx.Substring(1)) - 1);
        }

        private void LightState_Click(object sender, RoutedEventArgs e)
        {
            // As with the function keys, the key keeps the car's state until LightState sets the new
            // one.
            btLightState.IsChecked = !btLightState.IsChecked;

            // Marking the click handled stops the routed Click event from bubbling further up the
            // element tree.
            e.Handled = true;

            LightStateButtonClicked?.Invoke(sender);
        }

        private void DCCOverride_Click(object sender, RoutedEventArgs e)
        {
            // Kept at the car's state the same way, until DCCOverride sets the new one.
            btDCCOverride.IsChecked = !btDCCOverride.IsChecked;

            e.Handled = true;

            DCCOverrideButtonClicked?.Invoke(sender);
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            // Reset and emergency stop are flipped back too. Nothing in this control sets them
            // afterwards, so they keep the state they had before the click.
            btReset.IsChecked = !btReset.IsChecked;

            e.Handled = true;

            ResetButtonClicked?.Invoke(sender);
        }

        private void EmergencyStop_Click(object sender, RoutedEventArgs e)
        {
            btEmergencyStop.IsChecked = !btEmergencyStop.IsChecked;

            e.Handled = true;

            EmergencyStopButtonClicked?.Invoke(sender);
        }

        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // The IconButton's ID is cast to a DecoderSettings value and passed to GoToSettings.
            // Senders of any other type are ignored.
            if (sender is IconButton ib)
                CarSystem.UI.Decoder.Main.GoToSettings((DecoderSettings)ib.ID);
        }

        private void Name_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CarSystem.Garage.SelectedCar == null)
                return;

            // Saves the General settings on every change of the text. When the text already equals
            // the stored name, as it does right after Load copies it in, nothing is saved.
            if (CarSystem.Garage.SelectedCar.Settings.General.Name != tbName.Text)
            {
                CarSystem.Garage.SelectedCar.Settings.General.Name = tbName.Text;
                CarSystem.Garage.SaveCarSettings(CarSettings.General);
            }
        }

        private void Description_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CarSystem.Garage.SelectedCar == null)
                return;

            // Same rule as the name: a save happens only when the text differs from the stored
            // description.
            if (CarSystem.Garage.SelectedCar.Settings.General.Description != tbDescription.Text)
            {
                CarSystem.Garage.SelectedCar.Settings.General.Description = tbDescription.Text;
                CarSystem.Garage.SaveCarSettings(CarSettings.General);
            }
        }

        private void ReadSettings_Click(object sender, RoutedEventArgs e)
        {
            CarSystem.UI.Decoder.Settings.ReadAll();
            // Shows the name, icon and keys read from the decoder.
            Load();
        }

        private void WriteSettings_Click(object sender, RoutedEventArgs e)
        {
            // The dashboard is not reloaded after writing.
            CarSystem.UI.Decoder.Settings.WriteAll();
        }

        private void SelectIcon_Click(object sender, RoutedEventArgs e)
        {
            // The Windows Forms dialog is disposed by the using block. Cancelling changes nothing.
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                string iconName = "";
                openFileDialog.Filter = (string)TryFindResource("AddCarWizard_IconSelection_FileFilter");

                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Add returns the name under which StorageManager keeps the icon, and that
                    // name, not the file path, is stored and later passed to Get. The file is
                    // added before the selected car is checked, so with no car selected it is
                    // stored but assigned to nothing.
                    iconName = StorageManager.Icons.Add(openFileDialog.FileName);
                    
                    if (CarSystem.Garage.SelectedCar != null)
                    {
                        CarSystem.Garage.SelectedCar.Settings.General.IconName = iconName;
                        CarSystem.Garage.SaveCarSettings(CarSettings.General);

                        btCarIcon.Icon = StorageManager.Icons.Get(iconName);
                    }
                }
            }
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
                // Import reads files through the same filter resource.
                saveFileDialog.Filter = (string)TryFindResource("DecoderDashboard_CarSettings_FileFilter");

                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        // A file that cannot be written is reported, as the garage's export does;
                        // an exception, such as no selected car, is swallowed.
                        var carSettings = CarSystem.Garage.SelectedCar.Settings;

                        // ExportCarSettings reports failure by returning false rather than by
                        // throwing.
                        if (!StorageManager.ExportCarSettings(saveFileDialog.FileName, carSettings))
                            MessageBox.Show("Save failed");
                    }
                    catch { }
                }
            }
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Filter = (string)TryFindResource("DecoderDashboard_CarSettings_FileFilter");

                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        // ImportCarSettings returns null for a file it cannot read, which is what
                        // leads to the message below.
                        var carSettings = StorageManager.ImportCarSettings(openFileDialog.FileName);

                        if (carSettings != null)
                        {
                            // An exception, such as SelectedCar being null, is swallowed, so it
                            // leaves the current settings in place with no message; a file that
                            // cannot be read is reported.
                            CarSystem.Garage.SelectedCar.Settings = carSettings;
                            // Called without a CarSettings argument, while the name, description
                            // and icon handlers pass CarSettings.General.
                            CarSystem.Garage.SaveCarSettings();

                            // Unload followed by Load re-subscribes the telemetry handler and
                            // rebuilds the keys, plots and text from the imported settings.
                            Unload();
                            Load();
                        }
                        else
                            MessageBox.Show("Import failed");
                    }
                    catch { }
                }
            }
        }
    }
}
