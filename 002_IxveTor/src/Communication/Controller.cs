/*
 * Represents one addressed device on a shared port and sends every request through Transfer, which
 * queues a packet on the PortManager and blocks the caller until a reply arrives or time runs out.
 * The General, Diagnostics and Programming helpers each hold this instance and call back into
 * Transfer with its Address, so they share its port and address. Initialize drives the device into
 * its bootloader and reads its version and application checksum into Status. It starts the
 * application only when FWData accepts that checksum for this ID.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using IxveTor.Firmware;

namespace IxveTor.Communication
{
    public class Controller
    {
        public Controller_General General { get; set; }
        public Controller_Diagnostics Diagnostics { get; set; }
        public Controller_Programming Programming { get; set; }

        public Controller_Status Status { get; set; }

        public PortManager PortManager { get; set; }
        public UInt16 Address { get; set; }
        public ControllerID ID { get; set; }
        public object InitSync { get; set; }

        public Controller(UInt16 address, PortManager portManager, ControllerID id)
        {
            this.Address = address;
            this.PortManager = portManager;
            this.ID = id;
            this.InitSync = new object();

            this.General = new Controller_General(this);
            this.Diagnostics = new Controller_Diagnostics(this);
            this.Programming = new Controller_Programming(this);

            this.Status = new Controller_Status();
        }

        // Sends a request packet to the port and waits for a response packet.
        // If it exceeds the timeout, or an error occurs it will return a null value.
        public PortTransfer Transfer(DataPacket req, int timeout = 40)
        {
            // The worker task hands an auto-reset handle to QueueTransfer and blocks until the
            // port side sets it. The handle is disposed when the task body ends, after the wait
            // returns.
            var t = Task.Run(() =>
            {
                using var e = new EventWaitHandle(false, EventResetMode.AutoReset);
                var transfer = PortManager.QueueTransfer(req, e, timeout);
                e.WaitOne();
                return transfer;
            });

            // Task.Wait takes milliseconds and allows twice the packet timeout, so the default of
            // 40 gives up after 80 ms. On give-up null is returned while the worker task stays
            // blocked on its handle. Callers also treat a result whose ACK is null as a failure.
            if (t.Wait(timeout * 2))
                return t.Result;
            else
                return null;
        }

        public ControllerInit Initialize()
        {
            var initAttempts = 0;

            // Each failed pass raises initAttempts by one while it is below 3, so there are at
            // most four passes. On the fourth pass any failure returns from inside the switch.
            do
            {
                // Switch to bootloader to verify communications else error out.
                General.GetOPState();
                // Only the GetOPState reply after StartBootloader decides the case; the first
                // reply is discarded.
                General.StartBootloader();
                switch (General.GetOPState())
                {
                    case "BOOTLOAD":
                        // Verify that the controller is actually initialized.
                        Status.OpState = OpState.Bootloader;
                        Status.Version = General.GetVersion();
                        Status.Checksum = Programming.AppGetChecksum();

                        if (!FWData.ChecksumValid(ID, Status.Checksum))
                        {
                            // An empty checksum means AppGetChecksum got no reply, so the pass is
                            // retried. A non-empty checksum that FWData rejects, or a fourth empty
                            // one, reports UpdatePending.
                            if (Status.Checksum == string.Empty && initAttempts < 3)
                            {
                                Status.OpState = OpState.Error;
                                initAttempts++;
                                continue;
                            }
                            else
                            {
                                Status.OpState = OpState.UpdatePending;
                                return ControllerInit.UpdatePending;
                            }
                        }

                        Status.OpState = OpState.Application;
                        // Status records Application before StartProgram is sent, and the
                        // StartProgram reply is not checked.
                        General.StartProgram();
                        return ControllerInit.Completed;

                    case "PROGRAM ":
                    case "PROGRAM":
                        Status.OpState = OpState.Error;
                        if (initAttempts < 3)
                        {
                            initAttempts++;
                            continue;
                        }
                        else
                        {
                            return ControllerInit.Aborted;
                        }


                    default:
                        Status.OpState = OpState.Error;
                        if (initAttempts < 3)
                        {
                            initAttempts++;
                            continue;
                        }
                        else
                        {
                            return ControllerInit.Offline;
                        }


                }

            } while (initAttempts < 4);

            return ControllerInit.Offline;
        }
    }
}
