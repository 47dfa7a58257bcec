/*
 * Holds the state, version string and checksum string that Controller.Initialize records.
 */
namespace IxveTor.Communication
{
    public class Controller_Status
    {
        public OpState OpState { get; set; }
        public string Version { get; set; }
        public string Checksum { get; set; }
    }
}
