/*
 * Light setting enums. StateSequence has four values, and its aliases name the transition each one
 * describes, such as Off2On for On. LightFunction numbers twelve functions from 0 to 11, and every
 * later name is an alias sharing one of those values, so CarOff equals Disabled (11).
 */
namespace IxveTor.Data.Car.Settings
{
    public enum StateSequence
    {
        On,
        Off,
        Rise,
        Fall,
        Static = On,
        Off2On = On,
        On2Off = Off,
        Off2On2Off = Rise,
        On2Off2On = Fall
    }

    public enum LightFunction
    {
        Light       = 0,
        Reverse     = 1,
        Brake       = 2,
        IndLeft     = 3,
        IndRight    = 4,
        Cabin       = 5,
        HighBeam    = 6,
        Hazard      = 7,
        Park        = 8,
        FogLight    = 9,
        RearFogLight= 10,
        Disabled    = 11,
        FoglightFront = FogLight,
        FoglightRear = RearFogLight,
        FlasherLeft = IndLeft,
        FlasherRight = IndRight,
        FlasherWarning = Hazard,
        IndicLeft   = IndLeft,
        IndicRight  = IndRight,
        Warning     = Hazard,
        RearPositionLight = Park,
        CarOff      = Disabled
    }
}
