/*
 * Telemetry value kinds; Distance shares value 2 with SpeedStep.
 */
namespace IxveTor.Data.Car
{
    public enum CarDataTelemetry
    {
        Voltage     = 0,
        CPUTemp     = 1,
        SpeedStep   = 2,
        Distance    = SpeedStep
    }
}
