/*
 * Holds the appearance and scaling settings for an XY plot as settable properties with defaults,
 * grouped into fill, line, point and axis sections that PlotConfig bundles. X and Y each get their
 * own axis section. Each axis also derives tick counts and tick positions from Min, Max and its
 * intervals, and converts between a pixel distance along the plot and an axis value.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace IxveTor.Controls.XYPlot
{

    public class PlotConfig_Fill
    {
        public double Opacity { get; set; } = 0.125;
        public Brush Color { get; set; } = Brushes.Lime;
    }

    public class PlotConfig_Line
    {
        public double Thickness { get; set; } = 2;
        public Brush Color { get; set; } = Brushes.DarkOrange;
    }

    public class PlotConfig_Point
    {
        public double Diameter { get; set; } = 10;
        public Brush IdleColor { get; set; } = Brushes.Lime;
        public Brush HoverColor { get; set; } = Brushes.Orange;
        public Brush SelectionColor { get; set; } = Brushes.Red;
        public Brush BorderColor { get; set; } = Brushes.White;
        public double BorderThickness { get; set; } = 1;
        public Cursor Cursor { get; set; } = Cursors.Hand;
        public bool MoveX { get; set; } = true;
        public bool MoveY { get; set; } = true;

        public bool ShowToolTip { get; set; } = false;
        public Thickness ToolTipBorderThickness { get; set; } = new Thickness(1);
        public CornerRadius ToolTipBorderRadius { get; set; } = new CornerRadius(2.5);
        /// <summary>
        /// Alpha 179 of 255 makes the tooltip border and background partly see-through.
        /// </summary>
        public Brush ToolTipBorderBrush { get; set; } = new SolidColorBrush(Color.FromArgb(179, 96, 96, 96));
        public Brush ToolTipBackground { get; set; } = new SolidColorBrush(Color.FromArgb(179, 48, 48, 48));
        public Brush ToolTipForeground { get; set; } = Brushes.White;
        public double ToolTipFontSize { get; set; } = 12;
        /// <summary>
        /// The font is looked up in the application's embedded resources through a pack URI, not
        /// among installed system fonts.
        /// </summary>
        public FontFamily ToolTipFontFamily { get; set; } = new FontFamily(new System.Uri("pack://application:,,,/"), "./Resources/Fonts/#Audi Type Screen");
    }

    public class PlotConfig_Axis
    {
        public double Min { get; set; } = 0;
        public double Max { get; set; } = 100;
        /// <summary>
        /// Range is recomputed on every read, so changing Min or Max at once changes tick counts
        /// and coordinate scaling.
        /// </summary>
        public double Range
        {
            get
            {
                return Max - Min;
            }
        }
        public double MajorInterval { get; set; } = 10;
        public double MinorInterval { get; set; } = 5;
        /// <summary>
        /// The count is truncated and includes the tick at zero. Range 100 with interval 10 gives
        /// 11, while interval 30 gives 100/30 + 1 = 4.33, truncated to 4. An interval of 0 yields 0
        /// instead of dividing by zero.
        /// </summary>
        public int MajorTickCount
        {
            get
            {
                if (MajorInterval == 0)
                    return 0;
                return (int)(Range / MajorInterval + 1);
            }
        }
        public int MinorTickCount
        {
            get
            {
                if (MinorInterval == 0)
                    return 0;
                return (int)(Range / MinorInterval + 1);
            }
        }
        /// <summary>
        /// Positions are multiples of the interval starting at 0, not at Min, so the defaults give
        /// 0, 10, ..., 100. When the count is 0 this returns null rather than an empty array, so
        /// callers must check for null.
        /// </summary>
        public double[] MajorTicks
        {
            get
            {
                if (MajorTickCount == 0)
                    return null;
                double[] arr = new double[MajorTickCount];
                for (int i = 0; i < MajorTickCount; i++)
                    arr[i] = MajorInterval * i;
                return arr;
            }
        }
        /// <summary>
        /// Same rule as MajorTicks, using the minor interval. The defaults give 21 positions: 0, 5,
        /// ..., 100.
        /// </summary>
        public double[] MinorTicks
        {
            get
            {
                if (MinorTickCount == 0)
                    return null;
                double[] arr = new double[MinorTickCount];
                for (int i = 0; i < MinorTickCount; i++)
                    arr[i] = MinorInterval * i;
                return arr;
            }
        }

        public double MajorTickLength { get; set; } = 10;
        public double MajorTickThickness { get; set; } = 1;
        public Brush MajorTickColor { get; set; } = new SolidColorBrush(Color.FromArgb(0xB3, 0xFF, 0xFF, 0xFF));
        public double MinorTickLength { get; set; } = 5;
        public double MinorTickThickness { get; set; } = 0.5;
        public Brush MinorTickColor { get; set; } = new SolidColorBrush(Color.FromArgb(0xB3, 0xFF, 0xFF, 0xFF));
        public double MajorGuideThickness { get; set; } = 1;
        public Brush MajorGuideColor { get; set; } = new SolidColorBrush(Color.FromArgb(0xB3, 0xFF, 0xFF, 0xFF));
        public double MinorGuideThickness { get; set; } = 0.5;
        public Brush MinorGuideColor { get; set; } = new SolidColorBrush(Color.FromArgb(0xB3, 0xFF, 0xFF, 0xFF));

        public string Name { get; set; } = "Axis";
        public double NameFontSize { get; set; } = 12;
        public Brush NameColor { get; set; } = Brushes.White;

        public double LabelFontSize { get; set; } = 14;
        public FontFamily LabelFontFamily { get; set; } = new FontFamily(new System.Uri("pack://application:,,,/"), "./Resources/Fonts/#Audi Type Screen");
        public Brush LabelColor { get; set; } = Brushes.Yellow;
        public double XLabelTickOffset { get; set; } = 5;
        public double YLabelTickOffset { get; set; } = 10;
        /// <summary>
        /// Eleven default entries, matching the 11 major ticks of the default axis.
        /// </summary>
        public string[] LabelText { get; set; } = new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10" };
        public bool DualNames { get; set; }
        public string[] Labels { get; set; }
        public bool DualLabels { get; set; }

        /// <summary>
        /// Maps a pixel offset to an axis value measured from zero, not from Min. The usable length
        /// is actualLength minus both end offsets. For example, length 500, offsets 60 and 60 and
        /// margin 250 give (250 − 60) / 380 × 100 = 50 with the default Range. When round is set,
        /// the result is rounded to a whole number.
        /// </summary>
        public double GetCoordinate(double actualLength, double offset_LB, double offset_RT, double margin, bool round = false)
        {
            if (round)
                return System.Math.Round((margin - offset_LB) / (actualLength - (offset_LB + offset_RT)) * Range, 0);
            else
                return ((margin - offset_LB) / (actualLength - (offset_LB + offset_RT))) * Range;
        }
        /// <summary>
        /// Inverse of GetCoordinate: coordinate 50 with the same numbers gives 60 + 380 / 100 × 50
        /// = 250. A Range of 0 gives a non-finite result.
        /// </summary>
        public double GetMargin(double actualLength, double offset_LB, double offset_RT, double coordinate)
        {
            return offset_LB + (actualLength - (offset_LB + offset_RT)) / Range * coordinate;
        }
    }

    public class PlotConfig
    {
        public PlotConfig_Fill Fill { get; set; } = new PlotConfig_Fill();
        public PlotConfig_Line Line { get; set; } = new PlotConfig_Line();
        public PlotConfig_Point Point { get; set; } = new PlotConfig_Point();
        /// <summary>
        /// Each axis gets its own instance, so X and Y settings change independently.
        /// </summary>
        public PlotConfig_Axis XAxis { get; set; } = new PlotConfig_Axis();
        public PlotConfig_Axis YAxis { get; set; } = new PlotConfig_Axis();

        public double GraphBorderThickness { get; set; } = 2;
        public Brush GraphBorderColor { get; set; } = Brushes.Violet;
        public double PlotBorderThickness { get; set; } = 4;
        public Brush PlotBorderColor { get; set; } = Brushes.Purple;
        public Brush PlotBackground { get; set; } = new SolidColorBrush(Color.FromArgb(179, 0, 0, 0));

        /// <summary>
        /// WPF Thickness order is left, top, right, bottom, so this leaves 60 units at the sides
        /// and 40 at the top and bottom.
        /// </summary>
        public Thickness GraphMargin { get; set; } = new Thickness(60, 40, 60, 40);
        public bool ShowPoints { get; set; } = true;
        public bool ShowFill { get; set; } = false;
        public bool ShowLine { get; set; } = true;
    }

}
