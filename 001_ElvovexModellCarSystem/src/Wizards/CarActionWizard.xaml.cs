using IxveTor.Controls.Buttons;
using IxveTor.Controls.Dialogs;
using IxveTor.Data.Car;
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;

namespace _Elvovex_Modell__Car_System.Wizards
{
    /// <summary>
    /// Interaktionslogik für CarActionWizard.xaml
    /// </summary>
    public partial class CarActionWizard : MetroWindow
    {
        /// <summary>
        /// Indicates that the decoder is online.
        /// </summary>
        public static readonly DependencyProperty DecoderOnlineProperty =
            DependencyProperty.Register("DecoderOnline", typeof(bool), typeof(CarActionWizard), new PropertyMetadata(false));

        /// <summary>
        /// Gets the decoder is online
        /// </summary>
        public bool DecoderOnline
        {
            get { return (bool)GetValue(DecoderOnlineProperty); }
            set { SetValue(DecoderOnlineProperty, value); }
        }

        /// <summary>
        /// Gets or sets the car.
        /// </summary>
        /// <value>
        /// The car.
        /// </value>
        private CarData CarData { get; set; }

        /// <summary>
        /// Gets the close action.
        /// </summary>
        /// <value> 
        /// The close action.
        /// </value>
        public Actions CloseAction { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CarActionWizard"/> class.
        /// </summary>
        /// <param name="carData">The car data.</param>
        public CarActionWizard(CarData carData)
        {
            InitializeComponent();

            CarData = carData;
            header.Header = CarData.Settings.General.Name;
            header.SubHeader = (string)TryFindResource("CarActionWizard_SubHeader_AddressPrefix") + CarData.Address.ToString();
            header.Icon = StorageManager.Icons.Get(CarData.Settings.General.IconName);

            // The Update and Control buttons bind to DecoderOnline, so they are disabled when the
            // car was offline at the moment the dialog opened. The value is not refreshed
            // afterwards.
            DecoderOnline = carData.Online;

            // Closing the menu without a button (Alt+F4) chooses nothing.
            CloseAction = Actions.Abort;
        }

        /// <summary>
        /// Handles the Click event of the MenuButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void MenuButton_Click(object sender, RoutedEventArgs e)
        {
            // A single style-level click handler serves every MenuButton. The button's ID must
            // match an Actions value.
            if (sender is MenuButton btn)
            {
                // The cast relies on the XAML IDs 0 to 5 lining up with the enum numbers, so
                // reordering either one changes which action is returned.
                CloseAction = (Actions)btn.ID;
                Close();
            }
        }

        /// <summary>
        /// Car actions
        /// </summary>
        public enum Actions
        {
            /// <summary>
            /// Adress change
            /// </summary>
            Address = 0,
            /// <summary>
            /// Update decoder
            /// </summary>
            Update = 1,
            /// <summary>
            /// Export car
            /// </summary>
            Export = 2,
            /// <summary>
            /// Control car
            /// </summary>
            Control = 3,
            /// <summary>
            /// Delete car
            /// </summary>
            Delete = 4,
            /// <summary>
            /// Abort
            /// </summary>
            Abort = 5
        }
    }
}
