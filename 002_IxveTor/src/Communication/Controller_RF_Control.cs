/*
 * Sends the RF device's Control command group. It covers garage membership commands keyed by a
 * 16-bit car address, per-car DCC and state commands, supervisor queries, board LEDs and
 * expansion-port readings. Each method fills a packet for Host.Address and sends it through
 * Host.Transfer with its own timeout. It returns the raw ACK payload for the caller to interpret,
 * or null when the transfer times out or has no ACK. Methods that take a DataDir place it in the
 * Options byte, shifted left by six, and several send a payload only for Set.
 */
using IxveTor;
using System;

namespace IxveTor.Communication
{
    /// <summary>
    /// Provides the RF control functions for the controller.
    /// </summary>
    public class Controller_RF_Control
    {
        private Controller_RF Host { get; set; }

        public Controller_RF_Control(Controller_RF host)
        {
            Host = host;
        }

        public byte[] Garage_AddCar(ushort address)
        {
            var cg = Protocol.CommandGroups.Control;
            var cm = Protocol.Control.RF.Garage_AddCar;

            var req = new DataPacket(cg, cm, Host.Address);

            // Car addresses are sent little-endian in payload bytes 0 and 1, so 0x1234 becomes
            // 0x34 then 0x12. Every method below that takes an address uses the same layout.
            req.Data[0] = Convert.ToByte(address & 0x00ff);
            req.Data[1] = Convert.ToByte((address & 0xff00) >> 8);

            var ack = Host.Transfer(req, Protocol.Control.RF.Timeouts.Garage_AddCar);
            if (ack != null)
                if (ack.ACK != null)
                    return ack.ACK.Data;

            return null;
        }

        public byte[] Garage_RemoveCar(ushort address)
        {
            var cg = Protocol.CommandGroups.Control;
            var cm = Protocol.Control.RF.Garage_RemoveCar;

            var req = new DataPacket(cg, cm, Host.Address);

            req.Data[0] = Convert.ToByte(address & 0x00ff);
            req.Data[1] = Convert.ToByte((address & 0xff00) >> 8);

            var ack = Host.Transfer(req, Protocol.Control.RF.Timeouts.Garage_RemoveCar);
            if (ack != null)
                if (ack.ACK != null)
                    return ack.ACK.Data;

            return null;
        }

        public byte[] Garage_NumCars()
        {
            var cg = Protocol.CommandGroups.Control;
            var cm = Protocol.Control.RF.Garage_NumCars;

            var req = new DataPacket(cg, cm, Host.Address);

            // Sends an empty payload; the reply bytes are returned undecoded.
            var ack = Host.Transfer(req, Protocol.Control.RF.Timeouts.Garage_NumCars);
            if (ack != null)
                if (ack.ACK != null)
                    return ack.ACK.Data;

            return null;
        }

        public byte[] Garage_Reset()
        {
            var cg = Protocol.CommandGroups.Control;
            var cm = Protocol.Control.RF.Garage_Reset;

            var req = new DataPacket(cg, cm, Host.Address);

            // Sends an empty payload; the only result is the returned reply bytes.
            var ack = Host.Transfer(req, Protocol.Control.RF.Timeouts.Garage_Reset);
            if (ack != null)
                if (ack.ACK != null)
                    return ack.ACK.Data;

            return null;
        }

        public byte[] Garage_IndexOf(ushort address)
        {
            var cg = Protocol.CommandGroups.Control;
            var cm = Protocol.Control.RF.Garage_IndexOf;

            var req = new DataPacket(cg, cm, Host.Address);

            req.Data[0] = Convert.ToByte(address & 0x00ff);
            req.Data[1] = Convert.ToByte((address & 0xff00) >> 8);

            var ack = Host.Transfer(req, Protocol.Control.RF.Timeouts.Garage_IndexOf);
            if (ack != null)
                if (ack.ACK != null)
                    return ack.ACK.Data;

            return null;
        }

