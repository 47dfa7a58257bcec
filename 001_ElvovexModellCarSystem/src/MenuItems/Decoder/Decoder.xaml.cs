/*
 * Hosts the decoder menu as a tab control whose tab 0 is the dashboard and tab 1 the settings.
 * GoToSettings selects the settings tab, then loads the given settings into it. GoToDashboard
 * unloads the settings, switches back and reloads the dashboard. Load always opens the dashboard,
 * and Unload forwards to each tab content that implements IMenuItem.
 */
using IxveTor;
using IxveTor.Data.Car;
using IxveTor.Data.Car.Settings;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace _Elvovex_Modell__Car_System.MenuItems.Decoder
{
    /// <summary>
    /// Interaction logic for Decoder.xaml
    /// </summary>
    public partial class Decoder : UserControl, IMenuItem
    {
        public Decoder()
        {
            InitializeComponent();

            // Each new Decoder overwrites this shared reference, so other views reach whichever
            // instance was constructed last.
            CarSystem.UI.Decoder.Main = this;
        }

        public void GoToSettings(DecoderSettings settings)
        {
            decoderItems.SelectedIndex = 1;
            CarSystem.UI.Decoder.Settings.Load(settings);
        }

        public void GoToDashboard()
        {
            CarSystem.UI.Decoder.Settings.Unload();
            decoderItems.SelectedIndex = 0;
            // The settings may have changed the car's name, icon and keys.
            CarSystem.UI.Decoder.Dashboard.Load();
        }

        public void Load()
        {
            decoderItems.SelectedIndex = 0;
            CarSystem.UI.Decoder.Dashboard.Load();
        }

        public void Unload()
        {
            // Alle TabItems holen
            foreach (TabItem tabitem in decoderItems.Items)
            {
                // IMenuItems auslesen (auch UserControl ist ein IMenuItem)
                IMenuItem menuitem = tabitem.Content as IMenuItem;

                if (menuitem == null)
                    continue;

                menuitem.Unload();
            }
        }
    }
}
