using System;
using System.Linq;


namespace IxveTor.Communication
{
    /// <summary>
    /// Groups the control commands for the central unit. Each method builds one packet addressed to
    /// the host controller, waits with its own timeout, and returns the raw ACK payload, or null
    /// when the transfer or its ACK is missing.
    /// </summary>
    public class Controller_MCU_Control
    {
        /// <summary>
        /// The owning controller supplies the target address and the transfer used by every command
        /// here.
        /// </summary>
        private Controller_MCU Host { get; set; }

        public Controller_MCU_Control(Controller_MCU host)
        {
            this.Host = host;
        }

        /// <summary>
        /// Add a car to the car storage
        /// </summary>
        /// <param name="address">DCC address of the car</param>
        /// <returns>New number of cars</returns>
        public byte[] Garage_AddCar(ushort address)
        {
            byte group = Protocol.CommandGroups.Control;
            byte type = Protocol.Control.MCU.Garage_AddCar;
            // The add command carries no flags byte, so this uses the constructor without flags.
            // The address alone selects the car.
            DataPacket packet = new DataPacket(group, type, this.Host.Address);
            // The 16-bit address goes out little-endian. For example, 1027 (0x0403) is sent as
            // Data[0]=0x03 and Data[1]=0x04.
            packet.Data[0] = Convert.ToByte(address & 0xFF);
            packet.Data[1] = Convert.ToByte((address >> 0x08) & 0xFF);
            // A null return here or from the ACK cannot be told apart from a refused command.
            // Callers must treat null as "no answer".
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Control.MCU.Timeouts.Garage_AddCar);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
        /// <summary>
        /// Remove a car from the car storage
        /// </summary>
        /// <param name="address">DCC address of the car</param>
        /// <returns>New number of cars</returns>
        public byte[] Garage_RemoveCar(ushort address)
        {
            byte group = Protocol.CommandGroups.Control;
            byte type = Protocol.Control.MCU.Garage_RemoveCar;
            DataPacket packet = new DataPacket(group, type, this.Host.Address);
            // The layout matches Garage_AddCar, with the low byte first and then the high byte of
            // the address.
            packet.Data[0] = Convert.ToByte(address & 0xFF);
            packet.Data[1] = Convert.ToByte((address >> 0x08) & 0xFF);
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Control.MCU.Timeouts.Garage_RemoveCar);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
        /// <summary>
        /// Get current number of cars
        /// </summary>
        public byte[] Garage_NumCars()
        {
            byte group = Protocol.CommandGroups.Control;
            byte type = Protocol.Control.MCU.Garage_NumCars;
            DataPacket packet = new DataPacket(group, type, this.Host.Address);
            // No payload is sent. The count comes back in the ACK data.
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Control.MCU.Timeouts.Garage_NumCars);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
        /// <summary>
        /// Reset the car storage completely
        /// </summary>
        public byte[] Garage_Reset()
        {
            byte group = Protocol.CommandGroups.Control;
            byte type = Protocol.Control.MCU.Garage_Reset;
            DataPacket packet = new DataPacket(group, type, this.Host.Address);
            // No payload and no confirmation step: this clears the whole car storage on the unit.
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Control.MCU.Timeouts.Garage_Reset);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
        /// <summary>
        /// Get index of a car in the car storage
        /// </summary>
        /// <param name="address">DCC address of the car</param>
        /// <returns>index of car</returns>
        public byte[] Garage_IndexOf(ushort address)
        {
            byte group = Protocol.CommandGroups.Control;
            byte type = Protocol.Control.MCU.Garage_IndexOf;
            DataPacket packet = new DataPacket(group, type, this.Host.Address);
            // The address is encoded little-endian, as in the other garage commands.
            packet.Data[0] = Convert.ToByte(address & 0xFF);
            packet.Data[1] = Convert.ToByte((address >> 0x08) & 0xFF);
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Control.MCU.Timeouts.Garage_IndexOf);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
        /// <summary>
        /// Get address of a car in the car storage
        /// </summary>
        /// <param name="index">Index in the car storage</param>
        /// <returns>address of car</returns>
        public byte[] Garage_AddressOf(byte index)
        {
            byte group = Protocol.CommandGroups.Control;
            byte type = Protocol.Control.MCU.Garage_AddressOf;
            DataPacket packet = new DataPacket(group, type, this.Host.Address);
            // Only one byte is sent, so indexes are limited to 0..255 by the parameter type.
            packet.Data[0] = Convert.ToByte(index & 0xFF);
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Control.MCU.Timeouts.Garage_AddressOf);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
        /// <summary>
        /// Get/set the cars DCC override setting
        /// </summary>
        /// <param name="dataDir">Read or write</param>
        /// <param name="address">Address of the car</param>
        /// <param name="state">Enable or disable the override</param>
        public byte[] Garage_Car_DCCOverride(DataDir dataDir = DataDir.Get, ushort address = 0, bool state = false)
        {
            byte group = Protocol.CommandGroups.Control;
            byte type = Protocol.Control.MCU.Garage_Car_DCCOverride;
            // The read/write direction lives in the top two bits of the flags byte. Set and Get
            // differ only there.
            byte flags = Convert.ToByte((byte)dataDir << 6);
            DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);

