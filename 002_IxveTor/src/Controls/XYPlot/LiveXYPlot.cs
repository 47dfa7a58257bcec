/*
 * Keeps a fixed number of plot points evenly spaced across the X axis range and fills in their Y
 * values, either all at once or one value at a time in scrolling order. Setup must run first,
 * because both update methods return early until the point count it sets is reached. After each
 * update, whichever of points, line and fill the config enables is redrawn.
 */
using System.Collections.Generic;

namespace IxveTor.Controls.XYPlot
{

    public class LiveXYPlot : XYPlot
    {
        private int PointsCount { get; set; }
        public void Setup(int points, PlotConfig config = null)
        {
            if (config != null)
                LoadConfig(config);
            PointsCount = points;
            for (int i = 0; i < PointsCount; i++)
            {
                // With a Range of 100 and 5 points, X runs 0, 25, 50, 75, 100.
                var p = new PlotPoint(Config.Point, "point_" + i, (Config.XAxis.Range / (PointsCount - 1)) * i, 0);
                AddPoint(p);
            }
        }
        public void LoadPoints(List<double> yValues)
        {
            if (yValues.Count != PointsCount)
                return;
            for (int i = 0; i < PointsCount; i++)
                Points[i].YVal = yValues[i];

            if (Config.ShowPoints) Draw_Points();
            if (Config.ShowLine) Draw_Line();
            if (Config.ShowFill) Draw_Fill();
        }
        public void AddLivePoint(double y)
        {
            if (Points == null || Points.Count < PointsCount) return;
            // The oldest point object is moved to the end and reused, so [a,b,c] plus d becomes
            // [b,c,d]. X is then rewritten so the shifted points stay evenly spaced.
            var p = Points[0];
            Points.RemoveAt(0);
            Points.Add(p);
            p.YVal = y;
            for (int i = 0; i < PointsCount; i++)
                Points[i].XVal = (Config.XAxis.Range / (PointsCount - 1)) * i;

            if (Config.ShowPoints) Draw_Points();
            if (Config.ShowLine) Draw_Line();
            if (Config.ShowFill) Draw_Fill();
        }
    }

}
