/*
 * Declares the Load and Unload pair that menu pages implement, and the DecoderSettings values
 * whose numbers select settings tabs by position.
 */
namespace _Elvovex_Modell__Car_System.MenuItems
{
    public interface IMenuItem
    {
        void Load();
        void Unload();
    }
}

namespace _Elvovex_Modell__Car_System.MenuItems.Decoder
{
    public enum DecoderSettings
    {
        General         = 0,
        PortMapping     = 1,
        Motor           = 2,
        CarLights       = 3,
        FxxConfig       = 4,
        ACC             = 5
    }
}