            // The address and state are sent even for Get, so a read selects the car by address.
            packet.Data[0] = Convert.ToByte(address & 0xFF);
            packet.Data[1] = Convert.ToByte((address >> 0x08) & 0xFF);
            packet.Data[2] = Convert.ToByte((state == true ? 0x01 : 0x00));
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Control.MCU.Timeouts.Garage_Car_DCCOverride);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
        /// <summary>
        /// Get/set the cars state
        /// </summary>
        /// <param name="dataDir">Read or write</param>
        /// <param name="address">Address of the car</param>
        /// <param name="state">On or off</param>
        public byte[] Garage_Car_UpdateState(DataDir dataDir = DataDir.Get, ushort address = 0, bool state = true)
        {
            byte group = Protocol.CommandGroups.Control;
            byte type = Protocol.Control.MCU.Garage_Car_UpdateState;
            byte flags = Convert.ToByte((byte)dataDir << 6);
            DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);

            packet.Data[0] = Convert.ToByte(address & 0xFF);
            packet.Data[1] = Convert.ToByte((address >> 0x08) & 0xFF);
            // The encoding is inverted relative to Garage_Car_DCCOverride: true (on) is sent as
            // 0x00 and false as 0x01.
            packet.Data[2] = Convert.ToByte((state == true ? 0x00 : 0x01));
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Control.MCU.Timeouts.Garage_Car_UpdateState);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
        /// <summary>
        /// Get/Set the DCC data for a car in the car storage
        /// </summary>
        /// <param name="dataDir">Read or Write</param>
        /// <param name="address">Address of the car</param>
        /// <param name="speedDir">Speed and direction</param>
        /// <param name="functions">Active functions (Bitfield)</param>
        public byte[] Garage_Car_DCC(DataDir dataDir = DataDir.Get, ushort address = 0, byte speedDir = 0, UInt32 functions = 0)
        {
            byte group = Protocol.CommandGroups.Control;
            byte type = Protocol.Control.MCU.Garage_Car_DCC;
            byte flags = Convert.ToByte((byte)dataDir << 6);
            DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);
            // The car address is sent for Get too, so a read selects the car; the rest only for Set.
            packet.Data[0] = Convert.ToByte(address & 0xFF);
            packet.Data[1] = Convert.ToByte((address >> 0x08) & 0xFF);
            if (dataDir == DataDir.Set)
            {
                // Speed and direction share one byte; their split within it is left to the
                // receiver.
                packet.Data[2] = Convert.ToByte(speedDir & 0xFF);
                // The 32 function bits go little-endian over Data[3..6]. For example, 0x00000005
                // (functions 0 and 2) gives 0x05,0x00,0x00,0x00.
                packet.Data[3] = Convert.ToByte(functions & 0xFF);
                packet.Data[4] = Convert.ToByte((functions >> 0x08) & 0xFF);
                packet.Data[5] = Convert.ToByte((functions >> 0x10) & 0xFF);
                packet.Data[6] = Convert.ToByte((functions >> 0x18) & 0xFF);
            }
            
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Control.MCU.Timeouts.Garage_Car_DCC);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
        /// <summary>
        /// Get/Set the input state
        /// </summary>
        /// <param name="dataDir">Read or Write</param>
        /// <param name="target">Target input for update (I1, I2)</param>
        /// <param name="state">Activate input</param>
        public byte[] DCCInputs(DataDir dataDir = DataDir.Get, int target = 0, int state = 0)
        {
            byte group = Protocol.CommandGroups.Control;
            byte type = Protocol.Control.MCU.DCCInputs;
            byte flags = Convert.ToByte((byte)dataDir << 6);
            DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);
            if (dataDir == DataDir.Set)
            {
                // The target and state are cut to their low byte. Larger values wrap rather than
                // throw, because of the mask before Convert.ToByte.
                packet.Data[0] = Convert.ToByte(target & 0xFF);
                packet.Data[1] = Convert.ToByte(state & 0xFF);
            }

            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Control.MCU.Timeouts.DCCInputs);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
        /// <summary>
        /// Get/Set the state of the DCC signals
        /// </summary>
        /// <param name="dataDir">Read or Write</param>
        /// <param name="state">DCC on or off</param>
        public byte[] DCCUpdateState(DataDir dataDir = DataDir.Get, bool state = true)
        {
            byte group = Protocol.CommandGroups.Control;
            byte type = Protocol.Control.MCU.DCCUpdateState;
            byte flags = Convert.ToByte((byte)dataDir << 6);
            DataPacket packet = new DataPacket(group, type, flags, this.Host.Address);
            if (dataDir == DataDir.Set)
            {
                // The encoding is inverted: true (DCC on) is sent as 0x00 and false as 0x01,
                // matching Garage_Car_UpdateState.
                packet.Data[0] = Convert.ToByte((state == true ? 0x00 : 0x01));
            }
            PortTransfer transfer = this.Host.Transfer(packet, Protocol.Control.MCU.Timeouts.DCCUpdateState);
            if ((transfer != null) && (transfer.ACK != null)) { return transfer.ACK.Data; }
            return null;
        }
    }
    /// <summary>
    /// The central-unit controller, which exposes its commands through Settings and Control helpers
    /// bound to this instance.
    /// </summary>
    public class Controller_MCU : Controller
    {
        public Controller_MCU_Settings Settings { get; set; }
        public Controller_MCU_Control Control { get; set; }

        public Controller_MCU(ushort address, PortManager portManager) : base(address, portManager, ControllerID.MCU)
        {
            // Both helpers keep a back reference to this instance for its address and transfer, so
            // they are created after the base constructor.
            this.Settings = new Controller_MCU_Settings(this);
            this.Control = new Controller_MCU_Control(this);
        }
    }
}
