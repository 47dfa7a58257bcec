/*
 * Holds the configuration of one Fxx LED: sixteen state entries, each with a duration, a
 * StateSequence value and five points, plus an optional port, a colour key and two PWM levels.
 * Both constructors run Reset to set these defaults, and Clone builds a deep copy. The static
 * Colors table maps padded display labels to WPF brushes. Its keys must be used exactly as
 * written, spaces included, and XmlIgnore keeps the table out of XML serialization.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;

namespace IxveTor.Data.Car.Settings
{
    public class CarData_Settings_FxxConfig_LEDState
    {
        public int Duration { get; set; }
        public StateSequence Sequence { get; set; }
        public Point[] Points { get; set; }

        public CarData_Settings_FxxConfig_LEDState()
        {
            Reset();
        }

        public void Reset()
        {
            Duration = 0;
            Sequence = StateSequence.Off;
            // The new array holds five Points at (0,0), because Point is a value type.
            Points = new Point[5];
        }
    }

    public class CarData_Settings_FxxConfig_LED
    {
        /// <summary>
        /// Enthält Liste aller Statusfolgen
        /// </summary>
        public CarData_Settings_FxxConfig_LEDState[] State { get; set; }
        /// <summary>
        /// Beinhaltet den zugeordneten Port (null, wenn nicht zugeordnet)
        /// </summary>
        public int? AttachedPort { get; set; }
        /// <summary>
        /// Enthält ID der eingestellten Farbe
        /// </summary>
        public string ColorID { get; set; }
        /// <summary>
        /// Enthält PWM für AN-Zustand
        /// </summary>
        public int PWM_On { get; set; }
        /// <summary>
        /// Enthält PWM für AUS-Zustand
        /// </summary>
        public int PWM_Off { get; set; }

        public CarData_Settings_FxxConfig_LED()
        {
            Reset();
        }

        public void Reset()
        {
            // Each Reset replaces the array, so State entries that other code still references are
            // no longer part of this LED.
            State = new CarData_Settings_FxxConfig_LEDState[16];

            for (int i = 0; i < State.Length; i++)
                State[i] = new CarData_Settings_FxxConfig_LEDState();

            AttachedPort = null;
            // An empty ColorID matches no key in Colors.
            ColorID = "";
            PWM_On = PWM_Off = 0;
        }

        public CarData_Settings_FxxConfig_LED Clone()
        {
            // LEDState has no Clone of its own, so its states are copied here by hand, and a field
            // added to LEDState must be added here too or clones will lose it. Cloning the Points
            // array is enough because Point is a struct, so the copied elements are independent
            // values.
            return new CarData_Settings_FxxConfig_LED()
            {
                State = State.Select(state => new CarData_Settings_FxxConfig_LEDState() { Duration = state.Duration, Sequence = state.Sequence, Points = (Point[])state.Points.Clone() }).ToArray(),
                AttachedPort = AttachedPort,
                ColorID = ColorID,
                PWM_Off = PWM_Off,
                PWM_On = PWM_On
            };
        }

        // Farben / Farbauswahl-Combobox
        [XmlIgnore] public static readonly Dictionary<string, Brush> Colors = new Dictionary<string, Brush>()
        {
            {"Rot      (standard)",         Brushes.Red},
            {"Rot      (dunkel)",           Brushes.DarkRed},
            {"Rot      (hell)",             Brushes.OrangeRed},

            {"Orange   (standard)",         Brushes.Orange},
            {"Orange   (dunkel)",           Brushes.DarkOrange},
            {"Orange   (hell)",             Brushes.LightSalmon},

            {"Gelb     (standard)",         Brushes.Yellow},
            {"Gelb     (dunkel)",           Brushes.Goldenrod},
            {"Gelb     (hell)",             Brushes.Khaki},

            {"Grün     (standard)",         Brushes.Lime},
            {"Grün     (dunkel)",           Brushes.DarkGreen},
            {"Grün     (hell)",             Brushes.LightGreen},

            {"Blau     (standard)",         Brushes.Blue},
            {"Blau     (dunkel)",           Brushes.DarkBlue},
            {"Blau     (hell)",             Brushes.LightBlue},

            {"Violett  (standard)",         Brushes.Violet},
            {"Violett  (dunkel)",           Brushes.DarkViolet},
            {"Violett  (hell)",             Brushes.Plum},

            {"Türkis   (standard)",         Brushes.Turquoise},
            {"Türkis   (dunkel)",           Brushes.DarkTurquoise},
            {"Türkis   (hell)",             Brushes.PaleTurquoise},

            {"Weiß     (standard)",         Brushes.White},
            {"Weiß     (warm)",             Brushes.AntiqueWhite},
            {"Weiß     (kalt)",             Brushes.AliceBlue},
        };
    }
}
