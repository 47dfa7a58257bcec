using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace IxveTor.Controls.XYPlot
{

    /// <summary>
    /// Draws its points, their line and the fill below it over the axes of its config. Values run
    /// over 0..Range of each axis, mapped by PlotConfig_Axis.GetMargin into the graph area inside
    /// GraphMargin. The graph canvas is mirrored vertically, so a Y margin counts up from the
    /// bottom edge, as PlotPoint expects; the labels sit on a second, upright canvas.
    /// </summary>
    public class XYPlot : Border
    {
        private readonly Canvas graph = new Canvas() { RenderTransformOrigin = new Point(0.5, 0.5), RenderTransform = new ScaleTransform(1, -1) };
        private readonly Canvas labels = new Canvas();
        private readonly Polyline line = new Polyline();
        private readonly Polygon fill = new Polygon();

        public PlotConfig Config { get; private set; }
        public List<PlotPoint> Points { get; } = new List<PlotPoint>();

        public XYPlot()
        {
            Grid grid = new Grid();
            grid.Children.Add(graph);
            grid.Children.Add(labels);
            Child = grid;
            // Fill, line and then the points (102) lie above the guides and ticks.
            Panel.SetZIndex(fill, 100);
            Panel.SetZIndex(line, 101);
            graph.SizeChanged += (sender, e) => Reset();
            LoadConfig(new PlotConfig());
        }

        /// <summary>
        /// Points added before keep the point style they were made with.
        /// </summary>
        public void LoadConfig(PlotConfig config)
        {
            Config = config;
            Background = config.PlotBackground;
            BorderBrush = config.PlotBorderColor;
            BorderThickness = new Thickness(config.PlotBorderThickness);
            Reset();
        }

        /// <summary>
        /// Only stores the point; it shows with the next draw.
        /// </summary>
        public void AddPoint(PlotPoint point)
        {
            Points.Add(point);
        }

        public void ClearPoints()
        {
            foreach (PlotPoint point in Points)
                point.RemoveFromCanvas(graph);
            Points.Clear();
        }

        /// <summary>
        /// Redraws everything for the current size and config; the points are kept and drawn again.
        /// </summary>
        public void Reset()
        {
            graph.Children.Clear();
            labels.Children.Clear();
            Draw_Axis(Config.XAxis, true);
            Draw_Axis(Config.YAxis, false);

            Thickness m = Config.GraphMargin;
            Rectangle border = new Rectangle()
            {
                Width = Math.Max(0, graph.ActualWidth - m.Left - m.Right),
                Height = Math.Max(0, graph.ActualHeight - m.Top - m.Bottom),
                Stroke = Config.GraphBorderColor,
                StrokeThickness = Config.GraphBorderThickness
            };
            Canvas.SetLeft(border, m.Left);
            Canvas.SetTop(border, m.Bottom);
            graph.Children.Add(border);

            ForceUpdate();
        }

        public void ForceUpdate()
        {
            if (Config.ShowPoints) Draw_Points();
            if (Config.ShowLine) Draw_Line();
            if (Config.ShowFill) Draw_Fill();
        }

        public void Draw_Points()
        {
            foreach (PlotPoint point in Points)
            {
                point.X = MapX(point.XVal);
                point.Y = MapY(point.YVal);
                point.AddToCanvas(graph);
            }
        }

        public void Draw_Line()
        {
            line.Stroke = Config.Line.Color;
            line.StrokeThickness = Config.Line.Thickness;
            line.Points = Outline();
            if (!graph.Children.Contains(line))
                graph.Children.Add(line);
        }

        /// <summary>
        /// Fills the area between the line and the bottom of the graph.
        /// </summary>
        public void Draw_Fill()
        {
            PointCollection area = Outline();
            if (Points.Count > 0)
            {
                area.Add(new Point(MapX(Points[Points.Count - 1].XVal), MapY(0)));
                area.Add(new Point(MapX(Points[0].XVal), MapY(0)));
            }
            fill.Points = area;
            fill.Fill = Config.Fill.Color;
            fill.Opacity = Config.Fill.Opacity;
            if (!graph.Children.Contains(fill))
                graph.Children.Add(fill);
        }

        private PointCollection Outline()
        {
            PointCollection outline = new PointCollection();
            foreach (PlotPoint point in Points)
                outline.Add(new Point(MapX(point.XVal), MapY(point.YVal)));
            return outline;
        }

        private double MapX(double value)
        {
            return Config.XAxis.GetMargin(graph.ActualWidth, Config.GraphMargin.Left, Config.GraphMargin.Right, value);
        }

        private double MapY(double value)
        {
            return Config.YAxis.GetMargin(graph.ActualHeight, Config.GraphMargin.Bottom, Config.GraphMargin.Top, value);
        }

        /// <summary>
        /// Guides across the graph and ticks out of its bottom (X) or left (Y) edge, minor before
        /// major, then one label per major tick. A label starts at the end of its tick and is moved
        /// by the offsets: X labels XLabelTickOffset left and YLabelTickOffset down, Y labels (right
        /// aligned) XLabelTickOffset left and YLabelTickOffset up.
        /// </summary>
        private void Draw_Axis(PlotConfig_Axis axis, bool isX)
        {
            Draw_Ticks(axis.MinorTicks, isX, axis.MinorGuideColor, axis.MinorGuideThickness, axis.MinorTickColor, axis.MinorTickThickness, axis.MinorTickLength);
            Draw_Ticks(axis.MajorTicks, isX, axis.MajorGuideColor, axis.MajorGuideThickness, axis.MajorTickColor, axis.MajorTickThickness, axis.MajorTickLength);

            double[] ticks = axis.MajorTicks;
            if (ticks == null || axis.LabelText == null || axis.LabelFontSize <= 0)
                return;

            Thickness m = Config.GraphMargin;
            double width = graph.ActualWidth, height = graph.ActualHeight;
            for (int i = 0; i < ticks.Length && i < axis.LabelText.Length; i++)
            {
                double at = isX ? MapX(ticks[i]) : height - MapY(ticks[i]);
                TextBlock label = AddLabel(axis, i);
                if (isX)
                {
                    Canvas.SetLeft(label, at - axis.XLabelTickOffset);
                    Canvas.SetTop(label, height - m.Bottom + axis.MajorTickLength + axis.YLabelTickOffset);
                }
                else
                {
                    Canvas.SetRight(label, width - m.Left + axis.MajorTickLength + axis.XLabelTickOffset);
                    Canvas.SetTop(label, at - axis.YLabelTickOffset);
                }
            }
        }

        private void Draw_Ticks(double[] ticks, bool isX, Brush guideColor, double guideThickness, Brush tickColor, double tickThickness, double tickLength)
        {
            if (ticks == null)
                return;
            Thickness m = Config.GraphMargin;
            double edge = isX ? m.Bottom : m.Left;
            double farEdge = isX ? graph.ActualHeight - m.Top : graph.ActualWidth - m.Right;
            foreach (double tick in ticks)
            {
                double at = isX ? MapX(tick) : MapY(tick);
                AddLine(isX, at, edge, farEdge, guideColor, guideThickness);
                AddLine(isX, at, edge, edge - tickLength, tickColor, tickThickness);
            }
        }

        /// <summary>
        /// A line across the axis at the position "at" along it, from "from" to "to".
        /// </summary>
        private void AddLine(bool isX, double at, double from, double to, Brush brush, double thickness)
        {
            if (brush == null || thickness <= 0 || from == to)
                return;
            graph.Children.Add(isX
                ? new Line() { X1 = at, X2 = at, Y1 = from, Y2 = to, Stroke = brush, StrokeThickness = thickness }
                : new Line() { X1 = from, X2 = to, Y1 = at, Y2 = at, Stroke = brush, StrokeThickness = thickness });
        }

        private TextBlock AddLabel(PlotConfig_Axis axis, int index)
        {
            TextBlock label = new TextBlock() { Text = axis.LabelText[index], FontSize = axis.LabelFontSize, Foreground = axis.LabelColor };
            if (axis.LabelFontFamily != null)
                label.FontFamily = axis.LabelFontFamily;
            labels.Children.Add(label);
            return label;
        }
    }

}
