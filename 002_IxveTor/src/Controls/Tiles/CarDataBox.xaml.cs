/*
 * Shows one car's name, address, light and override switches and four gauge readouts in a box,
 * with a select button coloured by connection mode. SetCarData stores the car record and calls
 * Update, which copies each value from the record into its control. Update needs a record to be
 * set first, because it reads the record's members directly. Changing Mode recolours the button,
 * hides the control panel and zeroes the gauges, and the next Update fills them again. Clicks on
 * the dashboard part are passed on through IndicatorBoxClicked.
 */
using IxveTor.Data.Car;
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;
using IxveTor.Controls.Buttons;

namespace IxveTor.Controls.Tiles
{
    /// <summary>
    /// Interaction logic for CarDataBox.xaml
    /// </summary>
    public partial class CarDataBox : UserControl
    {
        public delegate void IndicatorBoxClickedEvent(object sender, RoutedEventArgs e);
        public event IndicatorBoxClickedEvent IndicatorBoxClicked;

        /// <summary>
        /// The field starts at Offline, so assigning Offline before any other mode returns early
        /// and leaves the button colour as the markup sets it.
        /// </summary>
        private CarDataBoxMode mode = CarDataBoxMode.Offline;

        /// <summary>
        /// This constructor leaves CarData unset, so SetCarData has to run before Update is called.
        /// </summary>
        public CarDataBox()
        {
            InitializeComponent();
        }

        public CarDataBox(CarData carData)
        {
            InitializeComponent();
            this.SetCarData(carData);
        }

        public CarDataBoxMode Mode
        {
            get { return this.mode; }
            set
            {
                // Assigning the current value returns here, so the panel and gauges are reset only
                // on a real mode change.
                if (value == this.mode) { return; }
                this.mode = value;
                switch (this.mode)
                {
                    case CarDataBoxMode.Offline:
                        this.btSelect.Background = System.Windows.Media.Brushes.Red;
                        break;

                    case CarDataBoxMode.UpdatePending:
                        this.btSelect.Background = System.Windows.Media.Brushes.Orange;
                        break;

                    case CarDataBoxMode.Online:
                        this.btSelect.Background = System.Windows.Media.Brushes.Lime;
                        break;
                }

                // The gauges drop to 0 on every mode change. Update rewrites each one, because it
                // then differs from 0 unless the car reports exactly 0.
                this.controlGrid.Visibility = System.Windows.Visibility.Collapsed;
                this.speedPeek.Value = 0;
                this.batteryPeek.Value = 0;
                this.tempPeek.Value = 0;
                this.accPeek.Value = 0;
            }
        }

        private void OpenControls_Click(object sender, RoutedEventArgs e)
        {
            // The panel opens only when it is closed and the car is Online. Any other click closes
            // it, so in Offline or UpdatePending the panel can never be opened.
            if (this.controlGrid.Visibility == System.Windows.Visibility.Collapsed && this.Mode == CarDataBoxMode.Online)
            {
                this.controlGrid.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.controlGrid.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void OpenDashboard_Click(object sender, RoutedEventArgs e)
        {
            this.IndicatorBoxClicked?.Invoke(this, e);
        }

        public void Update()
        {
            // Each field is written only when the shown value differs. For address 7 the control's
            // name becomes carTile_7.
            if (this.Name != $"carTile_{this.CarData.Address}")
            {
                this.Name = $"carTile_{this.CarData.Address}";
            }
            if (this.tbName.Text != this.CarData.Settings.General.Name)
            {
                this.tbName.Text = this.CarData.Settings.General.Name;
            }
            if (this.tbAddress.Text != this.CarData.Address.ToString())
            {
                this.tbAddress.Text = this.CarData.Address.ToString();
            }
            // IsChecked.Value assumes the toggle holds true or false, not null.
            if (this.btLights.IsChecked.Value != this.CarData.DCC.LightState)
            {
                this.btLights.IsChecked = this.CarData.DCC.LightState;
            }
            if (this.btOverrideDCC.IsChecked.Value != this.CarData.DCC.Override)
            {
                this.btOverrideDCC.IsChecked = this.CarData.DCC.Override;
            }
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

        public string CarAddress
        {
            get
            {
                return this.tbAddress.Text;
            }
            set
            {
                this.tbAddress.Text = value;
            }
        }

        private CarData CarData { get; set; }

        public void SetCarData(CarData carData)
        {
            this.CarData = carData;
            this.Update();
        }
    }
}
