/*
 * Provides a user control for one LED's settings: the attached port, a colour, a preset, and the
 * PWM off and on values. Init must run after construction. It stores the inputs, builds the
 * context menus for the port, colour and preset buttons, and seeds the port and PWM backing fields
 * without raising notifications. Menu clicks go through property setters, which re-sync the check
 * marks and raise PropertyChanged. The PWM values move between the NumericUpDown controls and the
 * properties through the Loaded, ValueChanged and IsVisibleChanged handlers. The shown code reads
 * ledConfig but never writes to it, so a host learns of edits through PropertyChanged, including a
 * "DeleteRequest" notification.
 */
using IxveTor.Data.Car.Settings;
using MahApps.Metro.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace IxveTor.Controls.FxxEditor
{
    /// <summary>
    /// Interaction logic for LEDSettings.xaml
    /// </summary>
    public partial class LEDSettings : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Both label texts are dependency properties, so a parent can bind or set them. Each
        /// defaults to an empty string.
        /// </summary>
        public static readonly DependencyProperty PWM_Off_LabelProperty = DependencyProperty.Register("PWM_Off_Label", typeof(string), typeof(LEDSettings), new PropertyMetadata(""));
        public static readonly DependencyProperty PWM_On_LabelProperty = DependencyProperty.Register("PWM_On_Label", typeof(string), typeof(LEDSettings), new PropertyMetadata(""));

        public string PWM_Off_Label { get => (string)GetValue(PWM_Off_LabelProperty); set => SetValue(PWM_Off_LabelProperty, value); }
        public string PWM_On_Label { get => (string)GetValue(PWM_On_LabelProperty); set => SetValue(PWM_On_LabelProperty, value); }


        private int pwm_off;
        /// <summary>
        /// Raises PropertyChanged only when the value actually changes, so a spin box that reports
        /// the same number again causes no notification.
        /// </summary>
        public int PWM_Off { get => pwm_off; set { if (PWM_Off != value) { pwm_off = value; NotifyPropertyChanged("PWM_Off"); } } }

        private int pwm_on;
        public int PWM_On { get => pwm_on; set { if (PWM_On != value) { pwm_on = value; NotifyPropertyChanged("PWM_On"); } } }

        private FxxPresetData selectedFxxPreset;
        /// <summary>
        /// Notifies on every assignment, even when the same preset is chosen twice, so a listener
        /// can apply that preset again.
        /// </summary>
        public FxxPresetData SelectedPreset { get => selectedFxxPreset; set { selectedFxxPreset = value; NotifyPropertyChanged("SelectedPreset"); } }

        private List<string> PortNames { get; set; }
        /// <summary>
        /// Nested by type key, then category key, then a list of presets. Init turns this into a
        /// three-level menu with the same shape.
        /// </summary>
        private Dictionary<string, Dictionary<string, List<FxxPresetData>>> Presets { get; set; }


        private string selectedColor;
        /// <summary>
        /// The setter walks btColor.ContextMenu, so Init must have run first. An empty string or
        /// null unchecks every item. Otherwise only the item whose Tag equals the ID is checked;
        /// with "Red" and "Green", setting "Green" checks just Green. Items with a null Tag are
        /// skipped.
        /// </summary>
        public string SelectedColorID
        {
            get => selectedColor;
            set
            {
                selectedColor = value;

                foreach (var item in btColor.ContextMenu.Items)
                {
                    if (item is MenuItem mi && mi.Tag != null)
                    {
                        if(selectedColor == "")
                        {
                            mi.IsChecked = false;
                        }else
                        {
                            mi.IsChecked = (string)mi.Tag == selectedColor;
                        }
                    }
                }
                NotifyPropertyChanged("SelectedColorID");
            }
        }


        private int? selectedPort;
        /// <summary>
        /// Holds an index into the port names, matching the Tag given to each port item in Init.
        /// Setting it needs btPort.ContextMenu, so Init must run first.
        /// </summary>
        public int? SelectedPort
        {
            get => selectedPort;
            set
            {
                selectedPort = value;

                foreach (var item in btPort.ContextMenu.Items)
                {
                    if (item is MenuItem mi && mi.Tag != null)
                    {
                        // Null clears all check marks, and later in this setter it gives the
                        // button a red border as the "no port" cue.
                        if(!selectedPort.HasValue)
                        {
                            mi.IsChecked = false;
                        }else
                        {
                            mi.IsChecked = (int)mi.Tag == selectedPort.Value;
                        }
                    }
                }

                if (!selectedPort.HasValue)
                {
                    btPort.BorderBrush = Brushes.Red;
                }else
                {
                    // Grey at alpha 179 (about 70%), the same border Init sets when a port is
                    // attached.
                    btPort.BorderBrush = new SolidColorBrush(new Color() { A = 179, R = 96, G = 96, B = 96 });
                }

                NotifyPropertyChanged("SelectedPort");
            }
        }


        private CarData_Settings_FxxConfig_LED LEDConfig { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The default parameter captures the caller's name, but every call in this class passes an
        /// explicit name.
        /// </summary>
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public LEDSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Calling Init again replaces all three menus. Port items are tagged with their position
        /// in ports, so AttachedPort is treated as an index. If that index is past the last port,
        /// no item is checked but the border still turns grey.
        /// </summary>
        public void Init(CarData_Settings_FxxConfig_LED ledConfig, List<string> ports, Dictionary<string, Dictionary<string, List<FxxPresetData>>> presets)
        {
            this.LEDConfig = ledConfig;
            this.PortNames = ports;
            this.Presets = presets;

            btPort.ContextMenu = new ContextMenu();
            btColor.ContextMenu = new ContextMenu();
            btPreset.ContextMenu = new ContextMenu();

            // Writing the backing field skips the setter, so Init raises no PropertyChanged here.
            selectedPort = ledConfig.AttachedPort;

            for (int i = 0; i < PortNames.Count; i++)
            {
                MenuItem mi = new MenuItem()
                {
                    Tag = i,
                    Header = PortNames[i],
                    IsCheckable = true,
                    IsChecked = (ledConfig.AttachedPort.HasValue) ? (i == ledConfig.AttachedPort.Value) : false
                };
                mi.Click += Port_Selected;
                btPort.ContextMenu.Items.Add(mi);
            }
            if (!selectedPort.HasValue)
            {
                btPort.BorderBrush = Brushes.Red; 
            }
            else
            {
                btPort.BorderBrush = new SolidColorBrush(new Color() { A = 179, R = 96, G = 96, B = 96 });
            }

            // Colour items are tagged with their key from the static Colors table. None starts
            // checked, because Init does not set selectedColor.
            foreach (KeyValuePair<string, Brush> kvp in CarData_Settings_FxxConfig_LED.Colors)
            {
                Rectangle rect_color = new Rectangle()
                {
                    Fill = kvp.Value,
                    Height = 20,
                    Width = 20,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                };
                MenuItem mi = new MenuItem()
                {
                    Tag = kvp.Key,
                    Foreground = kvp.Value,
                    Header = kvp.Key,
                    IsCheckable = true,
                    Icon = rect_color
                };
                mi.Click += Color_Selected;
                btColor.ContextMenu.Items.Add(mi);
            }


            // Only the leaf preset items get a Click handler; the type and category items just
            // open submenus. Each leaf carries its FxxPresetData in Tag.
            foreach (var typeKVP in Presets)
            {
                string type_key = typeKVP.Key;
                Dictionary<string, List<FxxPresetData>> category = typeKVP.Value;


                MenuItem type = new MenuItem()
                {
                    Tag = type_key,
                    Header = type_key
                };

                foreach (var categoryKVP in category)
                {
                    string category_key = categoryKVP.Key;
                    List<FxxPresetData> categoryPresets = categoryKVP.Value;

                    MenuItem category_mi = new MenuItem()
                    {
                        Tag = category_key,
                        Header = category_key
                    };

                    foreach (var preset in categoryPresets)
                    {
                        MenuItem preset_mi = new MenuItem()
                        {
                            Tag = preset,
                            Header = preset.Name
                        };

                        preset_mi.Click += Preset_Selected;

                        category_mi.Items.Add(preset_mi);
                    }
                    type.Items.Add(category_mi);
                }
                btPreset.ContextMenu.Items.Add(type);
            }

            // These backing fields stay silent during Init. The spin boxes pick up the values in
            // their Loaded handlers.
            this.pwm_off = ledConfig.PWM_Off;
            this.pwm_on = ledConfig.PWM_On;
        }

        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens a menu only for IconButton senders; any other sender is ignored.
            if (sender is Buttons.IconButton ib)
            {
                OpenContextMenu(ib);
            }
        }

        private void OpenContextMenu(IxveTor.Controls.Buttons.IconButton button)
        {
            button.ContextMenu.IsEnabled = true;
            button.ContextMenu.PlacementTarget = button;
            // Center placement puts the menu over the middle of the button it belongs to.
            button.ContextMenu.Placement = PlacementMode.Center;
            button.ContextMenu.IsOpen = true;
        }

        private void Preset_Selected(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem mi)
            {
                SelectedPreset = (FxxPresetData)mi.Tag;
            }
        }

        /// <summary>
        /// Clicking the colour that is already checked keeps it selected, because the setter
        /// re-checks the item matching the tag. Colours cannot be deselected, unlike ports.
        /// </summary>
        private void Color_Selected(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem mi)
            {
                SelectedColorID = (string)mi.Tag;
            }
        }

        private void Port_Selected(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem mi)
            {
                // Toggles the port. With nothing selected, a click selects it. With port 2
                // selected, clicking 2 clears it and clicking 3 switches to 3. WPF has already
                // flipped the clicked item's IsChecked, and the setter then overwrites every item
                // to match SelectedPort.
                if (!SelectedPort.HasValue)
                {
                    SelectedPort = (int)mi.Tag;
                }
                else if (SelectedPort.HasValue && SelectedPort.Value == (int)mi.Tag)
                {
                    SelectedPort = null;
                }
                else if (SelectedPort.HasValue && SelectedPort.Value != (int)mi.Tag)
                {
                    SelectedPort = (int)mi.Tag;
                }
            }
            // Marks the routed click as handled, so it stops bubbling past this menu item.
            e.Handled = true;
        }

        /// <summary>
        /// Pushes the stored value into the spin box when it loads, because the values are not
        /// written to the control during Init.
        /// </summary>
        private void PWM_Off_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as NumericUpDown).Value = PWM_Off;
        }

        private void PWM_On_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as NumericUpDown).Value = PWM_On;
        }

        private void PWM_On_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            // A cleared box (null) becomes 0. The int cast cuts off any fraction toward zero, so
            // 12.7 becomes 12.
            PWM_On = (int)(e.NewValue.HasValue ? e.NewValue.Value : 0);
        }

        private void PWM_Off_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            PWM_Off = (int)(e.NewValue.HasValue ? e.NewValue.Value : 0);
        }

        
        
        private void PWM_On_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsVisible reports a bool. The box reloads the stored value only when it becomes
            // visible, not when it is hidden.
            if ((bool)e.NewValue)
            {
                (sender as NumericUpDown).Value = PWM_On;
            }
        }

        private void PWM_Off_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                (sender as NumericUpDown).Value = PWM_Off;
            }
        }

        /// <summary>
        /// Sends a PropertyChanged with the name "DeleteRequest", which matches no property.
        /// Listeners must check PropertyName to tell it apart from value changes.
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            NotifyPropertyChanged("DeleteRequest");
        }
    }
}
