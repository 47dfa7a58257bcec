/*
 * A strip of up to three dialog buttons (btL, btM, btR) whose captions and icons are dependency
 * properties set by the hosting dialog. When the control loads, it shows each button only if that
 * button's caption is non-empty, so a caller hides a button by leaving its text unset. Clicks from
 * all three buttons reach one handler. That handler maps the clicked button's name to a
 * ControlButton value and raises ControlClicked, so the owner can react without knowing the
 * individual buttons.
 */
using IxveTor.Controls.Buttons;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace IxveTor.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for DialogControls.xaml
    /// </summary>
    public partial class DialogControls : UserControl
    {
        #region Bindings
        /// <summary>
        /// The text defaults to an empty string rather than null, and the Loaded handler relies on
        /// that default to collapse any button nobody configured.
        /// </summary>
        public static readonly DependencyProperty LeftButtonTextProperty =
            DependencyProperty.Register("LeftButtonText",
                typeof(string), typeof(DialogControls), new PropertyMetadata(""));

        public string LeftButtonText
        {

            get { return (string)GetValue(LeftButtonTextProperty); }
            set { SetValue(LeftButtonTextProperty, value); }
        }


        public static readonly DependencyProperty LeftButtonIconProperty =
            DependencyProperty.Register("LeftButtonIcon",
                typeof(BitmapImage), typeof(DialogControls), new PropertyMetadata(null));

        public BitmapImage LeftButtonIcon
        {

            get { return (BitmapImage)GetValue(LeftButtonIconProperty); }
            set { SetValue(LeftButtonIconProperty, value); }
        }


        public static readonly DependencyProperty CenterButtonTextProperty =
            DependencyProperty.Register("CenterButtonText",
                typeof(string), typeof(DialogControls), new PropertyMetadata(""));

        public string CenterButtonText
        {

            get { return (string)GetValue(CenterButtonTextProperty); }
            set { SetValue(CenterButtonTextProperty, value); }
        }



        public static readonly DependencyProperty CenterButtonIconProperty =
            DependencyProperty.Register("CenterButtonIcon",
                typeof(BitmapImage), typeof(DialogControls), new PropertyMetadata(null));

        public BitmapImage CenterButtonIcon
        {

            get { return (BitmapImage)GetValue(CenterButtonIconProperty); }
            set { SetValue(CenterButtonIconProperty, value); }
        }



        public static readonly DependencyProperty RightButtonTextProperty =
            DependencyProperty.Register("RightButtonText",
                typeof(string), typeof(DialogControls), new PropertyMetadata(""));

        public string RightButtonText
        {

            get { return (string)GetValue(RightButtonTextProperty); }
            set { SetValue(RightButtonTextProperty, value); }
        }


        public static readonly DependencyProperty RightButtonIconProperty =
            DependencyProperty.Register("RightButtonIcon",
                typeof(BitmapImage), typeof(DialogControls), new PropertyMetadata(null));

        public BitmapImage RightButtonIcon
        {

            get { return (BitmapImage)GetValue(RightButtonIconProperty); }
            set { SetValue(RightButtonIconProperty, value); }
        }
        #endregion

        public DialogControls()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Subscribers learn which of the three positions was pressed; if nobody has subscribed,
        /// the click is dropped.
        /// </summary>
        public delegate void ControlClickedEvent(ControlButton button);
        public event ControlClickedEvent ControlClicked;
        /// <summary>
        /// Dispatch depends on the button names in the markup. A sender whose name matches none of
        /// the three cases raises nothing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            switch ((sender as Button).Name)
            {
                case "btL":
                    this.ControlClicked?.Invoke(ControlButton.Left);
                    break;
                case "btM":
                    this.ControlClicked?.Invoke(ControlButton.Center);
                    break;
                case "btR":
                    this.ControlClicked?.Invoke(ControlButton.Right);
                    break;
            }
        }

        /// <summary>
        /// Visibility is decided once, when Loaded fires, so captions must be set before the
        /// control is shown; changing a caption later doesn't show or hide its button. For example,
        /// with only RightButtonText set to "OK", btL and btM collapse and only btR stays visible.
        /// </summary>
        private void DialogControls_Loaded(object sender, RoutedEventArgs e)
        {
            this.btL.Visibility = this.LeftButtonText != "" ? Visibility.Visible : Visibility.Collapsed;
            this.btM.Visibility = this.CenterButtonText != "" ? Visibility.Visible : Visibility.Collapsed;
            this.btR.Visibility = this.RightButtonText != "" ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
