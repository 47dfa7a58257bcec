/*
 * Builds the text labels for one side of a plot and adds them to the given grid. Setup reads the
 * tick positions for that side from Config.Scaling and the label strings from the matching entry
 * in Config.Axes. It creates one TextBlock per tick for the major and minor levels, and uses
 * Plot's helpers to size each block and offset it along the axis. It then aligns the whole grid
 * against the plot for that side. The tick lists must already be filled, through
 * PlotConfig_Scaling.Calculate, before this runs, because the constructor calls Setup at once.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IxveTor.Controls.Plots
{
    public class PlotAxisLabels
    {
        //КОНСТРУКТОРЫ----------------------------------------
        public PlotAxisLabels(PlotAxisOrientation orientation, PlotConfig plotConfig, Grid plotGrid)
        {
            Orientation = orientation;
            Config = plotConfig;
            PlotGrid = plotGrid;

            // Runs immediately, so the scaling ticks must be computed first; while those lists are
            // still null, no labels are produced.
            Setup();
        }

        //СВОЙСТВА--------------------------------------------
        public PlotAxisOrientation Orientation { set; get; }
        /// <summary>
        /// The config is held by reference. Later changes to it show up only when Setup is called
        /// again.
        /// </summary>
        PlotConfig Config { set; get; }
        public Grid PlotGrid { private set; get; }

        //МЕТОДЫ----------------------------------------------
        public void Setup()
        {
           // Index 0 holds the major level and index 1 the minor level, in both arrays.
           List<double>[]   positions  = new List<double>[2];
           string[][]       labels     = new string[2][];

            switch (Orientation)
            {
                case PlotAxisOrientation.Top:

                    // This early return also skips the grid alignment at the end, so a side with
                    // no axis config leaves the grid as it was.
                    if (Config.Axes.Top == null) return;

                    // Top and Bottom both read the X ticks, while Left and Right read the Y ticks.
                    positions[0] = Config.Scaling.XMajorTicks;
                    positions[1] = Config.Scaling.XMinorTicks;

                    labels[0] = Config.Axes.Top.MajorLabels;
                    labels[1] = Config.Axes.Top.MinorLabels;

                    break;

                case PlotAxisOrientation.Bottom:

                    if (Config.Axes.Bottom == null) return;

                    positions[0] = Config.Scaling.XMajorTicks;
                    positions[1] = Config.Scaling.XMinorTicks;

                    labels[0] = Config.Axes.Bottom.MajorLabels;
                    labels[1] = Config.Axes.Bottom.MinorLabels;

                    break;

                case PlotAxisOrientation.Left:

                    if (Config.Axes.Left == null) return;

                    positions[0] = Config.Scaling.YMajorTicks;
                    positions[1] = Config.Scaling.YMinorTicks;

                    labels[0] = Config.Axes.Left.MajorLabels;
                    labels[1] = Config.Axes.Left.MinorLabels;

                    break;

                case PlotAxisOrientation.Right:

                    if (Config.Axes.Right == null) return;

                    positions[0] = Config.Scaling.YMajorTicks;
                    positions[1] = Config.Scaling.YMinorTicks;

                    labels[0] = Config.Axes.Right.MajorLabels;
                    labels[1] = Config.Axes.Right.MinorLabels;

                    break;
            }
           
            for (int level = 0; level < 2; level++)
            {
                // A level is skipped silently unless there are exactly as many labels as ticks.
                // With the default X range of 28 and a major interval of 4, there are 8 major
                // ticks, so MajorLabels needs 8 strings.
                if(positions[level] != null && positions[level].Count > 0 && labels[level] != null && labels[level].Length == positions[level].Count)
                {
                    for (int i = 0; i < positions[level].Count; i++)
                    {
                        // No grid row or column is set, so every block shares one cell. Each block
                        // is placed only by its alignment and its margin offset.
                        TextBlock textBlock = new TextBlock
                        {
                            FontSize        = level == 0 ? Config.Appearance.MajorLabelFontSize : Config.Appearance.MinorLabelFontSize,
                            FontFamily      = Config.Appearance.LabelFontFamily,
                            TextAlignment   = TextAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Top,
                            HorizontalAlignment = HorizontalAlignment.Left
                        };

                        switch (Orientation)
                        {
                            //Y-axis--------------------------------------------------
                            case PlotAxisOrientation.Left:
                            case PlotAxisOrientation.Right:

                                // The labels are read in reverse against the positions. With
                                // labels {"a","b","c"}, tick 0 gets "c" and tick 2 gets "a".
                                textBlock.Text = labels[level][labels[level].Length - i - 1];

                                textBlock.HorizontalAlignment = HorizontalAlignment.Stretch;
                                textBlock.VerticalAlignment = VerticalAlignment.Top;

                                textBlock.Width     = Config.Layout.YLabelTextSize;
                                // The height is measured after Text is set, because the block
                                // itself is passed to the measuring helper.
                                textBlock.Height    = Plot.GetTextBlockDimensions(textBlock.Text, textBlock).Height;

                                // Both Y sides pass Left, so they get the same offset from
                                // Plot.GetMargin, applied as a top margin.
                                textBlock.Margin = new Thickness(0, Plot.GetMargin(Config, PlotAxisOrientation.Left, positions[level][i]), 0, 0);

                                break;

                            //X-axis--------------------------------------------------
                            case PlotAxisOrientation.Top:
                            case PlotAxisOrientation.Bottom:

                                textBlock.Text = labels[level][i];

                                textBlock.HorizontalAlignment   = HorizontalAlignment.Left;
                                textBlock.VerticalAlignment     = VerticalAlignment.Center;

                                textBlock.Width     = Config.Layout.XLabelTextSize;
                                textBlock.Height    = Plot.GetTextBlockDimensions(textBlock.Text, textBlock).Height;

                                // Both X sides pass Top. Here the offset becomes a left margin.
                                textBlock.Margin = new Thickness(Plot.GetMargin(Config, PlotAxisOrientation.Top, positions[level][i]), 0, 0, 0);

                                break;
                        }

                        // Children are only appended here, never cleared, so each further Setup
                        // call adds another set of labels.
                        PlotGrid.Children.Add(textBlock);
                    }
                }
            }

            switch (Orientation)
            {
                case PlotAxisOrientation.Top:

                    // The top labels sit below their grid's content edge, separated from the axis
                    // by MajorTickLength (5 by default) as a bottom margin.
                    PlotGrid.HorizontalAlignment = HorizontalAlignment.Center;
                    PlotGrid.VerticalAlignment = VerticalAlignment.Bottom;

                    PlotGrid.Margin = new Thickness(0, 0, 0, Config.Layout.MajorTickLength);

                    break;

                case PlotAxisOrientation.Bottom:

                    PlotGrid.HorizontalAlignment = HorizontalAlignment.Center;
                    PlotGrid.VerticalAlignment = VerticalAlignment.Top;

                    PlotGrid.Margin = new Thickness(0, Config.Layout.MajorTickLength, 0, 0);

                    break;

                // Left and Right get no margin here, only alignment.
                case PlotAxisOrientation.Left:

                    PlotGrid.HorizontalAlignment = HorizontalAlignment.Right;
                    PlotGrid.VerticalAlignment = VerticalAlignment.Center;

                    break;

                case PlotAxisOrientation.Right:

                    PlotGrid.HorizontalAlignment = HorizontalAlignment.Left;
                    PlotGrid.VerticalAlignment = VerticalAlignment.Center;

                    break;
            }
        } //Setup()
    } //PlotAxisLabels
} //Namespace
