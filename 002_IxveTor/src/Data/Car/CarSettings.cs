namespace IxveTor.Data.Car
{
    /// <summary>
    /// Sections of car settings.
    /// </summary>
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
        Lights = CarLights,
        Port = PortMapping,
        Type_General = General,
        Type_MotorCharacteristics = MotorCharacteristics,
        Type_MotorMapping = MotorMapping,
        Type_MotorProfile = MotorProfile,
    }
}
