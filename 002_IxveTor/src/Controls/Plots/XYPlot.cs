/*
 * A plot frame that manages a resizable set of movable points and a line, held in the base class's
 * PlotPoints and PlotLine. Every member first checks the inherited Ready flag. When it is false,
 * the member does nothing or returns a default, so calls made too early are silently ignored.
 * Setting NumPoints rebuilds all points, and each point's Coordinates change is relayed as
 * PointMoved.
 */
using System;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows;

namespace IxveTor.Controls.Plots
{
    public class XYPlot : PlotFrame
    {
        #region Events
        public delegate void PointMovedEvent(object sender, EventArgs e);
        /// <summary>
        /// Raised with the moved PlotPoint as sender, not this plot.
        /// </summary>
        public event PointMovedEvent PointMoved;
        #endregion

        public XYPlot() : base() { }

        #region Properties
        /// <summary>
        /// Write-only: sets both the line brush and the idle point brush in the shared config.
        /// </summary>
        public Brush Color
        {
            set
            {
                if (!Ready)
                {
                    return;
                }
                PlotConfig.Appearance.LineBrush = value; PlotConfig.Appearance.PointIdleBrush = value;

            }

        }

        public int NumPoints
        {
            get
            {
                if (!Ready)
                {
                    return 0;
                }
                return PlotPoints.Count;
            }

            // Deletes every existing point, then creates value new ones at (0, 0), each visible,
            // indexed i and subscribed. Positions set earlier are lost. A zero or negative value
            // leaves the list empty.
            set
            {
                if (!Ready)
                {
                    return;
                }
                foreach (PlotPoint plotPoint in PlotPoints)
                {
                    plotPoint.Delete();
                }
                PlotPoints.Clear();
                for (int i = 0; i < value; i++)
                {
                    PlotPoints.Add(new PlotPoint(0, 0, PlotConfig.Appearance.PointDiameter, i, PlotConfig));
                    PlotPoints[i].IsVisible = true;

                    PlotPoints[i].PropertyChanged += PlotPoint_PropertyChanged;
                }

            }



        }
        #endregion



        /// <summary>
        /// Only Coordinates changes are forwarded; any other property notification from a point is
        /// ignored.
        /// </summary>
        private void PlotPoint_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Coordinates")
            {
                if (PointMoved != null)
                {
                    PointMoved(sender, new EventArgs());
                }
            }
        }


        #region Public Methods
        public bool ContainsPoint(PlotPoint point)
        {
            if (!Ready)
            {
                return false;
            }
            return PlotPoints.Contains(point);
        }

        /// <summary>
        /// Returns a default Point (0, 0) for an index at or past the count, instead of throwing.
        /// </summary>
        public Point GetPointPosition(int index)
        {
            if (!Ready || (index >= PlotPoints.Count))
            {
                return new Point();
            }
            return new Point(PlotPoints[index].X, PlotPoints[index].Y);
        }

        /// <summary>
        /// Defers to the point's own CancelMove, and ignores an index at or past the count.
        /// </summary>
        public void CancelPointMove(int index)
        {
            if (!Ready || (index >= PlotPoints.Count))
            {
                return;
            }

            PlotPoints[index].CancelMove();
        }

        public void SetPointPosition(int index, double x, double y)
        {
            if (!Ready || (index >= PlotPoints.Count))
            {
                return;
            }
            PlotPoints[index].X = x; PlotPoints[index].Y = y;
        }

        public void SetPointVisibility(int index, bool isVisible)
        {
            if (!Ready || (index >= PlotPoints.Count))
            {
                return;
            }
            PlotPoints[index].IsVisible = isVisible;
        }

        public void SetLineVisibility(bool isVisible)
        {
            if (!Ready)
            {
                return;
            }
            PlotLine.IsVisible = isVisible;
        }

        /// <summary>
        /// Unlike NumPoints, this keeps the existing points and only changes their visibility.
        /// </summary>
        public void ShowAllPoints()
        {
            if (!Ready)
            {
                return;
            }
            for (int i = 0; i < PlotPoints.Count; i++)
            {
                PlotPoints[i].IsVisible = true;
            }
        }

        public void HideAllPoints()
        {
            if (!Ready)
            {
                return;
            }
            for (int i = 0; i < PlotPoints.Count; i++)
            {
                PlotPoints[i].IsVisible = false;
            }
        }
        #endregion
    }
}
