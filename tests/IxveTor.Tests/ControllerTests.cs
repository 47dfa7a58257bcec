/*
 * Drives controller start-up and the firmware updater over the serial ports that ConnectedMaster
 * opens. Each result is checked twice: in the program's view (ControllerInit, OpState) and in the
 * device's own flash and op-state text. The first test loads the bundled images into both boards
 * and changes one MCU byte, so only RF matches. The second lets Controller_Updater write the RF
 * image and follows its state events in order.
 */
using System.Collections.Generic;
using System.Linq;
using IxveTor.Communication;
using IxveTor.Firmware;
using Xunit;

namespace IxveTor.Tests
{
    public class ControllerTests
    {
        [Fact]
        public void InitializeCompletesOnlyOnTheShippedImage()
        {
            using ConnectedMaster master = new ConnectedMaster();
            FWData.Get(ControllerID.RF).Data.CopyTo(master.Device.RF.Flash, 0);
            FWData.Get(ControllerID.MCU).Data.CopyTo(master.Device.MCU.Flash, 0);
            // One changed byte in an otherwise exact MCU image is enough for Initialize to report
            // UpdatePending rather than Completed.
            master.Device.MCU.Flash[5] = 0x5A;

            Assert.Equal(ControllerInit.Completed, master.Master.RF.Initialize());
            Assert.Equal(OpState.Application, master.Master.RF.Status.OpState);
            Assert.Equal("PROGRAM ", master.Device.RF.OpState);

            Assert.Equal(ControllerInit.UpdatePending, master.Master.MCU.Initialize());
            // The start window updates a board in this state.
            Assert.Equal(OpState.UpdatePending, master.Master.MCU.Status.OpState);
            Assert.Equal("BOOTLOAD", master.Device.MCU.OpState);
        }

        [Fact]
        public void UpdaterLeavesTheBoardHoldingTheImage()
        {
            using ConnectedMaster master = new ConnectedMaster();
            // An older image: the updater must erase it, not only write over it.
            master.Device.RF.Flash[100] = 0x42;
            Controller_Updater updater = new Controller_Updater(master.Master.RF);
            List<UpdaterState> states = new List<UpdaterState>();
            updater.UpdaterStateChanged += (state, timestamp, progress) => states.Add(state);

            Assert.Equal(UpdaterResult.Success, updater.Run());

            byte[] image = FWData.Get(ControllerID.RF).Data;
            // One WriteProgress event is expected for every four bytes of the image, between
            // WriteStarted and WriteCompleted. For example, a 1000-byte image gives 250 events,
            // and integer division drops a remainder of one to three bytes.
            UpdaterState[] expected = new[] { UpdaterState.InitStarted, UpdaterState.InitCompleted, UpdaterState.EraseStarted, UpdaterState.EraseCompleted, UpdaterState.WriteStarted }
                .Concat(Enumerable.Repeat(UpdaterState.WriteProgress, image.Length / 4))
                .Concat(new[] { UpdaterState.WriteCompleted, UpdaterState.VerifyStarted, UpdaterState.VerifyCompleted }).ToArray();
            Assert.Equal(expected, states);
            // Only the first image.Length bytes of flash are compared. That range includes index
            // 100, which was set to 0x42 before the run.
            Assert.Equal(image, master.Device.RF.Flash.Take(image.Length));
            // A further Initialize must then accept the written image as current.
            Assert.Equal(ControllerInit.Completed, master.Master.RF.Initialize());
        }
    }
}
