/*
 * Four status LED modes, numbered 0 to 3.
 */
namespace IxveTor.Data.Car.Settings
{
    public enum StatusLEDMode
    {
        Mode1,
        Mode2,
        Mode3,
        Mode4
    }
}
