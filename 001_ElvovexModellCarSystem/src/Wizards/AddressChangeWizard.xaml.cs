using IxveTor.Data.Car;
using MahApps.Metro.Controls;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace _Elvovex_Modell__Car_System.Wizards
{
    /// <summary>
    /// Interaktionslogik für the AddressChangeWizard.xaml
    /// </summary>
    public partial class AddressChangeWizard : MetroWindow
    {
        /// <summary>
        /// Gets or sets the car.
        /// </summary>
        /// <value>
        /// The car.
        /// </value>
        private CarData CarData { get; set; }

        /// <summary>
        /// Gets or sets the new address.
        /// </summary>
        /// <value>
        /// The new address.
        /// </value>
        public int? NewAddress { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AddressChangeWizard"/> class.
        /// </summary>
        /// <param name="carData">The car data.</param>
        public AddressChangeWizard(CarData carData)
        {
            InitializeComponent();

            CarData = carData;
            header.Header = CarData.Settings.General.Name;

            // The read-only box shows the current address, and the target box starts empty.
            // NewAddress therefore stays null until a valid value is entered.
            tbAddress_C.Value = (double)CarData.Address;
            tbAddress_T.Value = null;

            // Red marks an invalid target and starts out set, because an empty target is invalid.
            addressTBorder.BorderBrush = Brushes.Red;
        }

        /// <summary>
        /// Handles the Clicked event of the DialogControls control.
        /// </summary>
        /// <param name="button">The button.</param>
        private void DialogControls_Clicked(IxveTor.Controls.Dialogs.ControlButton button)
        {
            switch (button)
            {
                case IxveTor.Controls.Dialogs.ControlButton.Cancel:
                    {
                        // Callers treat a null NewAddress after closing as "no change".
                        NewAddress = null;
                        Close();
                    }
                    break;

                case IxveTor.Controls.Dialogs.ControlButton.OK:
                    {
                        // OK is refused while no valid address has been chosen. The window stays
                        // open and the border turns red again.
                        if (NewAddress == null)
                        {
                            addressTBorder.BorderBrush = Brushes.Red;
                            return;
                        }
                        DialogResult = true;
                    }
                    break;

                default:
                    Close();
                    break;
            }
        }

        /// <summary>
        /// Closed without OK (Alt+F4), the wizard changes nothing.
        /// </summary>
        protected override void OnClosed(System.EventArgs e)
        {
            if (DialogResult != true)
                NewAddress = null;

            base.OnClosed(e);
        }

        /// <summary>
        /// Handles the ValueChanged event of the AddressT control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedPropertyChangedEventArgs{double?}"/> instance containing the event data.</param>
        private void AddressT_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            if (tbAddress_T == null)
            {
                addressTBorder.BorderBrush = Brushes.Red;
                NewAddress = null;
                return;
            }

            if (tbAddress_T.Value == null)
            {
                addressTBorder.BorderBrush = Brushes.Red;
                NewAddress = null;
                return;
            }

            // Entering the current address is shown in orange rather than red and is not accepted.
            if (tbAddress_T.Value.Value == tbAddress_C.Value.Value)
            {
                addressTBorder.BorderBrush = Brushes.Orange;
                NewAddress = null;
                return;
            }

            // An address already taken by a car in the garage is rejected. The cast truncates any
            // fractional part, so 12.7 is checked as 12.
            if (CarSystem.Garage.Contains((int)tbAddress_T.Value.Value))
            {
                addressTBorder.BorderBrush = Brushes.Red;
                NewAddress = null;
                return;
            }

            // Only this path sets NewAddress. Every earlier rejection resets it to null, so a
            // stale valid value cannot survive a later bad entry.
            addressTBorder.BorderBrush = Brushes.Lime;
            NewAddress = (int)tbAddress_T.Value.Value;
        }
    }
}
