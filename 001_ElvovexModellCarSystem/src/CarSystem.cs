/*
 * Global static hub shared across the application. The nested UI classes hold the current view
 * instances, and Garage and Master hold the data store and controller link that the start window
 * creates. Terminate closes a session by saving the garage, syncing its car ids to the master and
 * restarting both controllers' programs.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace _Elvovex_Modell__Car_System
    {
    public class CarSystem
        {
        #region UI
        public class UI 
            {
            public class Garage
                {
                public static MenuItems.Garage.Garage Main { get; set; }
                }

            public class Decoder
                {
                public static MenuItems.Decoder.Decoder Main { get; set; }
                public static MenuItems.Decoder.Dashboard Dashboard { get; set; }
                public static MenuItems.Decoder.Settings Settings { get; set; }
                }

            public class Master
                {
                public static MenuItems.Master.Master Main { get; set; }
                }

            public static MainWindow MainWindow;
            }
        #endregion

        #region Member variables
        public static IxveTor.Data.Garage.Garage Garage { get; set; }
        public static IxveTor.Communication.Master Master { get; set; }
        #endregion

        public static void Terminate()
            {
            Task T = Task.Run(async() =>
                {
                Garage.Save();

                Master.SyncGarage(Garage.Cars.Keys.ToList());
                await Task.Run(() =>
                    {
                    Master.MCU.General.StartProgram();
                    Master.RF.General.StartProgram();
                    }
                );
                }
            );
            // Waits at most 5000 ms and then returns while the task may still be running; a fault
            // raised within that time surfaces here as an AggregateException.
            T.Wait(5000);
            }

        /// <summary>
        /// Starts true and is overwritten at startup with the inverse of the connectivity check.
        /// </summary>
        public static bool OfflineMode { get; set; } = true;
        }
    }
