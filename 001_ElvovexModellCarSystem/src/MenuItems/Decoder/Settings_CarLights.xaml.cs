/*
 * Lets the user edit the light settings of the selected car on a working copy and write them back.
 * Load copies the car's seven lights into UserData through Clone and fills the port lists of the
 * four LED control groups built in InitializeUI. Picking a light in the list loads its four LEDs
 * into those groups. Verify both checks and rewrites UserData (IsEnabled, ActiveLEDs, zeroed
 * levels), so Save stores those values only if Verify ran first. Save writes the edited lights
 * onto the car and persists them, and SavePending compares the copy with the car's stored lights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IxveTor.Controls.Dialogs;
using IxveTor.Data.Car;
using IxveTor.Data.Car.Settings;

namespace _Elvovex_Modell__Car_System.MenuItems.Decoder
{
    public partial class Settings_CarLights : IxveTor.Data.Car.Settings.ICarSettings_UI
    {
        /// <summary>
        /// Level names for each of the seven lights, indexed [light][level], read from resource
        /// keys ending in the two digits i and j; light 2, level 3 reads the key ending in 23.
        /// </summary>
        private string[][] LED_Function_Names;
        /// <summary>
        /// Eight key-function captions read from resources in InitializeNames.
        /// </summary>
        private string[] Fxx_Function_Names;
        /// <summary>
        /// One control group per LED slot 0 to 3, matching the four LED entries of each light.
        /// </summary>
        private Settings_CarLights_LED_UI[] LED_UI { get; set; }
        /// <summary>
        /// Working copy edited by the page; null until Load and again after Unload.
        /// </summary>
        private Settings_CarLights_UserData UserData { get; set; }

        public Settings_CarLights()
        {
            // InitializeComponent must run first, because InitializeUI looks controls up by their
            // XAML names.
            InitializeComponent();
            InitializeNames();
            InitializeUI();
        }
        private void InitializeNames()
        {
            LED_Function_Names = new string[7][];
            for (int i = 0; i < LED_Function_Names.Length; i++)
            {
                LED_Function_Names[i] = new string[4];
                for (int j = 0; j < LED_Function_Names[i].Length; j ++)
                {
                    // TryFindResource yields null for a missing key, so a missing name stays null
                    // instead of throwing.
                    LED_Function_Names[i][j] = (string)TryFindResource("DecoderSettings_CarLights_LEDFunctionName_" + i + j);
                }
            }
            Fxx_Function_Names = new string[8];
            Fxx_Function_Names[0] = (string)TryFindResource("DecoderSettings_CarLights_KeyFunction_HighBeam");
            Fxx_Function_Names[1] = (string)TryFindResource("DecoderSettings_CarLights_KeyFunction_IndR");
            Fxx_Function_Names[2] = (string)TryFindResource("DecoderSettings_CarLights_KeyFunction_IndL");
            Fxx_Function_Names[3] = (string)TryFindResource("DecoderSettings_CarLights_KeyFunction_Hazard");
            Fxx_Function_Names[4] = (string)TryFindResource("DecoderSettings_CarLights_KeyFunction_Cabin");
            Fxx_Function_Names[5] = (string)TryFindResource("DecoderSettings_CarLights_KeyFunction_FogLights");
            Fxx_Function_Names[6] = (string)TryFindResource("DecoderSettings_CarLights_KeyFunction_RearFogLights");
            Fxx_Function_Names[7] = (string)TryFindResource("DecoderSettings_CarLights_KeyFunction_ParkingLights");
        }
        private void InitializeUI()
        {
            LED_UI = new Settings_CarLights_LED_UI[4];
            for (int i = 0; i < 4; i++)
            {
                // Controls are found by the scheme led_{i}_..., so a control renamed in XAML
                // leaves its field null here.
                LED_UI[i] = new Settings_CarLights_LED_UI()
                {
                    HostBox = (GroupBox)FindName("led_" + i + "_host"),
                    Port = (ComboBox)FindName("led_" + i + "_port"),
                    SettingsBoxes = new GroupBox[]
                    {
                        (GroupBox)FindName("led_" + i + "_pwm_box"),
                        (GroupBox)FindName("led_" + i + "_fade_box")
                    },
                    PWMHosts = new GroupBox[]
                    {
                        (GroupBox)FindName("led_" + i + "_PWMHost_0"),
                        (GroupBox)FindName("led_" + i + "_PWMHost_1"),
                        (GroupBox)FindName("led_" + i + "_PWMHost_2"),
                        (GroupBox)FindName("led_" + i + "_PWMHost_3"),
                    },
                    PWM = new MahApps.Metro.Controls.NumericUpDown[]
                    {
                        (MahApps.Metro.Controls.NumericUpDown)FindName("led_" + i + "_PWM_0"),
                        (MahApps.Metro.Controls.NumericUpDown)FindName("led_" + i + "_PWM_1"),
                        (MahApps.Metro.Controls.NumericUpDown)FindName("led_" + i + "_PWM_2"),
                        (MahApps.Metro.Controls.NumericUpDown)FindName("led_" + i + "_PWM_3"),
                    },
                    Fade = new MahApps.Metro.Controls.NumericUpDown[]
                    {
                        (MahApps.Metro.Controls.NumericUpDown)FindName("led_" + i + "_Fade_0"),
                        (MahApps.Metro.Controls.NumericUpDown)FindName("led_" + i + "_Fade_1")
                    }
                };
            }
        }

        public void Load()
        {
            // Precondition: a car must be selected, since its address and settings are read
            // directly.
            CarData currentCar = CarSystem.Garage.SelectedCar;
            UserData = new Settings_CarLights_UserData()
            {
                CarAddress = currentCar.Address,
                CarLights = new CarData_Settings_CarLight[7]
            };
            for (int i = 0; i < UserData.CarLights.Length; i++)
            {
                UserData.CarLights[i] = currentCar.Settings.CarLights[i].Clone();
            }
            //Fill the PortNames lists
            List<String> portNames = new List<string>();
            // Internal port captions come first and external ones follow with an [EXT] suffix;
            // with 6 internal and 2 external ports the list holds 8 names, the external ones at
            // positions 6 and 7.
            for(int i = 0; i < currentCar.Settings.PortMapping.Length; i++)
            {
                portNames.Add(currentCar.Settings.PortMapping[i].Caption);
            }
            for (int i = 0; i < currentCar.Settings.PortMappingE.Length; i++)
            {
                portNames.Add(currentCar.Settings.PortMappingE[i].Caption + " [EXT]");
            }
            for (int i = 0; i < 4; i++)
            {
                // Every LED group gets the same list plus the caption for the deactivated choice.
                LED_UI[i].SetPortNames(portNames, (string)TryFindResource("DecoderSettings_CarLights_PortName_Deactivated"));
            }

            // Dropping to -1 and back to 0 makes SelectionChanged fire even when light 0 was
            // already selected, so the freshly loaded data is shown.
            if (lights.SelectedIndex > -1)
            {
                lights.SelectedIndex = -1;
            }
            lights.SelectedIndex = 0;
        }
        public void Unload()
        {
            UserData = null;
        }
        public bool Verify()
        {
            // Ports claimed so far across all lights, so a port may be used once in the whole car,
            // not just once per light.
            List<int> UsedPorts = new List<int>();

            for (int i = 0; i < UserData.CarLights.Length; i++)
            {
                // A light with no port on any LED is reset: all levels and fades of its four LEDs
                // become 0 and it is disabled.
                if (UserData.CarLights[i].LED[0].Port == null && UserData.CarLights[i].LED[1].Port == null && UserData.CarLights[i].LED[2].Port == null && UserData.CarLights[i].LED[3].Port == null)
                {
                    for (int n = 0; n < 4; n++)
                    {
                        UserData.CarLights[i].LED[n].PWM[0] = 0;
                        UserData.CarLights[i].LED[n].PWM[1] = 0;
                        UserData.CarLights[i].LED[n].PWM[2] = 0;
                        UserData.CarLights[i].LED[n].PWM[3] = 0;
                        UserData.CarLights[i].LED[n].Fade[0] = 0;
                        UserData.CarLights[i].LED[n].Fade[1] = 0;
                    }
                    UserData.CarLights[i].IsEnabled = false;
                    UserData.CarLights[i].ActiveLEDs = 0;

                    continue;
                }
                int newActiveLEDS = 0;
                for(int n = 0; n < 4; n ++)
                {
                    if(UserData.CarLights[i].LED[n].Port != null)
                    {
                        // Returns false at the first duplicate after showing the dialog, and
                        // lights processed before keep their rewritten values. Example: light 0
                        // LED 1 and light 3 LED 0 both on port 4 fail at light 3.
                        if (UsedPorts.Contains(UserData.CarLights[i].LED[n].Port.Value) == true)
                        {
                            OverlayDialog.Display((MahApps.Metro.Controls.MetroWindow)Application.Current.MainWindow, (OverlayDialogConfig)TryFindResource("DecoderSettings_CarLights_ErrorDialog_DuplicatePorts"));
                            return false;
                        }
                        UsedPorts.Add(UserData.CarLights[i].LED[n].Port.Value);
                        newActiveLEDS++;
                    }
                }
                // Any assigned port enables the light, and ActiveLEDs counts the assigned ones;
                // ports on LEDs 0 and 2 give 2.
                UserData.CarLights[i].IsEnabled = true;
                UserData.CarLights[i].ActiveLEDs = newActiveLEDS;
            }
            // You may NOT use duplicates / The same ports multiple times
            



            return true;
        }
        public void Save()
        {
            // The car gets copies, so later edits on this page count as pending until the next Save.
            CarSystem.Garage.SelectedCar.Settings.CarLights = UserData.CarLights.Select(light => light.Clone()).ToArray();
            // Persists only the car-lights section of the settings.
            CarSystem.Garage.SaveCarSettings(IxveTor.Data.Car.CarSettings.CarLights);
        }
        public bool SavePending
        {
            get
            {
                // With no car selected nothing is compared, so nothing counts as pending.
                if (CarSystem.Garage.SelectedCar == null)
                {
                    return false;
                }
                else
                {
                    return !CarData_Settings_CarLight.Compare(UserData.CarLights, CarSystem.Garage.SelectedCar.Settings.CarLights);
                }
            }
        }

        private void CarLights_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index -1 occurs while Load resets the selection, and there is nothing to show then.
            if(lights.SelectedIndex < 0)
            {
                return;
            }
            int i = lights.SelectedIndex;

            
            ledConfigBox.Visibility = System.Windows.Visibility.Visible;
            for (int j = 0; j < 4; j++)
            {
                // The list index picks both the level names and the light in UserData, so the list
                // order must match the seven lights.
                LED_UI[j].SetPWMNames(LED_Function_Names[i]);
                LED_UI[j].LoadLED(UserData.CarLights[i].LED[j]);
            }
        }
    }
}
