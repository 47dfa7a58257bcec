/*
 * Checks Master's garage and live-control calls against the RF and MCU boards and a decoder.
 * Results are read both through the controllers and from the device's stored and working state.
 * SyncGarage and the add, delete and save garage calls are checked for what each board stores.
 * Control commands are checked for the bytes they leave, and the RF board's HSI mapping for
 * surviving a save and reset.
 */
using System.Collections.Generic;
using System.Linq;
using IxveTor.Communication;
using Xunit;

namespace IxveTor.Tests
{
    public class MasterTests
    {
        [Fact]
        public void SyncGarageGivesEachBoardTheLocalCarsAndReturnsTheOthers()
        {
            using ConnectedMaster master = new ConnectedMaster();
            // The RF board starts with cars 3 and 7 in its working garage, so car 3 is shared with
            // the local list and car 7 is not.
            master.Device.RF.Working.Garage.AddRange(new[] { 3, 7 });

            List<int> others = master.Master.SyncGarage(new List<int>() { 3, 5 });

            // Traced with local cars 3 and 5 and board cars 3 and 7: car 7 is returned as unknown
            // locally, RF stores 3, 7, 5 in that order, and MCU stores only 3 and 5.
            Assert.Equal(new[] { 7 }, others);
            Assert.Equal(new[] { 3, 7, 5 }, master.Device.RF.Stored.Garage);
            Assert.Equal(new[] { 3, 5 }, master.Device.MCU.Stored.Garage);
            // Both boards were reset and run with what they stored.
            Assert.Equal(3, master.Master.RF.Control.Garage_NumCars()[0]);
            Assert.Equal(2, master.Master.MCU.Control.Garage_NumCars()[0]);
        }

        [Fact]
        public void AddressChangeMovesTheCarOnBothBoardsAndTheDecoderKeepsItsNewAddress()
        {
            using ConnectedMaster master = new ConnectedMaster();
            Controller_DEC decoder = master.AddDecoder(5);
            // Both cars are saved to both boards first, so the address change below starts from a
            // stored garage of 3 and 5.
            master.Master.AddGarageCar(3);
            master.Master.AddGarageCar(5);
            master.Master.SaveGarageCars();

            // The board and decoder calls of the garage's address change, in its order.
            master.Master.DeleteGarageCar(5);
            decoder.Settings.DCC_Address(DataDir.Set, 7);
            decoder.Settings.Save(Controller_DEC_Settings.Settings.DCC_Address);
            decoder.General.Reset();
            master.Master.AddGarageCar(7);
            master.Master.SaveGarageCars();

            Assert.Equal(new[] { 3, 7 }, master.Device.RF.Stored.Garage);
            Assert.Equal(new[] { 3, 7 }, master.Device.MCU.Stored.Garage);
            // The first two bytes read back hold the new address 7, low byte first.
            Assert.Equal(new byte[] { 7, 0 }, decoder.Settings.DCC_Address().Take(2));
        }

        [Fact]
        public void LiveControlReachesTheBoardsAndTheDecoder()
        {
            using ConnectedMaster master = new ConnectedMaster();
            Controller_DEC decoder = master.AddDecoder(5);

            master.Master.RF.Control.Garage_Car_DCC(DataDir.Set, 5, 0x25, 0x00010204);
            // The 32-bit value 0x00010204 is stored little-endian after the address bytes 5, 0 and
            // the 0x25. That gives 04 02 01 00, followed by two zero bytes.
            Assert.Equal(new byte[] { 5, 0, 0x25, 0x04, 0x02, 0x01, 0x00, 0x00 },
                master.Device.RF.Working.Values[(Protocol.CommandGroups.Control, Protocol.Control.RF.Garage_Car_DCC, 0, 5)]);
            master.Master.MCU.Control.Garage_Car_DCC(DataDir.Set, 5, 0x25, 0x00010204);
            // After MCU was given the same values, both boards return address 5, then 0x25 and the
            // value's low byte 0x04 first.
            Assert.Equal(new byte[] { 5, 0, 0x25, 0x04 }, master.Master.RF.Control.Garage_Car_DCC(DataDir.Get, 5).Take(4));
            Assert.Equal(new byte[] { 5, 0, 0x25, 0x04 }, master.Master.MCU.Control.Garage_Car_DCC(DataDir.Get, 5).Take(4));

            master.Master.SetDCCOverride(5, true);
            Assert.True(master.Master.GetDCCOverride(5));
            Assert.False(master.Master.GetDCCOverride(6));
            // Byte 2 of the RF board's reply carries the override flag that SetDCCOverride set for
            // car 5.
            Assert.Equal(0x01, master.Master.RF.Control.Garage_Car_DCCOverride(DataDir.Get, 5)[2]);

            master.Master.SetSupervisor(false);
            Assert.Equal(new byte[] { 0, 0 }, master.Master.RF.Control.Garage_SupervisorState(DataDir.Get).Take(2));

            decoder.Control.PortTest(DataDir.Set, 1, 1 << 4, 200);
            // The mask 1 << 4 comes back as 0x10, 0, 0 between the leading 1 and the value 200.
            Assert.Equal(new byte[] { 1, 0x10, 0, 0, 200 }, decoder.Control.PortTest(DataDir.Get).Take(5));
        }

        [Fact]
        public void HSIMappingSavedOnTheRFBoardIsReadBack()
        {
            using ConnectedMaster master = new ConnectedMaster();
            Controller_RF_Settings settings = master.Master.RF.Settings;

            // As the Master page saves: each record of four car numbers, the mode, then the block.
            byte[] written = settings.HSI_Mapping(DataDir.Set, 7, 3, 0x123, 0, 4093);
            settings.HSI_Mode(DataDir.Set, 2);
            settings.Save(Controller_RF_Settings.Settings.HSI_Mapping);
            master.Master.RF.General.Reset();

            byte[] read = settings.HSI_Mapping(DataDir.Get, 7);
            Assert.Equal(written.Skip(2), read.Skip(2));
            // The 12-bit value is rebuilt from the high nibble of byte 3 and all of byte 4. For
            // example, byte 3 = 0x3_ and byte 4 = 0x12 give 0x3 | 0x120 = 0x123.
            Assert.Equal(0x123, ((read[3] >> 4) | (read[4] << 4)) & 0xFFF);
            Assert.Equal(2, settings.HSI_Mode(DataDir.Get)[0]);
        }
    }
}
