/*
 * Draws the guide lines of one orientation into a grid, once, when constructed. Horizontal guides
 * take the Y major and minor tick lists and span the full grid width, at a position from
 * Plot.GetMargin. Vertical guides take the X tick lists and span the full grid height. The owner
 * clears the grid before building a new instance, because nothing here removes lines.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace IxveTor.Controls.Plots
{
    public class PlotGuides
    {
        #region Properties

        public PlotGuideOrientation Orientation { get; set; }
        private PlotConfig Config { get; set; }
        public Grid PlotGrid { get; private set; }
        #endregion


        public PlotGuides(PlotGuideOrientation orientation, PlotConfig plotConfig, Grid plotGrid)
        {
            Orientation = orientation;
            Config = plotConfig;
            PlotGrid = plotGrid;

            Setup();
        }

        /// <summary>
        /// The first tick list gives the major guides and the second the minor guides; index 0
        /// selects the major brush and thickness.
        /// </summary>
        private void Setup()
        {
            var ticksLists = new List<double>[2];
            double x1 = 0, x2 = 0, y1 = 0, y2 = 0;
            switch (Orientation)
            {
                case PlotGuideOrientation.Horizontal:
                    ticksLists[0] = Config.Scaling.YMajorTicks;
                    ticksLists[1] = Config.Scaling.YMinorTicks;
                    break;
                case PlotGuideOrientation.Vertical:
                    ticksLists[0] = Config.Scaling.XMajorTicks;
                    ticksLists[1] = Config.Scaling.XMinorTicks;
                    break;
            }

            for (var type = 0; type < 2; type++)
            {
                // A null list, or one with two or fewer ticks, gives no guides of that type. For
                // longer lists the loop skips the first and last tick: ticks [0, 10, 20, 30] draw
                // lines at 10 and 20 only.
                if (ticksLists[type] == null || ticksLists[type].Count <= 2)
                    continue;

                for (var n = 1; n < ticksLists[type].Count - 1; n++)
                {
                    switch (Orientation)
                    {
                        case PlotGuideOrientation.Horizontal:
                            x1 = 0;
                            x2 = PlotGrid.Width;
                            y1 = Plot.GetMargin(Config, PlotAxisOrientation.Left, ticksLists[type][n]);
                            y2 = y1;
                            break;
                        case PlotGuideOrientation.Vertical:
                            x1 = Plot.GetMargin(Config, PlotAxisOrientation.Top, ticksLists[type][n]);
                            x2 = x1;
                            y1 = 0;
                            y2 = PlotGrid.Height;
                            break;
                    }

                    var line = new Line()
                    {
                        Stroke = type == 0 ? Config.Appearance.MajorGuideBrush : Config.Appearance.MinorGuideBrush,
                        StrokeThickness = type == 0 ? Config.Layout.MajorGuideThickness : Config.Layout.MinorGuideThickness,
                        X1 = x1,
                        X2 = x2,
                        Y1 = y1,
                        Y2 = y2,
                        SnapsToDevicePixels = true
                    };
                    // Guides are placed at z-index 0 among the grid's children.
                    Panel.SetZIndex(line, 0);
                    PlotGrid.Children.Add(line);
                }
            }

            // The grid is centred in its cell, whose size UpdatePlotSize sets equal to the plot
            // area.
            PlotGrid.HorizontalAlignment = HorizontalAlignment.Center;
            PlotGrid.VerticalAlignment = VerticalAlignment.Center;
        }
    }
}