        public byte[] Garage_AddressOf(byte index)
        {
            var cg = Protocol.CommandGroups.Control;
            var cm = Protocol.Control.RF.Garage_AddressOf;

            var req = new DataPacket(cg, cm, Host.Address);

            req.Data[0] = Convert.ToByte(index & 0xff);

            var ack = Host.Transfer(req, Protocol.Control.RF.Timeouts.Garage_AddressOf);
            if (ack != null)
                if (ack.ACK != null)
                    return ack.ACK.Data;

            return null;
        }

        public byte[] Garage_Car_DCCOverride(DataDir dataDir = DataDir.Get, ushort address = 0x00, bool state = false)
        {
            var cg = Protocol.CommandGroups.Control;
            var cm = Protocol.Control.RF.Garage_Car_DCCOverride;
            // Options carries the direction in bits 6 and 7, so a direction value of 1 gives 0x40.
            // Any value above 3 makes Convert.ToByte throw OverflowException, because the shifted
            // result exceeds 255.
            var op = Convert.ToByte((int)dataDir << 6);

            // This DataPacket overload carries the options byte; the overload used by the garage
            // membership methods sends options 0x00.
            var req = new DataPacket(cg, cm, op, Host.Address);

            req.Data[0] = Convert.ToByte(address & 0x00ff);
            req.Data[1] = Convert.ToByte((address & 0xff00) >> 8);
            // True is sent as 0x01 and false as 0x00. The address and state are sent for Get as
            // well as for Set.
            req.Data[2] = Convert.ToByte(state ? 0x01 : 0x00);

            var ack = Host.Transfer(req, Protocol.Control.RF.Timeouts.Garage_Car_DCCOverride);
            if (ack != null)
                if (ack.ACK != null)
                    return ack.ACK.Data;

            return null;
        }

        public byte[] Garage_Car_UpdateState(DataDir dataDir = DataDir.Get, ushort address = 0x00, bool state = true)
        {
            var cg = Protocol.CommandGroups.Control;
            var cm = Protocol.Control.RF.Garage_Car_UpdateState;
            var op = Convert.ToByte((int)dataDir << 6);

            var req = new DataPacket(cg, cm, op, Host.Address);

            req.Data[0] = Convert.ToByte(address & 0x00ff);
            req.Data[1] = Convert.ToByte((address & 0xff00) >> 8);
            // The state is inverted on the wire: true is sent as 0x00 and false as 0x01, the
            // opposite of Garage_Car_DCCOverride and Garage_SupervisorState.
            req.Data[2] = Convert.ToByte(state ? 0x00 : 0x01);

            var ack = Host.Transfer(req, Protocol.Control.RF.Timeouts.Garage_Car_UpdateState);
            if (ack != null)
                if (ack.ACK != null)
                    return ack.ACK.Data;

            return null;
        }

        /// <summary>
        /// Get sends only the car's address; Set fills the payload.
        /// </summary>
        public byte[] Garage_Car_DCC(DataDir dataDir = DataDir.Get, ushort address = 0x00, byte speedDir = 0x00, uint functions = 0x00)
        {
            var cg = Protocol.CommandGroups.Control;
            var cm = Protocol.Control.RF.Garage_Car_DCC;
            var op = Convert.ToByte((int)dataDir << 6);

            var req = new DataPacket(cg, cm, op, Host.Address);

            req.Data[0] = Convert.ToByte(address & 0x00ff);
            req.Data[1] = Convert.ToByte((address & 0xff00) >> 8);
            // Set places speedDir in byte 2 and functions little-endian in bytes 3 to 6, so
            // functions 0x04030201 is sent as 0x01, 0x02, 0x03, 0x04.
            if (dataDir == DataDir.Set)
            {
                req.Data[2] = Convert.ToByte(speedDir & 0xff);
                req.Data[3] = Convert.ToByte(functions & 0xff);
                req.Data[4] = Convert.ToByte((functions & 0xff00) >> 8);
                req.Data[5] = Convert.ToByte((functions & 0xff0000) >> 16);
                req.Data[6] = Convert.ToByte((functions & 0xff000000) >> 24);
            }

            var ack = Host.Transfer(req, Protocol.Control.RF.Timeouts.Garage_Car_DCC);
            if (ack != null)
                if (ack.ACK != null)
                    return ack.ACK.Data;

            return null;
        }

