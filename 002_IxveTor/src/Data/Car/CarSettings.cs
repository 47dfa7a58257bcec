/*
 * Car settings groups, numbered 0 to 8 in declaration order.
 */
namespace IxveTor.Data.Car
{
    public enum CarSettings
    {
        General,
        PortMapping,
        CarLights,
        FxxConfig,
        MotorCharacteristics,
        MotorMapping,
        MotorProfile,
        ACC,
        PortMappingE,
    }
}
