using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using IxveTor.Controls.Dialogs;
using IxveTor.Controls.Notifications;
using IxveTor.Data.Car;
using MahApps.Metro.Controls;
using _Elvovex_Modell__Car_System.MenuItems;
using _Elvovex_Modell__Car_System.MenuItems.Garage;
using _Elvovex_Modell__Car_System.Wizards;

namespace _Elvovex_Modell__Car_System
    {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
        {
        #region Constructor
        /// <summary>
        /// The pages fill CarSystem.UI in their constructors; the start window then connects the
        /// Master and loads the garage before this window is shown.
        /// </summary>
        public MainWindow()
            {
            InitializeComponent();
            CarSystem.UI.MainWindow = this;

            if (!StartCarSystem())
                System.Environment.Exit(0);
            }
        #endregion

        #region Public
        /// <summary>
        /// Dims the window while a wizard or dialog is open over it.
        /// </summary>
        public bool OverlayEnabled
            {
            get { return (overlay.Visibility == Visibility.Visible); }
            set { overlay.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
            }

        /// <summary>
        /// The box fades out on its own, in one second.
        /// </summary>
        public void ShowNotification(string header, string subHeader, BitmapImage icon, double width, double height, double x, double y, int timeout, int fade)
            {
            NotifyBox.Display(this, new NotifyBox_Config()
                {
                Header = header,
                SubHeader = subHeader,
                Icon = icon,
                Width = width,
                Height = height,
                XOffset = x,
                YOffset = y,
                Timeout = timeout
                });
            }

        /// <summary>
        /// Raised on a serial port's thread, by each of the Master's ports; one Master's loss is
        /// handled once and closes its ports. Like the start window, it asks to retry and ends the
        /// program otherwise; a retry runs the start window again.
        /// </summary>
        public void MasterDisconnected(object sender, EventArgs e)
            {
            Dispatcher.Invoke(() =>
                {
                if (sender == lostMaster)
                    return;
                lostMaster = sender;
                CarSystem.Master.Disconnect();

                Garage_CloseDashboard(this);
                master.Unload();
                garage.LoadCars(new Dictionary<int, CarData>());

                if (OverlayDialog.Display(this, (OverlayDialogConfig)(TryFindResource("StartWindow_ErrorDialog_S5_Serial"))) != ControlButton.Retry || !StartCarSystem())
                    System.Environment.Exit(0);
                });
            }
        #endregion

        #region Private
        private object lostMaster;

        private bool StartCarSystem()
            {
            StartWindow startWindow = new StartWindow();
            if (IsVisible)
                startWindow.Owner = this;

            OverlayEnabled = true;
            bool started = (startWindow.ShowDialog() == true);
            OverlayEnabled = false;

            if (started)
                garage.LoadCars(CarSystem.Garage.Cars);
            return (started);
            }

        private void ShowPage(MenuItemNames name)
            {
            UIElement page = pages.Children[(int)name];
            page.Visibility = Visibility.Visible;
            ((IMenuItem)page).Load();
            }

        private void HidePage(MenuItemNames name)
            {
            UIElement page = pages.Children[(int)name];
            ((IMenuItem)page).Unload();
            page.Visibility = Visibility.Collapsed;
            }
        #endregion

        #region Event Handler
        private void Garage_OpenDashboard(object sender, GarageEventArgs e)
            {
            CarSystem.Garage.SelectedAddress = e.CarAddress;
            ShowPage(MenuItemNames.Decoder);
            }

        private void Garage_CloseDashboard(object sender)
            {
            if (CarSystem.Garage.SelectedAddress == null)
                return;

            HidePage(MenuItemNames.Decoder);
            CarSystem.Garage.SelectedAddress = null;
            }

        private void OpenMaster_Click(object sender, RoutedEventArgs e)
            {
            master.Load();
            master.Visibility = Visibility.Visible;
            }

        /// <summary>
        /// The wizard returns no car when it was cancelled.
        /// </summary>
        private void AddCar_Click(object sender, RoutedEventArgs e)
            {
            AddCarWizard wizard = new AddCarWizard() { Owner = this };

            OverlayEnabled = true;
            wizard.ShowDialog();
            OverlayEnabled = false;

            if (wizard.CarData == null || !CarSystem.Garage.AddCar(wizard.CarData))
                return;

            CarSystem.Master.AddGarageCar(wizard.CarData.Address);
            CarSystem.Master.SaveGarageCars();
            garage.LoadCars(CarSystem.Garage.Cars);
            }

        private void MainWindow_Closed(object sender, EventArgs e)
            {
            CarSystem.Terminate();
            }
        #endregion
        }
    }