        public byte[] Garage_SupervisorState(DataDir dataDir = DataDir.Get, bool svState = true, bool svEventState = true)
        {
            var cg = Protocol.CommandGroups.Control;
            var cm = Protocol.Control.RF.Garage_SupervisorState;
            var op = Convert.ToByte((int)dataDir << 6);

            var req = new DataPacket(cg, cm, op, Host.Address);

            // Both flags are sent even for Get, as 0x01 for true and 0x00 for false.
            req.Data[0] = Convert.ToByte(svState ? 0x01 : 0x00);
            req.Data[1] = Convert.ToByte(svEventState ? 0x01 : 0x00);

            var ack = Host.Transfer(req, Protocol.Control.RF.Timeouts.Garage_SupervisorState);
            if (ack != null)
                if (ack.ACK != null)
                    return ack.ACK.Data;

            return null;
        }

        public byte[] Garage_SupervisorCarData(DataDir dataDir = DataDir.Get, ushort address = 0x00, CarDataQuery query = CarDataQuery.DCC)
        {
            var cg = Protocol.CommandGroups.Control;
            var cm = Protocol.Control.RF.Garage_SupervisorData;
            // Options combines the direction in the upper bits with the query value in the low
            // bits. The query must stay below bit 6 so it does not mix with the direction, and the
            // total must stay within 255 for Convert.ToByte.
            var op = Convert.ToByte((int)dataDir << 6 | (int)query);

            var req = new DataPacket(cg, cm, op, Host.Address);

            req.Data[0] = Convert.ToByte(address & 0x00ff);
            req.Data[1] = Convert.ToByte((address & 0xff00) >> 8);

            var ack = Host.Transfer(req, Protocol.Control.RF.Timeouts.Garage_SupervisorData);
            if (ack != null)
                if (ack.ACK != null)
                    return ack.ACK.Data;

            return null;
        }

        public byte[] BoardLEDs(DataDir dataDir = DataDir.Get, int led = 0, int pwm = 0)
        {
            var cg = Protocol.CommandGroups.Control;
            var cm = Protocol.Control.RF.BoardLEDs;
            var op = Convert.ToByte((int)dataDir << 6);

            var req = new DataPacket(cg, cm, op, Host.Address);

            // Only Set sends a payload: the LED number in byte 0 and the PWM value in byte 1, each
            // masked to its low byte, so a pwm of 300 becomes 44.
            if (dataDir == DataDir.Set)
            {
                req.Data[0] = Convert.ToByte(led & 0xff);
                req.Data[1] = Convert.ToByte(pwm & 0xff);
            }

            var ack = Host.Transfer(req, Protocol.Control.RF.Timeouts.BoardLEDs);
            if (ack != null)
                if (ack.ACK != null)
                    return ack.ACK.Data;

            return null;
        }

        public byte[] EXPSupply(DataDir dataDir = DataDir.Get)
        {
            var cg = Protocol.CommandGroups.Control;
            var cm = Protocol.Control.RF.EXPSupply;
            var op = Convert.ToByte((int)dataDir << 6);

            var req = new DataPacket(cg, cm, op, Host.Address);

            // No payload is filled in either direction; only the Options byte tells Get from Set.
            var ack = Host.Transfer(req, Protocol.Control.RF.Timeouts.EXPSupply);
            if (ack != null)
                if (ack.ACK != null)
                    return ack.ACK.Data;

            return null;
        }

        public byte[] EXPConnection(DataDir dataDir = DataDir.Get)
        {
            var cg = Protocol.CommandGroups.Control;
            var cm = Protocol.Control.RF.EXPConnection;
            var op = Convert.ToByte((int)dataDir << 6);

            var req = new DataPacket(cg, cm, op, Host.Address);

            // Like EXPSupply, it sends only the direction in Options.
            var ack = Host.Transfer(req, Protocol.Control.RF.Timeouts.EXPConnection);
            if (ack != null)
                if (ack.ACK != null)
                    return ack.ACK.Data;

            return null;
        }

    }
}
