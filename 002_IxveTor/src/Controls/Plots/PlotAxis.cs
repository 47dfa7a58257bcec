/*
 * Builds one axis strip of a plot by sizing a caller-supplied Grid and filling it with Line tick
 * marks. The constructor stores the orientation, config and grid, then runs Setup at once. The
 * config must therefore already hold layout sizes, tick lists and brushes before construction.
 * Setup sizes the grid across the axis and draws major ticks, then minor ones, at offsets from
 * Plot.GetMargin. Last, it shifts the grid by the axis thickness so the ticks line up with the
 * plot area.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace IxveTor.Controls.Plots
{
    public class PlotAxis
    {
        private PlotAxisOrientation Orientation { get; set; }
        private PlotConfig Config { get; set; }
        /// <summary>
        /// The grid passed in is changed in place: its size, margin, alignment and children are all
        /// set by Setup.
        /// </summary>
        public Grid PlotGrid { get; private set; }



        public PlotAxis(PlotAxisOrientation orientation, PlotConfig plotConfig, Grid plotGrid)
        {
            Orientation = orientation;
            Config = plotConfig;
            PlotGrid = plotGrid;

            Setup();
        }

        /// <summary>
        /// Lines are appended to the grid's existing children; nothing is cleared first.
        /// </summary>
        private void Setup()
        {
            // Index 0 holds the major ticks and index 1 the minor ticks. t_type below uses the
            // same indexing to pick tick length, brush and thickness.
            List<double>[] ticks = new List<double>[2];
            double T1x = 0.0, T2x = 0.0, T1y = 0.0, T2y = 0.0;
            switch (Orientation)
            {
                case PlotAxisOrientation.Left:
                case PlotAxisOrientation.Right:
                    // Vertical axes span the plot height plus the axis thickness, and take
                    // AxisSize as their width.
                    PlotGrid.Height = Config.Layout.PlotSize.Height + Config.Layout.AxisThickness;
                    PlotGrid.Width = Config.Layout.AxisSize;
                    ticks[0] = Config.Scaling.YMajorTicks;
                    ticks[1] = Config.Scaling.YMinorTicks;
                    break;
                case PlotAxisOrientation.Top:
                case PlotAxisOrientation.Bottom:
                    PlotGrid.Height = Config.Layout.AxisSize;
                    PlotGrid.Width = Config.Layout.PlotSize.Width + Config.Layout.AxisThickness;
                    ticks[0] = Config.Scaling.XMajorTicks;
                    ticks[1] = Config.Scaling.XMinorTicks;
                    break;
            }
            // A null or empty tick list is skipped, so an axis may show only majors, only minors,
            // or no ticks.
            for (int t_type = 0; t_type < 2; t_type++)
            {
                if ((ticks[t_type] != null) && (ticks[t_type].Count > 0))
                {
                    for (int i = 0; i < ticks[t_type].Count; i++)
                    {
                        switch (Orientation)
                        {
                            case PlotAxisOrientation.Left:
                                // Left-axis ticks start at the grid's right edge, next to the
                                // plot, and run inward by the tick length. For example, grid width
                                // 40 and major length 8 draw a line from x 40 to x 32. Y is
                                // measured from the grid's top edge.
                                T1x = PlotGrid.Width; T2x = PlotGrid.Width - ((t_type == 0) ? Config.Layout.MajorTickLength : Config.Layout.MinorTickLength);
                                T1y = Plot.GetMargin(Config, PlotAxisOrientation.Left, ticks[t_type][i]);
                                T2y = T1y;
                                break;
                            case PlotAxisOrientation.Right:
                                // Right-axis ticks start at x 0, the edge touching the plot, and
                                // extend outward.
                                T1x = 0.0; T2x = (t_type == 0) ? Config.Layout.MajorTickLength : Config.Layout.MinorTickLength;
                                T1y = Plot.GetMargin(Config, PlotAxisOrientation.Right, ticks[t_type][i]);
                                T2y = T1y;
                                break;
                            case PlotAxisOrientation.Top:
                                T1x = Plot.GetMargin(Config, PlotAxisOrientation.Top, ticks[t_type][i]);
                                T2x = T1x;
                                // Top-axis ticks rise from the grid's bottom edge, which borders
                                // the plot, by the tick length.
                                T1y = (PlotGrid.Height - ((t_type == 0) ? Config.Layout.MajorTickLength : Config.Layout.MinorTickLength));
                                T2y = PlotGrid.Height;
                                break;
                            case PlotAxisOrientation.Bottom:
                                T1x = Plot.GetMargin(Config, PlotAxisOrientation.Bottom, ticks[t_type][i]);
                                T2x = T1x;
                                // Bottom-axis ticks start at y 0, against the plot, and extend
                                // downward.
                                T1y = 0.0;
                                T2y = (t_type == 0) ? Config.Layout.MajorTickLength : Config.Layout.MinorTickLength;
                                break;
                        }
                        PlotGrid.Children.Add(new Line()
                        {
                            Stroke = (t_type == 0) ? Config.Appearance.MajorTickBrush : Config.Appearance.MinorTickBrush,
                            StrokeThickness = (t_type == 0) ? Config.Layout.MajorTickThickness : Config.Layout.MinorTickThickness,
                            X1 = T1x,
                            X2 = T2x,
                            Y1 = T1y,
                            Y2 = T2y
                        });
                    }
                }
            }
            // Thickness is a struct, so the margin is copied, changed and assigned back. This
            // offset along the axis matches the extra AxisThickness added to the grid's length
            // above.
            Thickness margin = PlotGrid.Margin;
            switch (Orientation)
            {
                case PlotAxisOrientation.Left:
                case PlotAxisOrientation.Right:
                    margin.Top = Config.Layout.AxisThickness;
                    break;
                case PlotAxisOrientation.Top:
                case PlotAxisOrientation.Bottom:
                    margin.Left = Config.Layout.AxisThickness;
                    break;
            }
            PlotGrid.Margin = margin;


            PlotGrid.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            PlotGrid.VerticalAlignment = System.Windows.VerticalAlignment.Center;
        }
    }
}
