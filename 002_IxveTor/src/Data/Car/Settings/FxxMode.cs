/*
 * FxxMode numbers five modes from 0 to 4, and each later name is an alias for one of them, so
 * Custom equals Standard and Input equals AUX.
 */
namespace IxveTor.Data.Car.Settings
{
    public enum FxxMode
    {
        Disabled    = 0,
        Standard    = 1,
        CarLight    = 2,
        ACC         = 3,
        AUX         = 4,
        Off         = Disabled,
        Light       = Standard,
        LightFunction = CarLight,
        Input       = AUX,
        Custom      = Standard,
        PreDefined  = CarLight,
        TrainDepartureLight = ACC,
        DCCFunctionSimulation = AUX
    }
}
