/*
 * Models the AUX controller by passing its address and port manager to the base Controller as
 * ControllerID.AUX, then building Settings and Control helpers that send through it.
 */
using System;

namespace IxveTor.Communication.Controllers
{
    public class Controller_AUX : Controller
    {
        public Controller_AUX_Settings Settings { get; set; }
        public Controller_AUX_Control Control { get; set; }

        public Controller_AUX(UInt16 address, PortManager portManager) : base(address, portManager, ControllerID.AUX)
        {
            this.Settings = new Controller_AUX_Settings(this);
            this.Control = new Controller_AUX_Control(this);
        }
    }
}
