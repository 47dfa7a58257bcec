/*
 * Specializes Controller for the device with ID RF and adds Settings and Control helpers that send
 * through the same Transfer and Address.
 */
using System;


namespace IxveTor.Communication
{
    public class Controller_RF : Controller
    {
        public Controller_RF_Settings Settings { get; set; }
        public Controller_RF_Control Control { get; set; }

        public Controller_RF(UInt16 address, PortManager portManager)
                                    : base(address, portManager, ControllerID.RF)
        {
            Settings = new Controller_RF_Settings(this);
            Control = new Controller_RF_Control(this);
        }
    }
}
