/*
 * Static helpers convert between data coordinates and pixel offsets inside the plot area, and
 * measure label text. The conversions scale by plot size over the configured axis range and read
 * only the config passed in, keeping no state. GetMargin and GetCoordinate are inverses for the
 * same orientation.
 */
using System;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Animation;

namespace IxveTor.Controls.Plots
{
    public class Plot
    {
        /// <summary>
        /// Maps a data coordinate to a pixel offset. Horizontal axes use width over XRange and
        /// vertical axes use height over YRange, so width 400, XRange 20 and coordinate 5 give 100.
        /// Unknown orientations return 0.
        /// </summary>
        public static double GetMargin(PlotConfig config, PlotAxisOrientation orientation, double coordinate)
        {
            switch (orientation)
            {
                case PlotAxisOrientation.Top:
                case PlotAxisOrientation.Bottom:
                    return (config.Layout.PlotSize.Width / config.Scaling.XRange) * coordinate;
                case PlotAxisOrientation.Left:
                case PlotAxisOrientation.Right:
                    return (config.Layout.PlotSize.Height / config.Scaling.YRange) * coordinate;
                default:
                    return 0.0;
            }
        }

        /// <summary>
        /// Inverse of GetMargin: offset 100 with width 400 and XRange 20 gives 5. With round set,
        /// the result is rounded with Math.Round's default to-even rule, so 2.5 becomes 2.
        /// </summary>
        public static double GetCoordinate(PlotConfig config, PlotAxisOrientation orientation, double margin, bool round = false)
        {
            switch (orientation)
            {
                case PlotAxisOrientation.Top:
                case PlotAxisOrientation.Bottom:
                    if (round) { return Math.Round((margin / config.Layout.PlotSize.Width) * config.Scaling.XRange); }
                    return (margin / config.Layout.PlotSize.Width) * config.Scaling.XRange;

                case PlotAxisOrientation.Left:
                case PlotAxisOrientation.Right:
                    if (round) { return Math.Round((margin / config.Layout.PlotSize.Height) * config.Scaling.YRange); }
                    return (margin / config.Layout.PlotSize.Height) * config.Scaling.YRange;

                default:
                    return 0.0;
            }
        }

        /// <summary>
        /// Measures how large candidate renders in the given TextBlock's font family, style,
        /// weight, stretch and size. The brush is required by the constructor but does not affect
        /// the measured size.
        /// </summary>
        public static Size GetTextBlockDimensions(string candidate, System.Windows.Controls.TextBlock textBlock)
        {
            FormattedText AxisLabelFormatted = new FormattedText(
                    candidate,
                    System.Globalization.CultureInfo.CurrentUICulture,
                    FlowDirection.LeftToRight,
                    new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch),
                    textBlock.FontSize,
                    Brushes.White);
            return new Size(AxisLabelFormatted.Width, AxisLabelFormatted.Height);
        }
    }
}
