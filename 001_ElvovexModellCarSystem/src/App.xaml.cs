using System.Windows;

namespace _Elvovex_Modell__Car_System
    {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
        {
        }
    }
