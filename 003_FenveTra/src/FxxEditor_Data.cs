/*
 * Carries the editor's data: the state and LED counts and the per-state times, plus a config for
 * each LED with PWM off and on levels, a port, a brush and state sequences.
 */
namespace FenveTra {
    public class FxxEditor_Data {
        public int NumStates { get; set; }

        public int NumLEDs { get; set; }

        public int[] StateTimes { get; set; }

        public FxxEditor_LEDConfig[] LED { get; set; }
    }

    public class FxxEditor_LEDConfig {
        public int PWM_Off { get; set; }

        public int PWM_On { get; set; }

        /// <summary>
        /// Nullable, so an LED may have no port.
        /// </summary>
        public int? Port { get; set; }

        public System.Windows.Media.Brush Color { get; set; }

        public IxveTor.Data.Car.Settings.StateSequence[] States { get; set; }
    }
}
