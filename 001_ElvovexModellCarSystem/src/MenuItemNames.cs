using System.Text;

namespace _Elvovex_Modell__Car_System
{
    /// <summary>
    /// Enumerates the MenuItem Names of the UI.
    /// </summary>
    public enum MenuItemNames
    {
        /// <summary>
        /// The menu item "Fahrzeug übersicht"
        /// </summary>
        Garage = 0,

        /// <summary>
        /// The menu item "Decoderoptionen"
        /// </summary>
        Decoder = 1
    }
}
