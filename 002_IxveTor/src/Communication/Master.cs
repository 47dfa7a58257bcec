/*
 * Combines two serial links into one device master. Connect finds and opens both ports, wraps each
 * in a PortManager, and builds the RF and MCU controllers on top of them. The rest of the class
 * sends garage, override and update commands through those controllers. Packets that either port
 * manager raises as events are passed on through EventPacketReceived, and a port manager's
 * PortClosed becomes Disconnected. Connect must succeed before any other member is used, because
 * the controllers, the Decoder dictionary and Status are only created there.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace IxveTor.Communication
{
    public class Master
    {
        public Master_Status Status { get; set; }
        public Controller_RF RF { get; set; }
        public Controller_MCU MCU { get; set; }
        /// <summary>
        /// Decoder controllers keyed by the int address given to ConnectDecoder; every one is built
        /// on RFPort, the same port manager the RF controller uses.
        /// </summary>
        public Dictionary<int,Controller_DEC> Decoder { get; set; }

        /// <summary>
        /// Set only by Connect, and null again after a failed Connect.
        /// </summary>
        public PortManager RFPort { get; private set; }
        public PortManager MCUPort { get; private set; }

        public delegate void DisconnectedEvent(object sender, EventArgs e);
        public event DisconnectedEvent Disconnected;

        public delegate void EventPacketReceivedEvent(DataPacket packet);
        public event EventPacketReceivedEvent EventPacketReceived;

        public bool Connect()
        {
            // Either lookup returns null when no matching port is found; in that case nothing is
            // opened and Connect returns false.
            SerialPort RFPortSerial = PortManager.GetRFPort();
            SerialPort MCUPortSerial = PortManager.GetMCUPort();

            if (RFPortSerial == null || MCUPortSerial == null) return false;

            // -1 is SerialPort.InfiniteTimeout, so reads block until data arrives; the PortManager
            // constructor sets the same value again.
            RFPortSerial.ReadTimeout = -1;
            MCUPortSerial.ReadTimeout = -1;

            try
            {
                // If either Open or the setup after it throws, the catch closes what was opened,
                // nulls the port managers and reports failure.
                MCUPortSerial.Open();
                RFPortSerial.Open();
                RFPort = new PortManager(RFPortSerial);
                MCUPort = new PortManager(MCUPortSerial);

                RF = new Controller_RF(1, RFPort);
                MCU = new Controller_MCU(2, MCUPort);
                Decoder = new Dictionary<int, Controller_DEC>();
                Status = new Master_Status();

                // Both port managers feed the same two handlers, so subscribers cannot tell which
                // port an event packet or a close came from.
                RFPort.EventPacketReceived += Port_EventPacketReceived;
                MCUPort.EventPacketReceived += Port_EventPacketReceived;

                RFPort.PortClosed += PortClosed;
                MCUPort.PortClosed += PortClosed;
            }
            catch
            {
                if (MCUPortSerial.IsOpen) MCUPortSerial.Close();
                if (RFPortSerial.IsOpen) RFPortSerial.Close();
                RFPort = null;
                MCUPort = null;
                
                return false;
            }

            return true;
        }

        /// <summary>
        /// Closes whichever ports are open and always returns true; the port managers, controllers
        /// and Decoder entries stay in place.
        /// </summary>
        public bool Disconnect()
        {
            if (RFPort != null) { if (RFPort.Port.IsOpen) RFPort.Port.Close(); }
            if (MCUPort != null) { if (MCUPort.Port.IsOpen) MCUPort.Port.Close(); }
            return true;
        }

        private void Port_EventPacketReceived(DataPacket packet)
        {
            EventPacketReceived?.Invoke(packet);
        }

        private void PortClosed(object sender, EventArgs e)
        {
            // Raised with the Master as sender, not the PortManager that reported the close.
            Disconnected?.Invoke(this, new EventArgs());
        }



        /// <summary>
        /// Needs a successful Connect first, since Decoder is null until then. Returns false when
        /// the address is already present. The UInt16 cast keeps only the low 16 bits, so 65537
        /// reaches the controller as 1 while staying under key 65537 here.
        /// </summary>
        public bool ConnectDecoder(int address)
        {
            if (!Decoder.ContainsKey(address))
            {
                Decoder.Add(address, new Controller_DEC((UInt16)address, RFPort));
                return true;
            }
            else
            {
                return false;
            }           
        }

        /// <summary>
        /// Only drops the local entry; nothing is sent to any device.
        /// </summary>
        public bool DisconnectDecoder(int address)
        {
            if (Decoder.ContainsKey(address))
            {
                Decoder.Remove(address);
                return true;
            }
            else
            {
                return false;
            }
        }



        public void SetDCCOverride(int address, bool state)
        {
            RF.Control.Garage_Car_DCCOverride(DataDir.Set, (UInt16)address, state);
            MCU.Control.Garage_Car_DCCOverride(DataDir.Set, (UInt16)address, state);
        }

        /// <summary>
        /// Only the MCU is asked. A null reply gives false; otherwise byte 2 of the reply decides,
        /// and any nonzero value, such as 0x01 or 0x80, means true.
        /// </summary>
        public bool GetDCCOverride(int address)
        {     
            byte[] MCUdata = MCU.Control.Garage_Car_DCCOverride(DataDir.Get, (UInt16)address, false);

            if (MCUdata == null) { return false; }
            if (MCUdata[2] > 0x00) { return true; }
            return false;
        }

        public void SetSupervisor(bool state)
        {
            // The same flag fills both boolean arguments of the supervisor-state command.
            RF.Control.Garage_SupervisorState(DataDir.Set, state, state);
        }

        /// <summary>
        /// Both commands are sent before the delay starts, so a caller that awaits this resumes
        /// delay milliseconds after the update-state change went out.
        /// </summary>
        public async Task SetUpdateState(int address, bool state, int delay)
        {
            RF.Control.Garage_Car_UpdateState(DataDir.Set, (UInt16)address, state);
            MCU.Control.Garage_Car_UpdateState(DataDir.Set, (UInt16)address, state);
            await Task.Delay(delay);
        }



        public void DeleteGarageCar(int carAddress)
        {
            MCU.Control.Garage_RemoveCar((UInt16)carAddress);
            RF.Control.Garage_RemoveCar((UInt16)carAddress);            
        }

        public void AddGarageCar(int carAddress)
        {
            MCU.Control.Garage_AddCar((UInt16)carAddress);
            RF.Control.Garage_AddCar((UInt16)carAddress);
        }

        /// <summary>
        /// Add and delete change the garage without saving it; this writes the Garage settings
        /// group on both devices, MCU first.
        /// </summary>
        public void SaveGarageCars()
        {
            MCU.Settings.Save(Controller_MCU_Settings.Settings.Garage);
            RF.Settings.Save(Controller_RF_Settings.Settings.Garage);
        }



        /// <summary>
        /// Returns cars that either device holds but localCars lacks, without removing them from
        /// any device. A null list counts as empty, so every device car is returned.
        /// </summary>
        public List<int> SyncGarage(List<int> localCars)
        {
            if (localCars == null) { localCars = new List<int>();  }
            List<int> removedCars = new List<int>();

            try
            {
                // Byte 0 of each Garage_NumCars reply is the car count, so a device reports at
                // most 255 cars and the (byte)i casts below cannot wrap.
                Master_GarageCars RFCars = new Master_GarageCars(RF.Control.Garage_NumCars()[0]);
                Master_GarageCars MCUCars = new Master_GarageCars(MCU.Control.Garage_NumCars()[0]);

                for (int i = 0; i < RFCars.Count; i++)
                {
                    byte[] data = RF.Control.Garage_AddressOf((byte)i);
                    // Addresses arrive low byte first. For example, data 0x34, 0x12 gives 0x34 |
                    // 0x1200 = 0x1234; << binds tighter than |, so no parentheses are needed.
                    RFCars.Current.Add(data[0] | data[1] << 8);
                }

                for (int i = 0; i < MCUCars.Count; i++)
                {
                    byte[] data = MCU.Control.Garage_AddressOf((byte)i);
                    MCUCars.Current.Add(data[0] | data[1] << 8);
                }

                // A local car goes into a device's New list only when that device lacks it, so
                // each device is topped up on its own.
                foreach (int localCar in localCars)
                {
                    if (!RFCars.Current.Contains(localCar)) RFCars.New.Add(localCar);
                    if (!MCUCars.Current.Contains(localCar)) MCUCars.New.Add(localCar);
                }

                // A car held by both devices would be listed twice without the inner Contains
                // check.
                foreach (int RemoteCar in RFCars.Current)
                {
                    if (!localCars.Contains(RemoteCar)) if (!removedCars.Contains(RemoteCar)) removedCars.Add(RemoteCar);
                }
                foreach (int RemoteCar in MCUCars.Current)
                {
                    if (!localCars.Contains(RemoteCar)) if (!removedCars.Contains(RemoteCar)) removedCars.Add(RemoteCar);
                }

                // Save and reset run only when something was added, so a device that already
                // matches is left untouched.
                if (RFCars.New.Count > 0)
                {
                    foreach (int carAddress in RFCars.New)
                    {
                        RF.Control.Garage_AddCar((UInt16)carAddress);
                    }
                    RF.Settings.Save(Controller_RF_Settings.Settings.Garage);
                    RF.General.Reset();
                }

                if (MCUCars.New.Count > 0)
                {
                    foreach (int carAddress in MCUCars.New)
                    {
                        MCU.Control.Garage_AddCar((UInt16)carAddress);
                    }
                    MCU.Settings.Save(Controller_MCU_Settings.Settings.Garage);
                    MCU.General.Reset();
                }
            }
            catch
            {
                // Any exception above, such as one from a null reply being indexed, resets both
                // devices, empties both garages and resets again. removedCars is still returned
                // with whatever had been gathered, and the local cars are not re-added.
                RF.General.Reset();
                MCU.General.Reset();
                MCU.Control.Garage_Reset();
                RF.Control.Garage_Reset();
                RF.General.Reset();
                MCU.General.Reset();
            }


           
           
            return removedCars;
        }

    }

}
