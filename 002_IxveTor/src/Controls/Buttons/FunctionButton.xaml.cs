/*
 * A toggle button that exposes styling and icon values as dependency properties so its XAML
 * template and callers can bind to them. HoverBrush, CornerRadius, Fxx and the two icon properties
 * only store values through the WPF property system, and nothing in this class reads them back, so
 * their visible effect comes from the markup. FxxName is the one member with logic: assigning it
 * builds a fresh tooltip for the button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IxveTor.Controls.Buttons
{
    /// <summary>
    /// Interaction logic for FunctionButton.xaml
    /// </summary>
    public partial class FunctionButton : System.Windows.Controls.Primitives.ToggleButton
    {
        #region Bindings

        /// <summary>
        /// Defaults to solid red until a brush is assigned or bound.
        /// </summary>
        public static readonly DependencyProperty HoverBrushProperty =
            DependencyProperty.Register("HoverBrush",
                typeof(Brush), typeof(FunctionButton), new PropertyMetadata(Brushes.Red));

        public Brush HoverBrush
        {
            get { return (Brush)GetValue(HoverBrushProperty); }
            set { SetValue(HoverBrushProperty, value); }
        }


        /// <summary>
        /// The default rounds all four corners by 4 device-independent pixels.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius",
                typeof(CornerRadius), typeof(FunctionButton), new PropertyMetadata(new CornerRadius(4.0)));

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }


        public static readonly DependencyProperty FxxProperty =
            DependencyProperty.Register("Fxx",
                typeof(string), typeof(FunctionButton), new PropertyMetadata(""));

        public string Fxx
        {
            get { return (string)GetValue(FxxProperty); }
            set { SetValue(FxxProperty, value); }
        }


        /// <summary>
        /// OnIcon and OffIcon both default to null and are only stored here; this class never
        /// chooses between them.
        /// </summary>
        public static readonly DependencyProperty OnIconProperty =
            DependencyProperty.Register("OnIcon",
                typeof(BitmapImage), typeof(FunctionButton), new PropertyMetadata(null));

        public BitmapImage OnIcon
        {

            get { return (BitmapImage)GetValue(OnIconProperty); }
            set { SetValue(OnIconProperty, value); }
        }



        public static readonly DependencyProperty OffIconProperty =
            DependencyProperty.Register("OffIcon",
                typeof(BitmapImage), typeof(FunctionButton), new PropertyMetadata(null));

        public BitmapImage OffIcon
        {

            get { return (BitmapImage)GetValue(OffIconProperty); }
            set { SetValue(OffIconProperty, value); }
        }

        /// <summary>
        /// Write-only. Each assignment replaces the tooltip with a new one that shows the given
        /// text at size 16 below the button, using a font loaded from the application's resources.
        /// The value can't be read back, and it is independent of the Fxx dependency property.
        /// </summary>
        public string FxxName
        {
            set
            {
                this.ToolTip = new ToolTip
                {
                    FontSize = 16,
                    FontFamily = new FontFamily(new Uri("pack://application:,,,/"), "./Resources/Fonts/#Audi Type Screen"),
                    Content = value,
                    Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom
                };
            }
        }
        #endregion
        public FunctionButton()
        {
            InitializeComponent();
        }
    }


}
