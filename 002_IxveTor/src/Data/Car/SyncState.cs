/*
 * Sync state of car data, starting at Init (0).
 */
namespace IxveTor.Data.Car
{
    public enum SyncState
    {
        Init,
        UpToDate,
        ReadPending,
        WritePending
    }
}
