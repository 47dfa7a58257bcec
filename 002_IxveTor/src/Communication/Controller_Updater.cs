/*
 * Flashes the firmware image that FWData holds for the target's ID and reports each phase through
 * UpdaterStateChanged. Run initializes the target, requires it to be in the bootloader and starts
 * a programming session. It then erases the application area and writes the image one 4-byte word
 * at a time, with retries. Finally it checks the checksum and starts and re-initializes the
 * application. Each failure returns a specific UpdaterResult at once, without raising a further
 * event.
 */
using IxveTor;
using IxveTor.Firmware;
using System;

namespace IxveTor.Communication
{
    public class Controller_Updater
    {
        public delegate void UpdaterStateChangedEvent(UpdaterState state, DateTime timestamp, double progress = 0);
        public event UpdaterStateChangedEvent UpdaterStateChanged;

        private Controller Target { get; set; }

        public Controller_Updater(Controller target)
        {
            Target = target;
        }

        public UpdaterResult Run()
        {
            // Initialize leaves Application when the stored checksum already matches and Error
            // when the device never reported BOOTLOAD, so the run continues only for other states.
            UpdaterStateChanged?.Invoke(UpdaterState.InitStarted, DateTime.UtcNow);

            // Initialize the target.
            Target.Initialize();

            // Verify target state allows loading.
            if (Target.Status.OpState == OpState.Application || Target.Status.OpState == OpState.Error)
                return UpdaterResult.FlashStateError;

            // Verify target is in the bootloader.
            if (Target.General.GetOPState() != "BOOTLOAD")
                return UpdaterResult.FlashStateError;

            // Initialize flashing meory.
            if (!Target.Programming.Init())
                return UpdaterResult.InitError;

            // Copy data to new buffer, rounding up to 4-byte alignment.
            var prData = FWData.Get(Target.ID).Data;
            // Rounds the image up to whole 4-byte words, so a 10-byte image becomes 3 words in a
            // 12-byte buffer whose last two bytes stay zero.
            var pageLength = (prData.Length / 4);

            if (prData.Length % 4 != 0)
                pageLength++;

            var pageData = new byte[pageLength * 4];
            Array.Copy(prData, pageData, prData.Length);

            UpdaterStateChanged?.Invoke(UpdaterState.InitCompleted, DateTime.UtcNow);


            //  Prepare Target
            UpdaterStateChanged?.Invoke(UpdaterState.EraseStarted, DateTime.UtcNow);

            if (!Target.Programming.AppEraseMemory())
                return UpdaterResult.EraseError;

            UpdaterStateChanged?.Invoke(UpdaterState.EraseCompleted, DateTime.UtcNow);

            
            //  Write data
            UpdaterStateChanged?.Invoke(UpdaterState.WriteStarted, DateTime.UtcNow);

            for (var pos = 0; pos < pageData.Length; pos += 4)
            {
                var page = new byte[4];
                // The offset is a word index, not a byte position, matching AppWriteWord's offset.
                var offset = (UInt16)(pos / 4);

                page[0] = pageData[pos];
                page[1] = pageData[pos + 1];
                page[2] = pageData[pos + 2];
                page[3] = pageData[pos + 3];

                // Retry up to 3 times.
                var attempts = 0;
                var result = false;
                // The loop stops after four writes, one first try plus three retries, and a word
                // that never verifies ends the whole run with WriteError.
                do
                {
                    result = Target.Programming.AppWriteWord(offset, page);
                    attempts++;
                } while (!result && (attempts < 4));

                // Evaluate result.
                if (!result) return UpdaterResult.WriteError;

                // The division is integer, so Math.Round receives a whole number; with 3 words the
                // reported progress is 33, 66, then 100.
                var progress = Math.Round((double)(((pos / 4) + 1) * 100 / (pageData.Length / 4)));
                UpdaterStateChanged?.Invoke(UpdaterState.WriteProgress, DateTime.UtcNow, progress);
            }

            UpdaterStateChanged?.Invoke(UpdaterState.WriteCompleted, DateTime.UtcNow);


            //  Verify chesksum
            UpdaterStateChanged?.Invoke(UpdaterState.VerifyStarted, DateTime.UtcNow);

            // On a wrong checksum the application area is erased before FinalCheckError is
            // returned; if that erase fails, CleanUpError is returned instead.
            if (!FWData.ChecksumValid(Target.ID, Target.Programming.AppGetChecksum()))
            {
                if (!Target.Programming.AppEraseMemory())
                    return UpdaterResult.CleanUpError;

                return UpdaterResult.FinalCheckError;
            }

            // Startup the program and verify result.
            Target.General.StartProgram();

            if (Target.General.GetOPState().Contains("PROGRAM"))
            {
                // This second Initialize goes back to the bootloader, re-reads the checksum and
                // restarts the application, and it returns Completed only when the checksum is
                // accepted again.
                if (Target.Initialize() != ControllerInit.Completed)
                    return UpdaterResult.FinalCheckError;
            }
            else
            {
                Target.Status.OpState = OpState.Error;
                return UpdaterResult.FinalCheckError;
            }

            UpdaterStateChanged?.Invoke(UpdaterState.VerifyCompleted, DateTime.UtcNow);
            return UpdaterResult.Success;
        }
    }
}
