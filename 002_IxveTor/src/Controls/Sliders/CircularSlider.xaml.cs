/*
 * A WPF user control that works as a ring slider: the value is a thumb arc plus a fill arc running
 * clockwise from StartAngle to EndAngle, with angles measured clockwise from the top. Dragging the
 * thumb captures the mouse, turns the pointer's angle into a value with AngleToValue and assigns
 * Value. The Value setter snaps to Tick, stores ValueProperty, redraws both arcs with
 * SetThumbValue and raises PropertyChanged. The numeric input's event feeds the same setter.
 * Bindings and Reset write ValueProperty directly, skipping the snapping and the notification, and
 * the arcs then move through the property's change callback or an explicit SetThumbValue call.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace IxveTor.Controls.Sliders
{
    /// <summary>
    /// Interaction logic for CircularSlider.xaml
    /// </summary>
    public partial class CircularSlider : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// With angles clockwise from the top, the defaults 225 and 135 leave a 90 degree gap at
        /// the bottom and a 270 degree usable sweep.
        /// </summary>
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register(
            "StartAngle",
            typeof(double),
            typeof(CircularSlider),
            new PropertyMetadata((double)225));

        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register(
            "EndAngle",
            typeof(double),
            typeof(CircularSlider),
            new PropertyMetadata((double)135));

        public static readonly DependencyProperty ArcThicknessProperty = DependencyProperty.Register(
            "ArcThickness",
            typeof(double),
            typeof(CircularSlider),
            new PropertyMetadata((double)35));

        public static readonly DependencyProperty BackgroundFillProperty = DependencyProperty.Register(
            "BackgroundFill",
            typeof(Brush),
            typeof(CircularSlider),
            new PropertyMetadata(Brushes.Gray));

        public static readonly DependencyProperty ForegroundFillProperty = DependencyProperty.Register(
            "ForegroundFill",
            typeof(Brush),
            typeof(CircularSlider),
            new PropertyMetadata(Brushes.Green));

        public static readonly DependencyProperty OutlineBrushProperty = DependencyProperty.Register(
            "OutlineBrush",
            typeof(Brush),
            typeof(CircularSlider),
            new PropertyMetadata(Brushes.DarkGray));

        public static readonly DependencyProperty OutlineThicknessProperty = DependencyProperty.Register(
            "OutlineThickness",
            typeof(double),
            typeof(CircularSlider),
            new PropertyMetadata((double)2));

        /// <summary>
        /// Used as an angle in degrees: the thumb arc spans ThumbWidth degrees.
        /// </summary>
        public static readonly DependencyProperty ThumbWidthProperty = DependencyProperty.Register(
            "ThumbWidth",
            typeof(double),
            typeof(CircularSlider),
            new PropertyMetadata((double)4));

        public static readonly DependencyProperty ThumbHoverBrushProperty = DependencyProperty.Register(
            "ThumbHoverBrush",
            typeof(Brush),
            typeof(CircularSlider),
            new PropertyMetadata(Brushes.Lime));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum",
            typeof(double),
            typeof(CircularSlider),
            new PropertyMetadata((double)0));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum",
            typeof(double),
            typeof(CircularSlider),
            new PropertyMetadata((double)255));

        /// <summary>
        /// Step that Value snaps to in its setter; zero or a negative value turns snapping off.
        /// </summary>
        public static readonly DependencyProperty TickProperty = DependencyProperty.Register(
            "Tick",
            typeof(double),
            typeof(CircularSlider),
            new PropertyMetadata((double)1));

        public static readonly DependencyProperty HasDecimalsProperty = DependencyProperty.Register(
            "HasDecimals",
            typeof(bool),
            typeof(CircularSlider),
            new PropertyMetadata(false));

        public static readonly DependencyProperty StringFormatProperty = DependencyProperty.Register(
            "StringFormat",
            typeof(string),
            typeof(CircularSlider),
            new PropertyMetadata("{0}"));

        public static readonly DependencyProperty ValueTextWidthProperty = DependencyProperty.Register(
            "ValueTextWidth",
            typeof(double),
            typeof(CircularSlider),
            new PropertyMetadata((double)50));

        public static readonly DependencyProperty ValueTextHeightProperty = DependencyProperty.Register(
            "ValueTextHeight",
            typeof(double),
            typeof(CircularSlider),
            new PropertyMetadata((double)25));

        public static readonly DependencyProperty IDProperty = DependencyProperty.Register(
            "ID",
            typeof(int),
            typeof(CircularSlider),
            new PropertyMetadata((int)0));

        /// <summary>
        /// Callback redraws the arcs when a binding or style writes the property without going
        /// through the setter.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value",
            typeof(double),
            typeof(CircularSlider),
            new PropertyMetadata((double)0, (d, e) => ((CircularSlider)d).SetThumbValue((double)e.NewValue)));

        public static readonly DependencyProperty HideUpDownButtonsProperty = DependencyProperty.Register(
            "HideUpDownButtons",
            typeof(bool),
            typeof(CircularSlider),
            new PropertyMetadata(true));

        /// <summary>
        /// Raised only by the Value setter, so Reset and direct ValueProperty writes do not notify
        /// listeners.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        public double ArcThickness
        {
            get { return (double)GetValue(ArcThicknessProperty); }
            set { SetValue(ArcThicknessProperty, value); }
        }

        public Brush BackgroundFill
        {
            get { return (Brush)GetValue(BackgroundFillProperty); }
            set { SetValue(BackgroundFillProperty, value); }
        }

        public Brush ForegroundFill
        {
            get { return (Brush)GetValue(ForegroundFillProperty); }
            set { SetValue(ForegroundFillProperty, value); }
        }

        public Brush OutlineBrush
        {
            get { return (Brush)GetValue(OutlineBrushProperty); }
            set { SetValue(OutlineBrushProperty, value); }
        }

        public double OutlineThickness
        {
            get { return (double)GetValue(OutlineThicknessProperty); }
            set { SetValue(OutlineThicknessProperty, value); }
        }

        public double ThumbWidth
        {
            get { return (double)GetValue(ThumbWidthProperty); }
            set { SetValue(ThumbWidthProperty, value); }
        }

        public Brush ThumbHoverBrush
        {
            get { return (Brush)GetValue(ThumbHoverBrushProperty); }
            set { SetValue(ThumbHoverBrushProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double Tick
        {
            get { return (double)GetValue(TickProperty); }
            set { SetValue(TickProperty, value); }
        }

        public bool HasDecimals
        {
            get { return (bool)GetValue(HasDecimalsProperty); }
            set { SetValue(HasDecimalsProperty, value); }
        }

        public string StringFormat
        {
            get { return (string)GetValue(StringFormatProperty); }
            set { SetValue(StringFormatProperty, value); }
        }

        public double ValueTextWidth
        {
            get { return (double)GetValue(ValueTextWidthProperty); }
            set { SetValue(ValueTextWidthProperty, value); }
        }

        public double ValueTextHeight
        {
            get { return (double)GetValue(ValueTextHeightProperty); }
            set { SetValue(ValueTextHeightProperty, value); }
        }

        public int ID
        {
            get { return (int)GetValue(IDProperty); }
            set { SetValue(IDProperty, value); }
        }

        public double Value
        {
            get
            {
                return (double)GetValue(ValueProperty);
            }
            set
            {
                // A whole Tick truncates through int casts, so 7.8 with Tick 5 becomes 7 / 5 * 5 =
                // 5; a fractional Tick rounds to the nearest step, so 7.3 with Tick 0.5 gives
                // Math.Round(14.6) * 0.5 = 7.5, and Math.Round sends midpoints to the even step,
                // so 7.25 gives 14 * 0.5 = 7.
                if (Tick > 0)
                {
                    if (Tick % 1 == 0)
                        value = (int)value / (int)Tick * (int)Tick;
                    else
                        value = Math.Round(value / Tick) * Tick;
                }

                // The setter does not clamp, so the stored value may lie outside Minimum..Maximum
                // even though the arcs are clamped in SetThumbValue.
                SetValue(ValueProperty, value);

                // The arcs are not bound to Value, so they are moved here, in Reset and, for a
                // binding that writes ValueProperty directly, in ValueProperty's change callback.
                SetThumbValue(value);

                NotifyPropertyChanged("Value");
            }
        }

        public bool HideUpDownButtons
        {
            get { return (bool)GetValue(HideUpDownButtonsProperty); }
            set { SetValue(HideUpDownButtonsProperty, value); }
        }

        public CircularSlider()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Capturing the mouse keeps move and up events coming to the thumb while the pointer
        /// leaves the arc during a drag; the fill shows the hover brush until release.
        /// </summary>
        private void Thumb_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                thumb.CaptureMouse();
                fill.Fill = ThumbHoverBrush;
            }
        }

        private void Thumb_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing capture and restoring ForegroundFill ends the drag begun in
            // Thumb_MouseDown.
            if (e.LeftButton == MouseButtonState.Released)
            {
                thumb.ReleaseMouseCapture();
                fill.Fill = ForegroundFill;
            }
        }

        private void Thumb_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // The pointer is taken relative to the whole control, whose center is treated as
                // the ring's center.
                Point mousePos = Mouse.GetPosition(this); //Mouse Position on the control

                //move mouse pos to be relative to center
                double posX = mousePos.X - ActualWidth / 2;
                double posY = mousePos.Y - ActualHeight / 2;

                double dis = Math.Sqrt(posX * posX + posY * posY); //calculate distance form center; acts as the hypot
                double f = Math.Abs(RingRadius / dis);             //calculate a decrease factor to only move the tip on the circle radius

                posX *= f; // decreasing the steps of one axis
                posY *= f; // decrease step the other axis

                // Atan2 gives -180..180 degrees with 0 to the right and positive going down the
                // screen; adding 90 puts 0 at the top and turns clockwise, so the pointer straight
                // left gives 180 + 90 = 270.
                double angle = RadToDeg(Math.Atan2(posY, posX)) + 90;

                // Only the upper-left quarter goes negative: an Atan2 result of -135 becomes -45
                // and then 315.
                if (angle < 0)
                    angle = 360 + angle;

                // Assigning through the setter applies Tick snapping, redraws the arcs and raises
                // PropertyChanged.
                Value = AngleToValue(angle);
            }
        }

        private double AngleToValue(double angle)
        {
            // The sweep formula assumes the arc runs clockwise across the top with EndAngle below
            // StartAngle; the defaults give 360 + (135 - 225) = 270 degrees.
            double fillArc = 360 + (EndAngle - StartAngle);                         //Calculate the filled arc area (StartArc -> EndArc)
            // Shifting by 360 - StartAngle makes StartAngle read as 0: with the defaults, angle
            // 225 gives 0, the top (angle 0) gives 135 / 270 = 0.5, which is 127.5 on 0..255, and
            // any angle in the bottom gap gives a ratio above 1, so the gap always clamps to
            // Maximum.
            double ratio = ((angle + (360 - StartAngle)) % 360) / fillArc;          //make start angle = 0 and divides by the filled arc to get how many percent the angle is
            double range = Maximum - Minimum;                                       //Value range , Maximum - Minimum
            double newVal = ratio * range + Minimum;                                //Get the percentage; value range * the percent divider of the filled arc
            //limit value
            if (newVal > Maximum)
                newVal = Maximum;

            if (newVal < Minimum)
                newVal = Minimum;

            return newVal;
        }

        private void SetThumbValue(double value)
        {
     
            // Clamping is repeated here because values from the numeric input, a binding or the
            // setter arrive unclamped.
            if (value > Maximum) // Prevent overtaking the set maximum value
                value = Maximum;

            if (value < Minimum)//Prevent undertaking the set minimum value
                value = Minimum;

            double range = Maximum - Minimum; //Value Range
            // The sweep minus ThumbWidth is spread over the range so the thumb ends exactly at
            // EndAngle at Maximum: with the defaults, 266 / 255 * 127.5 + 225 = 358, so the thumb
            // spans 358..362, and Maximum gives 491..495, that is EndAngle plus one turn; angles
            // are not wrapped back into 0..360.
            double thumbStart = ((360 + (EndAngle - StartAngle)) - ThumbWidth) / range * (value - Minimum) + StartAngle; //Bit complex here... But it works


            thumb.StartAngle = thumbStart;      //thumb start angle
            thumb.EndAngle = thumbStart + ThumbWidth; //thumb end angle

            fill.StartAngle = StartAngle;       //progress fill start angle (no need to change, just sets it to StartAngle, extra)
            // The fill ends where the thumb ends, so it covers the thumb's arc as well.
            fill.EndAngle = thumb.EndAngle;     //progress fill end angle
        }

        private double DegToRad(double deg)
        {
            return (System.Math.PI / 180) * deg;
        }

        private double RadToDeg(double rad)
        {
            return 180 * rad / System.Math.PI;
        }

        /// <summary>
        /// Radius to the middle of the ring band: half the outline's width minus half the arc
        /// thickness, so a 200 wide outline with thickness 35 gives 82.5.
        /// </summary>
        private double RingRadius
        {
            get
            {
                return (outline.ActualWidth - ArcThickness) / 2;
            }
        }

        /// <summary>
        /// An empty input gives a null value and is ignored; other values go through the setter, so
        /// they are snapped and notified.
        /// </summary>
        private void NumericInput_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            if (e.NewValue.HasValue)
                Value = e.NewValue.Value;
        }

        /// <summary>
        /// Writing ValueProperty directly skips Tick snapping and PropertyChanged.
        /// </summary>
        public void Reset()
        {
            SetValue(ValueProperty, Minimum);
            // Called explicitly because the change callback does not fire when Value already
            // equals Minimum, and the arcs may not yet match it.
            SetThumbValue(Minimum);
        }
    }
}
