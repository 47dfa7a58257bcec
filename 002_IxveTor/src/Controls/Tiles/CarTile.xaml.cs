/*
 * Presents one car as a clickable tile whose name, address, online flag, icon, switches and four
 * gauge readouts mirror a CarData record. SetCarData stores the record, and Refresh copies its
 * values into dependency properties and child controls, writing only what has changed. The Mode
 * setter enables or dims the address, update and delete buttons, the bar controls and the bottom
 * status area for each connection state, and it zeroes the gauges. Every click handler marks its
 * event handled and raises it again as one of the tile's own events, leaving the actual work to
 * whoever subscribes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxveTor.Data.Car;
using IxveTor.Controls.Text;
using IxveTor.Controls.Buttons;
using System.Windows.Media.Imaging;

namespace IxveTor.Controls.Tiles
{
    /// <summary>
    /// Interaction logic for CarTile.xaml
    /// </summary>
    public partial class CarTile : UserControl
    {
        /// <summary>
        /// Each event has its own delegate with the same (sender, RoutedEventArgs) shape, and the
        /// tile passes itself as the sender.
        /// </summary>
        public delegate void SelectEvent(object sender, RoutedEventArgs e);
        public delegate void ChangeAddressEvent(object sender, RoutedEventArgs e);
        public delegate void UpdateEvent(object sender, RoutedEventArgs e);
        public delegate void DeleteEvent(object sender, RoutedEventArgs e);
        public delegate void OverrideDCC_ButtonClickedEvent(object sender, RoutedEventArgs e);
        public delegate void Lights_ButtonClickedEvent(object sender, RoutedEventArgs e);
        public delegate void RightButtonClickEvent(object sender, RoutedEventArgs e);

        public event OverrideDCC_ButtonClickedEvent OverrideDCC_ButtonClicked;
        public event Lights_ButtonClickedEvent Lights_ButtonClicked;
        public event SelectEvent Select;
        public event ChangeAddressEvent ChangeAddress;
        public event UpdateEvent Update;
        public event DeleteEvent Delete;
        public event RightButtonClickEvent RightButtonClick;

        /// <summary>
        /// Disabled parts are drawn at half opacity and enabled parts at full opacity.
        /// </summary>
        private const double opacity_disabled = .5;
        private const double opacity_enabled = 1;
        private CarTileMode mode = CarTileMode.Offline;
        public BitmapImage CarIcon
        {
            get { return (BitmapImage)GetValue(CarIconProperty); }
            set { SetValue(CarIconProperty, value); }
        }
        /// <summary>
        /// The icon is registered without metadata, so it defaults to null until Refresh loads one.
        /// </summary>
        public static readonly DependencyProperty CarIconProperty =
            DependencyProperty.Register("CarIcon", typeof(BitmapImage), typeof(CarTile));
        /// <summary>
        /// Remembers which icon name was last loaded, so Refresh fetches a new image only when the
        /// record's icon name changes.
        /// </summary>
        private string CarIconName { get; set; }
        public string CarName
        {
            get { return (string)GetValue(CarNameProperty); }
            set { SetValue(CarNameProperty, value); }
        }

        /// <summary>
        /// Name, group and address default to empty strings and the status defaults to false, so
        /// bindings have a value before any record is applied.
        /// </summary>
        public static readonly DependencyProperty CarNameProperty =
            DependencyProperty.Register("CarName", typeof(String), typeof(CarTile), new PropertyMetadata(""));
        public string CarGroup
        {
            get { return (string)GetValue(CarGroupProperty); }
            set { SetValue(CarGroupProperty, value); }
        }

        public static readonly DependencyProperty CarGroupProperty =
            DependencyProperty.Register("CarGroup", typeof(String), typeof(CarTile), new PropertyMetadata(""));

        public string CarAddress
        {
            get { return (string)GetValue(CarAddressProperty); }
            set { SetValue(CarAddressProperty, value); }
        }

        public static readonly DependencyProperty CarAddressProperty =
            DependencyProperty.Register("CarAddress", typeof(String), typeof(CarTile), new PropertyMetadata(""));

        public bool CarStatus
        {
            get { return (bool)GetValue(CarStatusProperty); }
            set { SetValue(CarStatusProperty, value); }
        }

        public static readonly DependencyProperty CarStatusProperty =
            DependencyProperty.Register("CarStatus", typeof(bool), typeof(CarTile), new PropertyMetadata(false));

        public CarTileMode Mode
        {
            get { return this.mode; }
            set
            {
                // Assigning the current value returns early, so neither the enabled states nor the
                // gauges are touched.
                if (value == this.mode) { return; }
                this.mode = value;

                switch (this.mode)
                {
                    // In Offline only delete stays usable. Address, update, the bars and the
                    // status area are disabled and dimmed, and the car icon is shown at half
                    // opacity.
                    case CarTileMode.Offline:
                        this.btAddress.IsEnabled = false;
                        this.btUpdate.IsEnabled = false;
                        this.btDelete.IsEnabled = true;

                        this.btAddress.Opacity = opacity_disabled;
                        this.btUpdate.Opacity = opacity_disabled;
                        this.btDelete.Opacity = opacity_enabled;

                        this.barsL.IsEnabled = false;
                        this.barsR.IsEnabled = false;


                        this.barsL.Opacity = opacity_disabled;
                        this.barsR.Opacity = opacity_disabled;

                        this.statusBottom.IsEnabled = false;


                        this.statusBottom.Opacity = opacity_disabled;

                        this.imgUpdateIcon.Visibility = Visibility.Hidden;
                        this.imgCarIcon.Visibility = Visibility.Visible;
                        this.imgCarIcon.Opacity = opacity_disabled;
                        break;

                    // In UpdatePending update and delete are usable but address and the live areas
                    // are not, and the update icon replaces the car icon.
                    case CarTileMode.UpdatePending:
                        this.btAddress.IsEnabled = false;
                        this.btUpdate.IsEnabled = true;
                        this.btDelete.IsEnabled = true;

                        this.btAddress.Opacity = opacity_disabled;
                        this.btUpdate.Opacity = opacity_enabled;
                        this.btDelete.Opacity = opacity_enabled;

                        this.barsL.IsEnabled = false;
                        this.barsR.IsEnabled = false;


                        this.barsL.Opacity = opacity_disabled;
                        this.barsR.Opacity = opacity_disabled;


                        this.statusBottom.IsEnabled = false;


                        this.statusBottom.Opacity = opacity_disabled;


                        this.imgUpdateIcon.Visibility = Visibility.Visible;
                        this.imgCarIcon.Visibility = Visibility.Hidden;
                        this.imgCarIcon.Opacity = opacity_enabled;
                        break;

                    // In Online every button, both bar controls and the status area are enabled at
                    // full opacity, and the car icon is shown.
                    case CarTileMode.Online:
                        this.btAddress.IsEnabled = true;
                        this.btUpdate.IsEnabled = true;
                        this.btDelete.IsEnabled = true;

                        this.btAddress.Opacity = opacity_enabled;
                        this.btUpdate.Opacity = opacity_enabled;
                        this.btDelete.Opacity = opacity_enabled;

                        this.barsL.IsEnabled = true;
                        this.barsR.IsEnabled = true;


                        this.barsL.Opacity = opacity_enabled;
                        this.barsR.Opacity = opacity_enabled;

                        this.statusBottom.IsEnabled = true;


                        this.statusBottom.Opacity = opacity_enabled;

                        this.imgUpdateIcon.Visibility = Visibility.Hidden;
                        this.imgCarIcon.Visibility = Visibility.Visible;
                        this.imgCarIcon.Opacity = opacity_enabled;
                        break;
                }

                // The gauges are cleared on each mode change and refilled by the next Refresh.
                this.accPeek.Value = 0;
                this.batteryPeek.Value = 0;
                this.speedPeek.Value = 0;
                this.tempPeek.Value = 0;
            }
        }

        public CarTile(CarData carData)
        {
            InitializeComponent();

            // The field already holds Offline, so this assignment returns early. The Offline
            // branch above does not run here, and the controls keep their markup state until the
            // mode first changes.
            this.Mode = CarTileMode.Offline;
            this.SetCarData(carData);
        }

        private void Tile_Click(object sender, RoutedEventArgs e)
        {
            // Marking the click handled stops it from routing on to ancestor elements before
            // Select is raised.
            e.Handled = true;

            this.Select?.Invoke(this, e);
        }

        /// <summary>
        /// A right-click on the tile asks for the car's action menu.
        /// </summary>
        private void Tile_RightClick(object sender, MouseButtonEventArgs e)
        {
            // The handler receives MouseButtonEventArgs and passes them on as RoutedEventArgs, so
            // listeners can downcast to read the button and the position.
            e.Handled = true;

            this.RightButtonClick?.Invoke(this, e);
        }

        private void OverrideDCC_Click(object sender, RoutedEventArgs e)
        {
            // Flips the checked state itself before raising the event, so subscribers read the
            // toggled value. Negating a null IsChecked yields null.
            this.btOverrideDCC.IsChecked = !this.btOverrideDCC.IsChecked;
            e.Handled = true;
            this.OverrideDCC_ButtonClicked?.Invoke(this, e);
        }

        private void Lights_Click(object sender, RoutedEventArgs e)
        {
            this.btLights.IsChecked = !this.btLights.IsChecked;
            e.Handled = true;
            this.Lights_ButtonClicked?.Invoke(this, e);
        }

        private void Address_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            this.ChangeAddress?.Invoke(this, e);
        }

        private void Update_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            this.Update?.Invoke(this, e);
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            this.Delete?.Invoke(this, e);
        }

        private CarData CarData { get; set; }

        public void SetCarData(CarData carData)
        {
            this.CarData = carData;
            this.Refresh();
        }

        /// <summary>
        /// Null while no record is set, otherwise the record's numeric address. CarAddress, by
        /// contrast, is the text shown on the tile.
        /// </summary>
        public int? Address
        {
            get
            {
                return this.CarData == null ? (int?)null : this.CarData.Address;
            }
        }

        public void Refresh()
        {
            // For address 12 the tile's Name becomes carTile_12. Every field below follows the
            // same compare-then-write pattern, so unchanged values are left alone.
            if (this.Name != $"carTile_{this.CarData.Address}")
            {
                this.Name = $"carTile_{this.CarData.Address}";
            }
            if (this.CarName != this.CarData.Settings.General.Name)
            {
                this.CarName = this.CarData.Settings.General.Name;
            }
            if (this.CarAddress != this.CarData.Address.ToString())
            {
                this.CarAddress = this.CarData.Address.ToString();
            }
            if (this.CarStatus != this.CarData.Online)
            {
                this.CarStatus = this.CarData.Online;
            }
            // Comparing against the cached name rather than the image avoids fetching the icon
            // from StorageManager on every Refresh.
            if (this.CarIconName != this.CarData.Settings.General.IconName)
            {
                this.CarIconName = this.CarData.Settings.General.IconName;
                this.CarIcon = StorageManager.Icons.Get(this.CarData.Settings.General.IconName);
            }
            // IsChecked.Value assumes the toggles hold true or false, not null.
            if (this.btLights.IsChecked.Value != this.CarData.DCC.LightState)
            {
                this.btLights.IsChecked = this.CarData.DCC.LightState;
            }
            if (this.btOverrideDCC.IsChecked.Value != this.CarData.DCC.Override)
            {
                this.btOverrideDCC.IsChecked = this.CarData.DCC.Override;
            }
            // The four gauges show speed, voltage, processor temperature and relative range, taken
            // from the DCC, telemetry and ACC parts of the record.
            if (this.speedPeek.Value != this.CarData.DCC.SpeedC)
            {
                this.speedPeek.Value = this.CarData.DCC.SpeedC;
            }
            if (this.batteryPeek.Value != this.CarData.Telemetry.Voltage)
            {
                this.batteryPeek.Value = this.CarData.Telemetry.Voltage;
            }
            if (this.tempPeek.Value != this.CarData.Telemetry.CPUTemp)
            {
                this.tempPeek.Value = this.CarData.Telemetry.CPUTemp;
            }
            if (this.accPeek.Value != this.CarData.ACC.RelativeRange)
            {
                this.accPeek.Value = this.CarData.ACC.RelativeRange;
            }

        }
    }
}
