using IxveTor.Data.Car;
using IxveTor.Data.Car.Settings;
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Controls;

namespace _Elvovex_Modell__Car_System.MenuItems.Decoder
{
    public class Settings_CarLights_LED_UI
    {
        // LED für UI laden
        CarData_Settings_CarLightLED LED { get; set; }

        // LED Host aus Settings_CarLights_Led Presenter
        public GroupBox HostBox { get; set; }

            #region Eigenschaften Hosts

        // Settings Boxen
        // ##############
        // Hier werden alle Boxen rein geschrieben, die für Änderungen per Menu gesperrt werden können,
        // wenn im Port "Kein LED Strip" gewählt ist!!
        public GroupBox[] SettingsBoxes { get; set; }

        // Port Liste
        public ComboBox Port { get; set; }

        // PWM Gruppierungsnamen
        public GroupBox[] PWMHosts { get; set; }

        // PWM
        public NumericUpDown[] PWM { get; set; }

        // PWM Fade
        public NumericUpDown[] Fade { get; set; }

            #endregion

        /// <summary>
        /// Greys out and locks every settings box; used when no LED strip port is chosen.
        /// </summary>
        public void DisableSettings()
        {
            // Wenn SettingsBoxes nicht gebraucht wird, wird null übergeben (brauchen wir unter anderem im WarningLights)
            if (SettingsBoxes == null)
                return;

            // Das übernimmt alles die Aufgabe die Einstellungen zu deaktivieren
            for (int i = 0; i < SettingsBoxes.Length; i++)
            {
                SettingsBoxes[i].IsEnabled = false;
                SettingsBoxes[i].Opacity = 0.25;
            }
        }

        public void EnableSettings()
        {
            // Wenn SettingsBoxes nicht gebraucht wird, wird null übergeben (brauchen wir unter anderem im WarningLights)
            if (SettingsBoxes == null)
                return;

            // Das übernimmt alles die Aufgabe die Einstellungen wieder zu aktivieren
            for (int i = 0; i < SettingsBoxes.Length; i++)
            {
                SettingsBoxes[i].IsEnabled = true;
                SettingsBoxes[i].Opacity = 1;
            }
        }

        /// <summary>
        /// Index 0 is always the deactivated entry, so real port n sits at index n+1. Events are
        /// detached so that resetting the list does not write into the LED.
        /// </summary>
        public void SetPortNames(List<String> ports, String deactivated_string)
        {
            // Port der Auswahl nicht gegeben, oder es ist kein LED Strip vorhanden siehe CarLightTypeIndex
            if (Port == null)
                return;

            // Events aus LightConfig
            DisableEvents();

            Port.Items.Clear();
            Port.Items.Add(deactivated_string);

            foreach (String port in ports)
                Port.Items.Add(port);

            Port.SelectedIndex = 0;

            // Events zu LightConfig
            EnableEvents();
        }

        public void SetPWMNames(String[] names)
        {
            for (int i = 0; i < names.Length; i++)
            {
                PWMHosts[i].Header = names[i];
                // Names that are null, empty or one character long hide their PWM group. Throws if
                // names is longer than PWMHosts.
                PWMHosts[i].Visibility = names[i] == "" || names[i] == null || names[i].Length < 2 ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }
        }

        public void DisableEvents()
        {
            if (Port != null) 
                Port.SelectionChanged -= Port_SelectionChanged;

            // Fixed at 4 PWM controls and 2 fade controls; longer arrays are ignored and shorter
            // ones throw.
            for (int i = 0; i < 4; i++)
            {
                if (PWM != null && PWM[i] != null)
                    PWM[i].ValueChanged -= PWM_ValueChanged;
            }

            for (int i = 0; i < 2; i++)
            {
                if (Fade != null && Fade[i] != null)
                    Fade[i].ValueChanged -= Fade_ValueChanged;
            }
        }

