/*
 * Sends the Settings command group to the RF device. Load, Save and Reset name a settings block
 * through the Options byte and discard the reply, so callers get no indication of success.
 * HSI_Mapping and HSI_Mode read or write single values and return the raw ACK payload, or null on
 * a timeout or a missing ACK.
 */
using System;

namespace IxveTor.Communication
{
    public class Controller_RF_Settings
    {
        /// <summary>
        /// Members take the default values 0 to 3 in order, and that number is sent as the Options
        /// byte.
        /// </summary>
        public enum Settings
        {
            Hardware,
            Boot,
            Garage,
            HSI_Mapping
        }

        private Controller_RF Host { get; set; }

        public Controller_RF_Settings(Controller_RF host)
        {
            Host = host;
        }

        public void Load(Settings settings)
        {
            var cg = Protocol.CommandGroups.Settings;
            var cm = Protocol.Settings.Load;
            // Convert.ToByte on the enum yields its numeric value, so Garage is sent as 0x02.
            var op = Convert.ToByte(settings);

            Host.Transfer(new DataPacket(cg, cm, op, Host.Address),
                Protocol.Settings.RF.Timeouts.Load);
        }

        public void Save(Settings settings)
        {
            var cg = Protocol.CommandGroups.Settings;
            var cm = Protocol.Settings.Save;
            var op = Convert.ToByte(settings);

            Host.Transfer(new DataPacket(cg, cm, op, Host.Address),
                Protocol.Settings.RF.Timeouts.Save);
        }

        public void Reset(Settings settings)
        {
            var cg = Protocol.CommandGroups.Settings;
            var cm = Protocol.Settings.Reset;
            var op = Convert.ToByte(settings);

            Host.Transfer(new DataPacket(cg, cm, op, Host.Address),
                Protocol.Settings.RF.Timeouts.Reset);
        }

        public byte[] HSI_Mapping(DataDir dataDir = DataDir.Get, int offset = 0, params ushort[] data)
        {
            var cg = Protocol.CommandGroups.Settings;
            var cm = Protocol.Settings.RF.HSI_Mapping;
            var op = Convert.ToByte((int)dataDir << 6);

            var req = new DataPacket(cg, cm, op, Host.Address);

            // The offset is sent little-endian in payload bytes 0 and 1 for both directions.
            req.Data[0] = Convert.ToByte((offset & 0x00ff));
            req.Data[1] = Convert.ToByte((offset & 0xff00) >> 8);

            // Set packs exactly four 12-bit values into 48 bits, with the first value in the
            // lowest bits, and writes them little-endian into bytes 2 to 7. For 0x123, 0x456,
            // 0x789 and 0xABC the packed value is 0xABC789456123, sent as 0x23, 0x61, 0x45, 0x89,
            // 0xC7, 0xAB. Bits above the twelfth are dropped, and any other count sends only the
            // offset.
            if (dataDir == DataDir.Set)
                if (data != null)
                    if (data.Length == 4)
                    {
                        ulong uiData = 0x00;

                        for (var i = 0; i < 4; i++)
                            uiData |= (((ulong)data[i] & 0xfff) << i * 12);

                        for (var j = 0; j < 6; j++)
                            req.Data[j + 2] = (byte)(uiData >> (8 * j));
                    }

            var ack = Host.Transfer(req, Protocol.Settings.RF.Timeouts.HSI_Mapping);
            if (ack != null)
                if (ack.ACK != null)
                    return ack.ACK.Data;

            return null;
        }

        public byte[] HSI_Mode(DataDir dataDir = DataDir.Get, int mode = 0)
        {
            var cg = Protocol.CommandGroups.Settings;
            var cm = Protocol.Settings.RF.HSI_Mode;
            var op = Convert.ToByte((int)dataDir << 6);

            var req = new DataPacket(cg, cm, op, Host.Address);

            // Only Set sends the mode, masked to its low byte.
            if (dataDir == DataDir.Set)
                req.Data[0] = Convert.ToByte(mode & 0xff);

            var ack = Host.Transfer(req, Protocol.Settings.RF.Timeouts.HSI_Mode);
            if (ack != null)
                if (ack.ACK != null)
                    return ack.ACK.Data;

            return null;
        }
    }
}
