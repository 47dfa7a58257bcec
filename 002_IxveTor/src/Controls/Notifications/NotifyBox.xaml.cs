/*
 * Shows a short-lived notification window in the bottom-right corner of a parent MetroWindow.
 * Display builds the window on the parent's dispatcher from a NotifyBox_Config, and the
 * constructor sizes it, positions it and fills it from that config. The constructor then starts a
 * background task that waits for the timeout and closes the window on the UI thread. Every close,
 * whether from the timeout or the close button, passes through NotifyBox_Closing, which first
 * fades the window out and then lets the close complete.
 */
using IxveTor.Controls.Plots;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;
using MahApps.Metro.Controls;
using System.Windows;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Media.Animation;

namespace IxveTor.Controls.Notifications
{
    public class NotifyBox_Config
    {
        /// <summary>
        /// Sizes and offsets are in WPF device-independent units. The offsets are measured inward
        /// from the parent's bottom and right edges.
        /// </summary>
        public double Height { get; set; } = 75;
        public double Width { get; set; } = 300;
        public double YOffset { get; set; } = 80;
        public double XOffset { get; set; } = 10;
        public string Header { get; set; } = "";
        public string SubHeader { get; set; } = "";
        public BitmapImage Icon { get; set; }
        /// <summary>
        /// Timeout is in milliseconds, so the default of 3000 keeps the box open for about three
        /// seconds before it starts fading.
        /// </summary>
        public int Timeout { get; set; } = 3000;
    }

    public partial class NotifyBox : MetroWindow
    {
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
        public string SubHeader
        {
            get { return (string)GetValue(SubHeaderProperty); }
            set { SetValue(SubHeaderProperty, value); }
        }
        public BitmapImage Icon
        {
            get { return (BitmapImage)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(string), typeof(NotifyBox), new PropertyMetadata(""));
        public static readonly DependencyProperty SubHeaderProperty = DependencyProperty.Register(nameof(SubHeader), typeof(string), typeof(NotifyBox), new PropertyMetadata(""));
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(BitmapImage), typeof(NotifyBox));

        /// <summary>
        /// The flag is static, so every open NotifyBox reads the same value, and each new box
        /// resets it to false.
        /// </summary>
        public static bool UserExit { get; set; }

        /// <summary>
        /// Dispatcher.Invoke creates and shows the window on the parent's UI thread, so Display can
        /// be called from a background thread.
        /// </summary>
        public static void Display(MetroWindow parentWindow, NotifyBox_Config config)
        {
            parentWindow.Dispatcher.Invoke(() =>
            {
                NotifyBox window = new NotifyBox(parentWindow, config);
                window.Show();
            });
        }

        /// <summary>
        /// The constructor must run on the UI thread, because it reads the parent's geometry and
        /// the XAML border element.
        /// </summary>
        public NotifyBox(MetroWindow parentWindow, NotifyBox_Config config)
        {
            InitializeComponent();

            // Transparency together with a null background and no window style leaves only the
            // XAML content visible. Owner keeps the box tied to the parent window.
            AllowsTransparency = true;
            WindowState = WindowState.Normal;
            Background = null;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            Owner = parentWindow;

            // Pos
            Width = config.Width;
            Height = config.Height;
            // With a parent Top of 100 and Height of 600, a box Height of 75, a border top
            // thickness of 1 and a YOffset of 80, Top = 100 + 600 − 75 − 4 − 80 = 541.
            Top = parentWindow.Top + parentWindow.Height - Height - border.BorderThickness.Top * 4 - config.YOffset;
            // Left is derived the same way from the parent's right edge, the box width, four times
            // the border's left thickness and XOffset.
            Left = parentWindow.Left + parentWindow.Width - Width - border.BorderThickness.Left * 4 - config.XOffset;

            // Content
            Header = config.Header;
            SubHeader = config.SubHeader;
            Icon = config.Icon;

            // Both windows update their layout so that the bound header, sub-header and icon are
            // measured before the box appears.
            parentWindow.UpdateLayout();
            UpdateLayout();

            UserExit = false;
            // The wait runs on a pool thread so the UI thread stays free while the timeout counts
            // down.
            Task.Run(() =>
            {
                TimeoutHandler(config.Timeout);
            });
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The handler polls in 20 ms steps until at least the timeout has passed. A timeout of 0
        /// or less still sleeps once, and 3000 takes 150 steps.
        /// </summary>
        private void TimeoutHandler(int timeout)
        {
            int interval = 20;
            int cumTime = 0;

            do
            {
                Thread.Sleep(interval);
                cumTime += interval;

            } while (cumTime < timeout);

            // Close has to be marshalled through the Dispatcher, because this method runs on a
            // pool thread and the window belongs to the UI thread.
            if(!UserExit)
            Dispatcher.Invoke(() =>
            {
                
                Close();
            });
        }

        /// <summary>
        /// The first close is cancelled and replaced by a one-second fade to zero opacity. Because
        /// the handler unsubscribes itself first, the Close call made when the fade completes goes
        /// through without being cancelled again.
        /// </summary>
        private void NotifyBox_Closing(object sender, CancelEventArgs e)
        {
            // Deregister closing event, otherwise infinite cancelation loop
            this.Closing -= NotifyBox_Closing;

            // Set cancel state
            e.Cancel = true;

            // Setup animation
            var fadeOutAnimation = new DoubleAnimation(0, TimeSpan.FromSeconds(1));
            // This second Close actually shuts the window once the fade has finished.
            fadeOutAnimation.Completed += (s, _) => this.Close();

            // Begin animation
            this.BeginAnimation(Window.OpacityProperty, fadeOutAnimation);
        }
    }
}
