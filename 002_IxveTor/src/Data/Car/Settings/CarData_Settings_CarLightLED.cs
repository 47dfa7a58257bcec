/*
 * Describes one LED of a lighting group: an optional output port, four PWM values and two Fade
 * values. After construction the port is null and all values are zero. Clone copies both arrays so
 * the copy can be edited separately.
 */
namespace IxveTor.Data.Car.Settings
{
    public class CarData_Settings_CarLightLED
    {
        /// <summary>
        /// Ausgang für LED
        /// </summary>
        public int? Port { get; set; }
        /// <summary>
        /// Maximale LED Helligkeit (0-15)
        /// </summary>
        public int[] PWM { get; set; }
        /// <summary>
        /// Maximale Dimmtiefe (0-15 = An/Aus, 0-10 = 100%-65% Helligkeit)
        /// </summary>
        public int[] Fade { get; set; }

        public CarData_Settings_CarLightLED()
        {
            Port = null;
            PWM = new int[4];
            Fade = new int[2];
        }

        public CarData_Settings_CarLightLED Clone()
        {
            return new CarData_Settings_CarLightLED()
            {
                Port = Port,
                PWM = (int[])PWM.Clone(),
                Fade = (int[])Fade.Clone(),
            };
        }
    }
}
