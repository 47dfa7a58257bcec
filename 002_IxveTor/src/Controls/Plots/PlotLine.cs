/*
 * Draws a polyline through the visible PlotPoints as separate Line segments inside a host grid
 * that it adds to the config's plot canvas. It redraws on every collection change and on every
 * property change of a point. PlotFrame also calls Update after rescaling. Each redraw clears the
 * host and rebuilds all segments from the current points.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace IxveTor.Controls.Plots
{
    public class PlotLine
    {
        private PlotConfig PlotConfig { get; set; }
        private ObservableCollection<PlotPoint> PlotPoints { get; set; }
        private Grid LineHost { get; set; }

        /// <summary>
        /// The setter uses Hidden rather than Collapsed, so the host keeps its layout space. The
        /// getter reports WPF's IsVisible, which is also false when an ancestor is not shown.
        /// </summary>
        public bool IsVisible
        {
            get { return LineHost != null && LineHost.IsVisible; }
            set
            {
                if(LineHost == null) return;
                LineHost.Visibility = value? Visibility.Visible : Visibility.Hidden;
            }
        }

        public PlotLine(PlotConfig plotConfig, ObservableCollection<PlotPoint> plotPoints)
        {
            PlotConfig = plotConfig;
            PlotPoints = plotPoints;
            // The points already in the collection are subscribed here and each point is
            // re-subscribed on every collection change, so any change to a point redraws the line.
            foreach (var point in PlotPoints)
            {
                point.PropertyChanged += Point_PropertyChanged;
            }
            PlotPoints.CollectionChanged += PlotPoints_CollectionChanged;

            // The host stretches over the canvas, so segment coordinates from Plot.GetMargin are
            // measured from the same origin as the canvas.
            LineHost = new Grid
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
            };
            PlotConfig.PlotCanvas.Children.Add(LineHost);
        }

        private void PlotPoints_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (PlotPoint point in e.OldItems)
                {
                    point.PropertyChanged -= Point_PropertyChanged;
                }
            }
            foreach (var point in PlotPoints)
            {
                // Removing the handler before adding it keeps each point to one subscription
                // however often the collection changes. Removed points are unsubscribed above,
                // but a Clear gives no old items, so the points it removes stay subscribed.
                point.PropertyChanged -= Point_PropertyChanged;
                point.PropertyChanged += Point_PropertyChanged;
            }
            // Redrawn after resubscribing, so added, removed or moved points show at once.
            Update();
        }

        private void Point_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Update();
        }


        /// <summary>
        /// Points are sorted by X so the segments run left to right, whatever the order of the
        /// collection. Hidden points are skipped, which joins their neighbours directly. Example:
        /// points at X 3, 1 and 2 with the one at 2 hidden give a single segment from 1 to 3.
        /// </summary>
        public void Update()
        {
            if (LineHost == null || PlotPoints == null || PlotConfig == null) return;
            LineHost.Children.Clear();
            var plotList = PlotPoints.OrderBy(p => p.X).ToList();

            PointCollection points = new PointCollection();
            for (int n = 0; n < plotList.Count; n++)
            {
                if (plotList[n].IsVisible)
                    points.Add(new Point(plotList[n].X, plotList[n].Y));
            }
            // With fewer than two visible points no segment is drawn. The host was already
            // cleared, so any previous line disappears.
            if (points.Count < 2) return;

            // N visible points give N-1 segments, each joining neighbours in X order. X is mapped
            // through the Top orientation and Y through the Left orientation.
            for (int n = 0; n < points.Count-1; n++)
            {
                LineHost.Children.Add(new Line()
                {
                    Stroke = PlotConfig.Appearance.LineBrush,
                    StrokeThickness = PlotConfig.Appearance.LineThickness,
                    SnapsToDevicePixels = true,
                    X1 = Plot.GetMargin(PlotConfig, PlotAxisOrientation.Top, points[n].X),
                    X2 = Plot.GetMargin(PlotConfig, PlotAxisOrientation.Top, points[n+1].X),
                    Y1 = Plot.GetMargin(PlotConfig, PlotAxisOrientation.Left, points[n].Y),
                    Y2 = Plot.GetMargin(PlotConfig, PlotAxisOrientation.Left, points[n+1].Y)
                });
            }
            
        }
    }
    
}