        public void EnableEvents()
        {
            // Detaching first keeps a handler from being attached twice when EnableEvents is
            // called repeatedly.
            DisableEvents(); // Sicherheit: Verhindert Mehrfachzuweisung

            if (Port != null) 
                Port.SelectionChanged += Port_SelectionChanged;

            for (int i = 0; i < 4; i++)
            {
                if (PWM != null && PWM[i] != null)
                    PWM[i].ValueChanged += PWM_ValueChanged;
            }

            for (int i = 0; i < 2; i++)
            {
                if (Fade != null && Fade[i] != null)
                    Fade[i].ValueChanged += Fade_ValueChanged;
            }
        }

        /// <summary>
        /// Pushes the LED values into the controls with events detached, so loading does not write
        /// the same values back into the LED.
        /// </summary>
        public void UpdateValues()
        {
            // Prüfung, ob eine Konfiguration überhaupt vorhanden ist!
            if (LED == null) return;

            // Event entfernen, sonst wird onChange ausgelöst!!
            DisableEvents();

            // Die LED-Config auf die Visualisierung laden
            if (Port != null)
            {
                // A null port maps to the deactivated entry at index 0; port 2 maps to index 3.
                Port.SelectedIndex = (LED.Port.HasValue ? LED.Port.Value + 1 : 0);

                // Ist ein Port ausgewählt oder nicht?
                if (Port.SelectedIndex < 1)
                    DisableSettings();
                else
                    EnableSettings();
            }

            for (int i = 0; i < 4; i++)
            {
                if (PWM != null && PWM[i] != null)
                    PWM[i].Value = LED.PWM[i];
            }

            for (int i = 0; i < 2; i++)
            {
                if (Fade != null && Fade[i] != null)
                    Fade[i].Value = LED.Fade[i];
            }

            // Event-Funktionen wiederbenutzen
            EnableEvents();
        }

        /// <summary>
        /// Holds the given LED object rather than a copy, so control edits change it directly.
        /// </summary>
        public void LoadLED(CarData_Settings_CarLightLED led)
        {
            LED = led;
            UpdateValues();
        }

        /// <summary>
        /// The control's Tag must be a string holding the fade index, 0 or 1. A cleared field gives
        /// null, which leaves the stored value unchanged.
        /// </summary>
        private void Fade_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<Nullable<Double>> e)
        {
            // Prüfung, ob eine Konfiguration überhaupt vorhanden ist!
            if (LED == null || !e.NewValue.HasValue) return;

            // Auslesen des Tags
            int num = Convert.ToInt32((string)(sender as NumericUpDown).Tag);

            // Aktuellen Wert speichern
            LED.Fade[num] = (int)e.NewValue.Value;
        }

        /// <summary>
        /// The Tag must hold the PWM index, 0 to 3. Fractional values are cut toward zero by the
        /// int cast.
        /// </summary>
        private void PWM_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<Nullable<Double>> e)
        {
            // Prüfung, ob eine Konfiguration überhaupt vorhanden ist!
            if (LED == null || !e.NewValue.HasValue) return;

            // Auslesen des Tags
            int num = Convert.ToInt32((string)(sender as NumericUpDown).Tag);

            // Aktuellen Wert speichern
            LED.PWM[num] = (int)e.NewValue.Value;
        }

        private void Port_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Prüfung, ob eine Konfiguration überhaupt vorhanden ist!
            if (LED == null) return;

            // Port einstellen
            int val = (sender as ComboBox).SelectedIndex;
            // Index 0 or -1, meaning nothing selected, becomes null; index 3 becomes port 2. This
            // is the reverse of the mapping in UpdateValues.
            LED.Port = val <= 0 ? (int?)null : val - 1;

            // Aktivieren / Deaktivieren der Einstellungen, falls kein LED Strip konfiguriert!
            if (Port.SelectedIndex < 1)
                DisableSettings();
            else
                EnableSettings();
        }
    }
}
