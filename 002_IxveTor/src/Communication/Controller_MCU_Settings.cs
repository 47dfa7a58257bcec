using System;

namespace IxveTor.Communication
{
    /// <summary>
    /// Settings command group of the MCU controller. It shares the garage with the RF board, so the
    /// blocks are numbered as the RF board numbers them.
    /// </summary>
    public class Controller_MCU_Settings
    {
        public enum Settings
        {
            Hardware,
            Boot,
            Garage
        }

        private Controller_MCU Host { get; set; }

        public Controller_MCU_Settings(Controller_MCU host)
        {
            Host = host;
        }

        public void Save(Settings settings)
        {
            var cg = Protocol.CommandGroups.Settings;
            var cm = Protocol.Settings.Save;
            var op = Convert.ToByte(settings);

            Host.Transfer(new DataPacket(cg, cm, op, Host.Address),
                Protocol.Settings.MCU.Timeouts.Save);
        }
    }
}
