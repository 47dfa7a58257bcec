/*
 * A WPF user control that shows progress as a ring: SetProgressValue maps a value linearly from
 * the MinVal..MaxVal range onto foregroundArc.EndAngle between 0 and 360 degrees, and shows the
 * number in text when no Icon is set. The Value setter and the ValueProperty change callback both
 * call SetProgressValue, so a setter call and a direct property write both move the arc.
 * GetProgressValue reverses the mapping from the arc's current angle. MinVal and MaxVal are plain
 * properties with no change handling, so the arc is recomputed with new limits only on the next
 * value change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IxveTor.Controls.ProgressCircles
{
    /// <summary>
    /// Interaction logic for StandardProgressCircle.xaml
    /// </summary>
    public partial class StandardProgressCircle : UserControl
    {

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(BitmapImage), typeof(StandardProgressCircle));
        public static readonly DependencyProperty ProgressWidthProperty = DependencyProperty.Register("ProgressWidth", typeof(double), typeof(StandardProgressCircle));
        public static readonly DependencyProperty ProgressColorProperty = DependencyProperty.Register("ProgressColor", typeof(Brush), typeof(StandardProgressCircle));
        public static readonly DependencyProperty BackgroundColorProperty = DependencyProperty.Register("BackgroundColor", typeof(Brush), typeof(StandardProgressCircle));
        public static readonly DependencyProperty StrokeColorProperty = DependencyProperty.Register("StrokeColor", typeof(Brush), typeof(StandardProgressCircle));
        public static readonly DependencyProperty StrokeWidthProperty = DependencyProperty.Register("StrokeWidth", typeof(double), typeof(StandardProgressCircle));
        /// <summary>
        /// The change callback runs only when the new value differs from the stored one, so writing
        /// the same value twice does not redraw.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(StandardProgressCircle), new PropertyMetadata((double)0, (d, e) => ((StandardProgressCircle)d).SetProgressValue((double)e.NewValue)));

        public BitmapImage Icon
        {
            get { return (BitmapImage)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public double ProgressWidth
        {
            get { return (double)GetValue(ProgressWidthProperty); }
            set { SetValue(ProgressWidthProperty, value); }
        }

        public Brush ProgressColor
        {
            get { return (Brush)GetValue(ProgressColorProperty); }
            set { SetValue(ProgressColorProperty, value); }
        }

        public Brush BackgroundColor
        {
            get { return (Brush)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        public Brush StrokeColor
        {
            get { return (Brush)GetValue(StrokeColorProperty); }
            set { SetValue(StrokeColorProperty, value); }
        }

        public double StrokeWidth
        {
            get { return (double)GetValue(StrokeWidthProperty); }
            set { SetValue(StrokeWidthProperty, value); }
        }

        /// <summary>
        /// Changing MinVal or MaxVal does not move the arc until a value is set again.
        /// </summary>
        public double MinVal { get; set; }

        public double MaxVal { get; set; }


        /// <summary>
        /// Bindings and styles write ValueProperty directly and never call this setter; the change
        /// callback in ValueProperty's metadata updates the arc and the text for them.
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set
            {
                // SetProgressValue runs here first, and SetValue then runs it again through the
                // change callback whenever the value actually changes.
                SetProgressValue(value);
                SetValue(ValueProperty, value);
            }
        }

        public StandardProgressCircle()
        {
            InitializeComponent();
        }

        public double GetProgressValue()
        {
            // With MinVal 0, MaxVal 200 and EndAngle 90 this returns 90 * 200 / 360 + 0 = 50;
            // since the angle is clamped, a value set beyond the range reads back as MaxVal or
            // MinVal.
            return foregroundArc.EndAngle * (MaxVal - MinVal) / 360 + MinVal;
        }

        public void SetProgressValue(double val)
        {
            // With MinVal 0 and MaxVal 200, a value of 50 gives 360 / 200 * 50 = 90 degrees, while
            // 250 gives 450 and is cut to 360 below.
            double endAngle = (360 / (MaxVal - MinVal) * (val - MinVal)); // calculate the progress end angle

            // setting it between 360 and 0; telling the progress not to go overboard
            if (endAngle > 360)
                foregroundArc.EndAngle = 360;
            else if (endAngle < 0)
                foregroundArc.EndAngle = 0;
            else
                foregroundArc.EndAngle = endAngle;


            // When an Icon is present the text keeps whatever it last showed, and the arc still
            // moves.
            if(Icon == null) // only execute if we don't have an icon
                text.Text = val.ToString(); // set the text value
        }

    }
}
