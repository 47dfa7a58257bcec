/*
 * Runs the startup sequence in a modal window and closes it with DialogResult true once the
 * hardware is ready. StartWindow_Properties is the window's data context, and its setters raise
 * PropertyChanged so the stage brushes and progress text redraw as Initialize_CarSystem advances.
 * The stages run in a fixed order: connectivity and software update, settings migration, USB
 * connection with retry, controller initialisation, and pending firmware updates for the MCU and
 * then the RF controller. Garage load and sync, and event wiring, come last.
 * Updater_UpdaterStateChanged turns each updater state into a percentage, using the
 * MasterUpdateStep that the sequence sets before each update runs.
 */
using IxveTor.Controls.Dialogs;
using IxveTor.Firmware;
using IxveTor.Update;
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using System.Windows.Threading;

namespace _Elvovex_Modell__Car_System
    {
    /// <summary>
    /// Every property except MasterUpdateStep raises PropertyChanged; MasterUpdateStep is a plain
    /// auto-property that only feeds the percentage computation.
    /// </summary>
    public class StartWindow_Properties : INotifyPropertyChanged
        {
        #region Data
        public event PropertyChangedEventHandler PropertyChanged;

        private Brush updateStateBrush;
        private Brush usbStateBrush;
        private Brush masterStateBrush;
        private Thickness updateStateBorder;
        private Thickness usbStateBorder;
        private Thickness masterStateBorder;
        private String progressText;
        #endregion

        #region Public Properties
        public Brush UpdateStateBrush
            {
            get { return (updateStateBrush); }
            set { updateStateBrush = value; OnPropertyChanged("UpdateStateBrush"); }
            }

        public Brush USBStateBrush
            {
            get { return (usbStateBrush); }
            set { usbStateBrush = value; OnPropertyChanged("USBStateBrush"); }
            }

        public Brush MasterStateBrush
            {
            get { return (masterStateBrush); }
            set { masterStateBrush = value; OnPropertyChanged("MasterStateBrush"); }
            }

        public Thickness UpdateStateBorder
            {
            get { return (updateStateBorder); }
            set { updateStateBorder = value; OnPropertyChanged("UpdateStateBorder"); }
            }

        public Thickness USBStateBorder
            {
            get { return (usbStateBorder); }
            set { usbStateBorder = value; OnPropertyChanged("USBStateBorder"); }
            }

        public Thickness MasterStateBorder
            {
            get { return (masterStateBorder); }
            set { masterStateBorder = value; OnPropertyChanged("MasterStateBorder"); }
            }

        public String ProgressText
            {
            get { return (progressText); }
            set { progressText = value; OnPropertyChanged("ProgressText"); }
            }

        /// <summary>
        /// Holds 0 during the MCU update and 1 during the RF update; multiplied by 50, it gives
        /// each controller its own half of the 0–100 scale.
        /// </summary>
        public int MasterUpdateStep { get; set; }
        #endregion

        #region Constructor
        public StartWindow_Properties()
            {
            // The application resources must contain CarSysColor_LightGrey, because FindResource
            // throws when a key is missing.
            UpdateStateBrush = (Brush)(Application.Current.FindResource("CarSysColor_LightGrey"));
            USBStateBrush = (Brush)(Application.Current.FindResource("CarSysColor_LightGrey"));
            MasterStateBrush = (Brush)(Application.Current.FindResource("CarSysColor_LightGrey"));
            UpdateStateBorder = new Thickness(3);
            USBStateBorder = new Thickness(3);
            MasterStateBorder = new Thickness(3);
            ProgressText = "";
            MasterUpdateStep = 0;
            }
        #endregion

   

        #region Notify property changed.
        /// <summary>
        /// Each setter passes its name as a string, which must match the property name exactly or
        /// the bindings miss the change.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
            {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        #endregion
        }

    public partial class StartWindow : MetroWindow
        {
        #region Properties
        private StartWindow_Properties StartWindowProperties { get; set; }
        #endregion

        #region Constructor
        public StartWindow()
            {
            InitializeComponent();

            // As the DataContext, this object is where the XAML bindings read the brushes, borders
            // and progress text.
            StartWindowProperties = new StartWindow_Properties();
            DataContext = StartWindowProperties;

            }
        #endregion

        #region Event Handler
        private void StartWindow_Loaded(object sender, RoutedEventArgs e)
            {
            // ContextIdle ranks below render priority, so the startup work begins only after
            // pending layout and render work has been processed.
            Dispatcher.BeginInvoke(
                new System.Action(() => 
                    { 
                    Initialize_CarSystem(); 
                    }
                ),
                DispatcherPriority.ContextIdle);
            }
        #endregion

        #region Car-System Initialzie

        /// <summary>
        /// Each blocking call runs inside Task.Run and is awaited, so the window keeps drawing
        /// while a step is in progress. A stage brush turns orange when its stage begins and lime
        /// when it ends; the connectivity brush turns red instead when the ping failed.
        /// </summary>
        private async void Initialize_CarSystem()
            {
            bool InternetReady = false;
            bool USBReady = false;
            bool MasterOperational = false;
            bool res = false;


            StartWindowProperties.UpdateStateBrush = Brushes.Orange;
            // Connectivity is a single ping with a 1000 ms timeout and a 32-byte buffer. Any
            // exception, such as a host name that fails to resolve, counts as offline.
            InternetReady = await Task.Run(() =>
                {
                try
                    {
                    using Ping myPing = new Ping();
                    String host = "google.com";
                    byte[] buffer = new byte[32];
                    int timeout = 1000;
                    PingOptions pingOptions = new PingOptions();

                    return (myPing.Send(host, timeout, buffer, pingOptions).Status == IPStatus.Success);
                    }
                catch (Exception)
                    {
                    }
                return (false);
                });
            CarSystem.OfflineMode = !InternetReady;

            if (InternetReady)
                {
                // The running assembly's file version is what gets passed to
                // Software.UpdateAvailable.
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
                string versionID = versionInfo.FileVersion;
                    
                if (await Task.Run(() => 
                    {
                    return (Software.UpdateAvailable(versionID));
                    }
                ))
                    {
                    await Task.Run(() => 
                        {
                        // The download, the notice dialog and StartUpdate run in that order, each
                        // starting only after the previous one returns.
                        return (Software.DownloadCurrentVersion());
                        }
                    );
                    OverlayDialog.Display(this, (OverlayDialogConfig)(TryFindResource("StartWindow_ErrorDialog_S2_UpdateStart")));
                    Software.StartUpdate();
                    }
                }
            // Red reflects only the ping result; the sequence carries on with OfflineMode set.
            StartWindowProperties.UpdateStateBrush = InternetReady ? Brushes.Lime : Brushes.Red;
            FWData.Init();
            
            // Initialize local access to user settings (necessary to keep settings after updating)
            try
                { 
                // Upgrade copies settings saved by the previous application version into the
                // current one, and clearing and saving the flag keeps that from repeating on later
                // starts.
                if (Properties.Settings.Default.UpgradeRequired)
                    {
                    Properties.Settings.Default.Upgrade();
                    Properties.Settings.Default.UpgradeRequired = false;
                    Properties.Settings.Default.Save();
                    }

                if (Properties.Settings.Default.IsFirstRun)
                    {
                    // The flag is cleared and saved before the browser is opened, so the setup
                    // page opens only on the first run even if launching it fails. The empty catch
                    // swallows any settings or launch error.
                    Properties.Settings.Default.IsFirstRun = false;
                    Properties.Settings.Default.Save();


                    /* Navigate to setup article */
                    Process.Start(new ProcessStartInfo("https://setup.example/software/") { UseShellExecute = true });
                    }
                }
            catch { }

            StartWindowProperties.USBStateBrush = Brushes.Orange;
            // A single Master is created, and every retry below calls Connect on that same
            // instance.
            CarSystem.Master = new IxveTor.Communication.Master();

            do
                {
                // A successful Connect leads to controller initialisation. A failed one shows a
                // dialog: Retry tries again, and any button other than Retry or Offline exits the
                // process.
                if (CarSystem.Master.Connect())
                    {
                    USBReady = true;
                        
                    await Task.Run(()=>
                        {
                        // The MCU gets StartBootloader with 1 before either controller is
                        // initialised; both controllers get a call with 0 after their update
                        // checks further down.
                        return (CarSystem.Master.MCU.General.StartBootloader(1));
                        }
                    );
                    IxveTor.Communication.ControllerInit RF_Init = await Task.Run(() =>
                       {
                       return (CarSystem.Master.RF.Initialize());
                       }
                    );

                     IxveTor.Communication.ControllerInit MCU_Init = await Task.Run(()=>
                        {
                        return (CarSystem.Master.MCU.Initialize());
                        }
                    );
                    // Both controllers must report an init result other than None and Bootblock.
                    // For example, RF returning Bootblock fails the check even when the MCU is
                    // fine, and the process exits after the dialog.
                    MasterOperational = (MCU_Init != IxveTor.Communication.ControllerInit.None) 
                    && (RF_Init != IxveTor.Communication.ControllerInit.None)
                    && (MCU_Init != IxveTor.Communication.ControllerInit.Bootblock)
                    && (RF_Init != IxveTor.Communication.ControllerInit.Bootblock);
                    
                    
                    if(!MasterOperational)
                        {
                        OverlayDialog.Display(this, (OverlayDialogConfig)(TryFindResource("StartWindow_ErrorDialog_S5_MasterInit")));
                        System.Environment.Exit(0);
                        }
                    }
                else
                    {
                    ControlButton button = OverlayDialog.Display(this, (OverlayDialogConfig)(TryFindResource("StartWindow_ErrorDialog_S5_Serial")));
                    if (button == ControlButton.Retry)
                        continue;
                    if (button == ControlButton.Offline)
                        USBReady = false;
                    else
                        System.Environment.Exit(0);
                    }
                    
                // The loop ends only when a connection exists and both controllers are
                // operational.
                res = (USBReady & MasterOperational);
                } while (res == false);
            StartWindowProperties.USBStateBrush = Brushes.Lime;

            StartWindowProperties.MasterStateBrush = Brushes.Orange;
            // Each controller whose initialisation found an update pending is updated here: the MCU
            // first as step 0, then the RF controller as step 1. Any result other than
            // UpdateComplete ends the program.
            if (CarSystem.Master.MCU.Status.OpState == IxveTor.Communication.OpState.UpdatePending)
                {
                StartWindowProperties.MasterUpdateStep = 0;

                // The updater wraps the controller and reports its stages through
                // UpdaterStateChanged, which drives the percentage text.
                IxveTor.Communication.Controller_Updater MCU_Updater = new IxveTor.Communication.Controller_Updater(CarSystem.Master.MCU);
                MCU_Updater.UpdaterStateChanged += Updater_UpdaterStateChanged;

                IxveTor.Communication.UpdaterResult result = await Task.Run(() =>
                    {
                    return (MCU_Updater.Run());
                    }
                );
                if(result != IxveTor.Communication.UpdaterResult.UpdateComplete)
                    {
                    OverlayDialog.Display(this, (OverlayDialogConfig)(TryFindResource("StartWindow_ErrorDialog_S6_UpdateFailed")));
                    System.Environment.Exit(0);
                    }
                }
            // Runs whether or not an MCU update was pending.
            CarSystem.Master.MCU.General.StartBootloader(0);

            if (CarSystem.Master.RF.Status.OpState == IxveTor.Communication.OpState.UpdatePending)
                {
                // Step 1 moves the RF progress into the 50–95% range.
                StartWindowProperties.MasterUpdateStep = 1;

                IxveTor.Communication.Controller_Updater RF_Updater = new IxveTor.Communication.Controller_Updater(CarSystem.Master.RF);
                RF_Updater.UpdaterStateChanged += Updater_UpdaterStateChanged;

                IxveTor.Communication.UpdaterResult result = await Task.Run(() =>
                    {
                    return (RF_Updater.Run());
                    }
                );
                if (result != IxveTor.Communication.UpdaterResult.UpdateComplete)
                    {
                    OverlayDialog.Display(this, (OverlayDialogConfig)(TryFindResource("StartWindow_ErrorDialog_S6_UpdateFailed")));
                    System.Environment.Exit(0);
                    }
                }
            CarSystem.Master.RF.General.StartBootloader(0);
    
            StartWindowProperties.MasterStateBrush = Brushes.Lime;

            // The garage is loaded after both controllers reach their final state and before
            // SyncGarage needs its car ids.
            CarSystem.Garage = new IxveTor.Data.Garage.Garage();
            CarSystem.Garage.Load();

            // RF's program is started before the MCU's; Terminate starts them in the opposite
            // order.
            await Task.Run(()=>
                {
                return (CarSystem.Master.RF.General.StartProgram());
                }
            );

            await Task.Run(() =>
                {
                return (CarSystem.Master.MCU.General.StartProgram());
                }
            );

            // SyncGarage receives the garage's car ids and returns a list of ids. Each returned id
            // is added to the garage, so an empty list changes nothing.
            List<int> InvalidCarIDs = await Task.Run(() =>
                {
                return (CarSystem.Master.SyncGarage(CarSystem.Garage.Cars.Keys.ToList()));
                }
            );
            if (InvalidCarIDs.Count > 0)
                {
                foreach (int id in InvalidCarIDs)
                    CarSystem.Garage.AddCar(id);
                }

            // Both static UI references must already be assigned at this point, because creating a
            // delegate from a method on a null instance throws.
            CarSystem.Master.EventPacketReceived += CarSystem.UI.Garage.Main.EventPacketHandler;
            CarSystem.Master.Disconnected += CarSystem.UI.MainWindow.MasterDisconnected;
            await Task.Run(() =>
                {
                CarSystem.Master.SetSupervisor(true);
                }
            );

            // Setting DialogResult is valid only for a window opened with ShowDialog; it closes
            // the window and returns true to that caller.
            this.DialogResult = true;
            this.Close();
            }

        /// <summary>
        /// Places each updater state at a fixed offset inside the current step's 50-point half: 0,
        /// 5, 10, 15 and 20, then 20–40 during Update, then 40 and 45. WaitForUpdater, for example,
        /// shows 15% for the MCU and 65% for RF. States not listed leave the text unchanged.
        /// </summary>
        void Updater_UpdaterStateChanged(IxveTor.Communication.UpdaterState state, DateTime timestamp, double progress = 0)
            {
            switch (state)
                {
                case IxveTor.Communication.UpdaterState.StartBootloader:
                    // The ring is shown at the start of each step and hidden at the end of the RF
                    // step, or of the MCU step when no RF update follows. When both run, it thus
                    // stays open from the MCU step to the end of the RF step.
                    Dispatcher.BeginInvoke(
                        new System.Action(() =>
                            {
                            updateIcon.Opacity = 0.15;
                            updateRing.Visibility = Visibility.Visible;
                            }
                        ),
                        DispatcherPriority.ContextIdle);
                    StartWindowProperties.ProgressText = ((StartWindowProperties.MasterUpdateStep * 50) + 0).ToString()+ "%";
                    break;
                case IxveTor.Communication.UpdaterState.LoadUpdater:
                    StartWindowProperties.ProgressText = ((StartWindowProperties.MasterUpdateStep * 50) + 5).ToString() + "%";
                    break;
                case IxveTor.Communication.UpdaterState.UpdaterStarting:
                    StartWindowProperties.ProgressText = ((StartWindowProperties.MasterUpdateStep * 50) + 10).ToString() + "%";
                    break;
                case IxveTor.Communication.UpdaterState.WaitForUpdater:
                    StartWindowProperties.ProgressText = ((StartWindowProperties.MasterUpdateStep * 50) + 15).ToString() + "%";
                    break;
                case IxveTor.Communication.UpdaterState.UpdaterStarted:
                    StartWindowProperties.ProgressText = ((StartWindowProperties.MasterUpdateStep * 50) + 20).ToString() + "%";
                    break;
                case IxveTor.Communication.UpdaterState.Update:
                    // Progress is scaled by 0.2, so a progress of 100 gives offset 40, the same as
                    // UpdateEnding. With step 1 and progress 50 the text is 50 + 20 + 10 = "80%";
                    // the "00" format rounds to a whole number.
                    StartWindowProperties.ProgressText = ((StartWindowProperties.MasterUpdateStep * 50) + 20 + (0.2 * progress)).ToString("00") + "%";
                    break;
                case IxveTor.Communication.UpdaterState.UpdateEnding:
                    StartWindowProperties.ProgressText = ((StartWindowProperties.MasterUpdateStep * 50) + 40).ToString() + "%";
                    break;
                case IxveTor.Communication.UpdaterState.UpdaterEnded:
                    StartWindowProperties.ProgressText = ((StartWindowProperties.MasterUpdateStep * 50) + 45).ToString() + "%";
                    break;
                case IxveTor.Communication.UpdaterState.UpdateComplete:
                    StartWindowProperties.ProgressText = "";
                    // A step above 0 means the RF update has just finished. Otherwise RF's OpState
                    // is read live to see whether a second update follows.
                    if (StartWindowProperties.MasterUpdateStep > 0 || CarSystem.Master.RF.Status.OpState != IxveTor.Communication.OpState.UpdatePending)
                        {
                        Dispatcher.BeginInvoke(
                            new System.Action(() =>
                                {
                                updateIcon.Opacity = 1;
                                updateRing.Visibility = Visibility.Hidden;
                                }
                            ),
                            DispatcherPriority.ContextIdle);
                        }
                    break;
                }
            }

        #endregion
        }
    }
