/*
 * A borderless, semi-transparent window that covers its parent and shows a header, a text body and
 * a button strip, all built from an OverlayDialogConfig. Callers use Display, which creates the
 * dialog on the parent's UI thread, shows it modally and returns the ControlButton the user
 * pressed. The constructor copies the config into the child controls before the window loads, so
 * the button strip's Loaded check sees the final captions. A button click stores its position in
 * ExitButton and closes the window.
 */
using MahApps.Metro.Controls;
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IxveTor.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for OverlayDialog.xaml
    /// </summary>
    public partial class OverlayDialog : MetroWindow
    {

        /// <summary>
        /// Keeps the enum's default value if the window closes without any button click.
        /// </summary>
        public ControlButton ExitButton { get; set; }

        #region Static Methods

        /// <summary>
        /// Dispatcher.Invoke runs the delegate synchronously on the parent's thread, so this method
        /// can be called from a background thread and still blocks until the dialog closes. The
        /// initial Left is always overwritten with ExitButton once ShowDialog returns.
        /// </summary>
        public static ControlButton Display(Window parentWindow, OverlayDialogConfig config)
        {
            ControlButton result = ControlButton.Left;

            parentWindow.Dispatcher.Invoke(() =>
            {
                OverlayDialog overlayDialog = new OverlayDialog(parentWindow, config);
                overlayDialog.ShowDialog();
                result = overlayDialog.ExitButton;
            });

            return result;
        }

        #endregion

        public OverlayDialog(Window parentWindow, OverlayDialogConfig config)
        {

            InitializeComponent();

            this.AllowsTransparency = true;
            this.WindowState = WindowState.Normal;
            this.Background = null;
            this.WindowStyle = WindowStyle.None;
            this.ResizeMode = ResizeMode.NoResize;
            this.SourceInitialized += Window_SourceInitialized;

            // The window takes the parent's current rendered size so the overlay covers it.
            // Setting Owner keeps it above the parent.
            this.Width = parentWindow.ActualWidth;
            this.Height = parentWindow.ActualHeight;
            this.Owner = parentWindow;
            this.LoadTemplate(config);
            parentWindow.UpdateLayout();
            this.UpdateLayout();

            // An alpha of 179 out of 255 makes the dark grey about 70 percent opaque, dimming the
            // parent behind it; AllowsTransparency above is what lets the parent show through.
            this.mainGrid.Background = new SolidColorBrush(
                new Color { A = 179, R = 48, G = 48, B = 48 });
        }

        public void LoadTemplate(OverlayDialogConfig config)
        {
            this.header.Icon = config.Icon;
            this.header.Header = config.Header;
            this.header.SubHeader = config.SubHeader;

            this.content.FontSize = config.FontSize;
            this.content.LineHeight = config.LineHeight;
            this.content.Text = config.Text;

            this.controls.RightButtonText = config.RightButtonText;
            this.controls.RightButtonIcon = config.RightButtonIcon;

            // The left button is filled in only when its text is non-empty, so otherwise the strip
            // keeps its empty default and collapses that button. The center button is never set
            // here, so it stays hidden.
            if (config.LeftButtonText != "" && config.LeftButtonText != null)
            {
                this.controls.LeftButtonText = config.LeftButtonText;
                this.controls.LeftButtonIcon = config.LeftButtonIcon;
            }
        }


        /// <summary>
        /// The window handle exists only once the source is initialized, which is why the message
        /// hook is added here rather than in the constructor.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            var helper = new WindowInteropHelper(this);
            var source = HwndSource.FromHwnd(helper.Handle);
            source.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr
        lParam, ref bool handled)
        {
            //Handle the WM_SYSCOMMAND message
            if (msg == 0x0112 && ((int)wParam & 0xFFF0) == 0xF010)
            {
                // The low four bits of wParam are masked off before the comparison. Marking this
                // one system command as handled stops Windows from acting on it, while every other
                // message passes through untouched.
                handled = true;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Records which button was pressed before closing, so Display can read it after ShowDialog
        /// returns.
        /// </summary>
        private void ControlClicked(ControlButton button)
        {
            this.ExitButton = button;
            this.Close();
        }

    }

    /// <summary>
    /// A plain settings bag that LoadTemplate reads once; later changes to an instance don't reach
    /// a dialog that is already built.
    /// </summary>
    public class OverlayDialogConfig
    {
        public BitmapImage Icon { get; set; }
        public string Header { get; set; }
        public string SubHeader { get; set; }
        public double FontSize { get; set; }
        public double LineHeight { get; set; }
        public string Text { get; set; }
        public string RightButtonText { get; set; }
        public BitmapImage RightButtonIcon { get; set; }
        public string LeftButtonText { get; set; }
        public BitmapImage LeftButtonIcon { get; set; }
    }
}
