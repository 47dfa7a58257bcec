/*
 * Shared enums for controller communication and firmware updates. Several of them give extra names
 * to existing values. In C# such an alias equals the original member, so comparisons cannot tell
 * the two apart and ToString may return either name.
 */
namespace IxveTor.Communication
{
    public enum UpdaterResult
    {
        BootloaderUpdateFailed,
        ApplicationUpdateFailed,
        ControllerOffline,
        FlashStateError,
        InitError,
        EraseError,
        WriteError,
        VerifyError,
        CopyError,
        CleanUpError,
        FinalCheckError,
        Success,
        UnknownError,
        /// <summary>
        /// These three aliases all equal Success, so a switch statement can hold only one case
        /// label among them.
        /// </summary>
        UpdateComplete = Success,
        Success_UpToDate = Success,
        Info_DecoderExists = Success
    }

    /// <summary>
    /// Nine distinct step values numbered 0–8; the later names reuse them.
    /// </summary>
    public enum UpdaterState
    {        
        InitStarted,
        InitCompleted,
        EraseStarted,
        EraseCompleted,
        WriteStarted,
        WriteProgress,
        WriteCompleted,
        VerifyStarted,
        VerifyCompleted,
        // The start-up window's names for these steps
        StartBootloader = InitStarted,
        LoadUpdater     = InitCompleted,
        UpdaterStarting = EraseStarted,
        WaitForUpdater  = EraseCompleted,
        UpdaterStarted  = WriteStarted,
        Update          = WriteProgress,
        UpdateEnding    = WriteCompleted,
        UpdaterEnded    = VerifyStarted,
        UpdateComplete  = VerifyCompleted,
        // The decoder update wizard's names for these steps
        Waiting_Erase   = InitStarted,
        Erase           = EraseStarted,
        Wait_Save       = WriteStarted,
        Save            = WriteProgress,
        Wait_Verify     = VerifyStarted,
        Finished        = VerifyCompleted
    }

    public enum ControllerInit
    {
        Offline         = 0,
        UpdatePending   = 1,
        Completed       = 2,
        Aborted         = 3,
        /// <summary>
        /// None equals Offline (0) and Bootblock equals Aborted (3).
        /// </summary>
        None            = Offline,
        Bootblock       = Aborted
    }

    public enum ControllerID
    {
        RF      = 0,
        MCU     = 1,
        DEC     = 2,
        /// <summary>
        /// Controller_AUX passes AUX (3) to its base controller.
        /// </summary>
        AUX     = 3
    }

    public enum OpState
    {
        Bootloader      = 0,
        Application     = 1,
        UpdatePending   = 2,
        Error           = 3
    }

    public enum DataDir
    {
        /// <summary>
        /// The value is shifted into bit 6 of command parameter bytes, so Set becomes 0x40.
        /// </summary>
        Get = 0,
        Set = 1
    }

    public enum MotorDir
    {
        Backwards   = 0,
        Forwards    = 1
    }

    public enum CarDataQuery
    {
        DCC         = 0,
        Telemetry   = 1
    }

    public enum CarLight
    {
        Front   = 0,
        Reverse = 1,
        Rear    = 2,
        Left    = 3,
        Right   = 4,
        Cabin   = 5,
        Tag     = 6
    }
}
