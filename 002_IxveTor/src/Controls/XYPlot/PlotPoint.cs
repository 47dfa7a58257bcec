/*
 * Represents one draggable, selectable point on an XY plot as an ellipse plus a bordered text
 * tooltip, both placed on a Canvas the caller supplies. The constructor takes colours, size,
 * cursor and tooltip styling from a point configuration. AddToCanvas should run before
 * layout-dependent members such as ToolTipPosition can report real sizes. Pressing the left button
 * on a movable point captures the mouse, selects the point and shows the tooltip; moving with the
 * button held raises PointMove, and releasing undoes the capture, selection and tooltip.
 * PointSelect and PointDeselect fire on every press and release, while XVal and YVal hold plot
 * values and X and Y place the ellipse in canvas units.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace IxveTor.Controls.XYPlot
{
    /// <summary>
    /// Datenpunkt des Plots mit seiner ID, seiner X- und Y-Achsenwerte im Koordinatensystem des plots.
    /// ToolTip und Visual
    /// </summary>
    public class PlotPoint : INotifyPropertyChanged
    {
        public delegate void PointMoveEvent(object sender, MouseEventArgs e);
        public delegate void PointSelectEvent(object sender, MouseEventArgs e);
        public delegate void PointDeselectEvent(object sender, MouseEventArgs e);

        public string ID { get; set; }
        /// <summary>
        /// Canvas position of the point's centre, kept separate from the plot values in XVal and
        /// YVal.
        /// </summary>
        private System.Windows.Point Coordinates = new System.Windows.Point();

        public Ellipse Visual;
        private Grid ToolTip;
        private TextBlock ToolTipText;
        private Border ToolTipBorder;

        private Brush IdleColor, HoverColor, SelectionColor;
        private bool Moveable, ShowToolTip;

        private bool isSelected = false;

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            // Selecting or deselecting always picks the selection or idle brush, never the hover
            // brush, even when the cursor is still over the point.
            set
            {
                isSelected = value;
                Fill = isSelected ? SelectionColor : IdleColor;
            }
        }

        public PlotPoint(PlotConfig_Point config, string id = "", double x = 0.0, double y = 0.0)
        {
            this.Visual = new Ellipse();
            this.Visual.MouseEnter += new MouseEventHandler(Visual_MouseEnter);
            this.Visual.MouseLeave += new MouseEventHandler(Visual_MouseLeave);
            this.Visual.PreviewMouseDown += new MouseButtonEventHandler(Visual_PreviewMouseDown);
            this.Visual.PreviewMouseUp += new MouseButtonEventHandler(Visual_PreviewMouseUp);
            this.Visual.PreviewMouseMove += new MouseEventHandler(Visual_PreviewMouseMove);
            this.Visual.Cursor = config.Cursor;
            this.Visual.Stroke = config.BorderColor;
            this.Visual.StrokeThickness = config.BorderThickness;
            // A z-index of 102 for the point and 103 for its tooltip draws the tooltip above the
            // points and both above lower-indexed canvas children.
            Panel.SetZIndex(Visual, 102);

            this.IdleColor = config.IdleColor;
            this.HoverColor = config.HoverColor;
            this.SelectionColor = config.SelectionColor;

            // Diameter has to be set before X or Y, because their setters subtract half of it to
            // centre the ellipse.
            this.Diameter = config.Diameter;

            this.Fill = this.IdleColor;
            // A point is movable when either axis may move. This class does not itself limit
            // motion to one axis.
            this.Moveable = config.MoveX || config.MoveY;
            this.ShowToolTip = config.ShowToolTip;


            this.ToolTip = new Grid();
            ToolTipBorder = new Border();
            ToolTipText = new TextBlock();
            this.ToolTip.Children.Add(ToolTipBorder);
            this.ToolTip.Children.Add(ToolTipText);
            this.ToolTip.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            // The tooltip is mirrored top to bottom about its centre, so its text reads upright
            // only on a canvas that is itself flipped vertically.
            this.ToolTip.RenderTransform = new ScaleTransform() { ScaleY = -1, ScaleX = 1 };
            Panel.SetZIndex(ToolTip, 103);

            this.ToolTipBorder.BorderThickness = config.ToolTipBorderThickness;
            this.ToolTipBorder.Visibility = System.Windows.Visibility.Collapsed;
            this.ToolTipBorder.BorderBrush = config.ToolTipBorderBrush;
            this.ToolTipBorder.CornerRadius = config.ToolTipBorderRadius;
            this.ToolTipBorder.Background = config.ToolTipBackground;

            this.ToolTipText.FontSize = config.ToolTipFontSize;
            this.ToolTipText.FontFamily = config.ToolTipFontFamily;
            this.ToolTipText.Foreground = config.ToolTipForeground;
            this.ToolTipText.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            this.ToolTipText.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            this.ToolTipText.Visibility = System.Windows.Visibility.Collapsed;
            this.ToolTipText.Margin = new System.Windows.Thickness(5);

            this.ID = id;
            this.XVal = x;
            this.YVal = y;
        }

        public event PointMoveEvent PointMove;
        public event PointSelectEvent PointSelect;
        public event PointDeselectEvent PointDeselect;

        private void Visual_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // The mouse capture taken on press keeps these moves arriving while the button is
            // held, even after the cursor leaves the ellipse.
            if (e.LeftButton == MouseButtonState.Pressed && this.Moveable)
            {
                this.PointMove?.Invoke(this, e);
            }
            // Each preview handler marks its event handled. This also marks the matching bubbling
            // event handled, so ordinary handlers on the canvas and other ancestors skip it.
            e.Handled = true;
        }

        public void CancelMove()
        {
            // Resets capture, selection and tooltip the same way a release does, but without
            // raising PointDeselect. It hides the tooltip even when tooltips are turned off.
            this.Visual.ReleaseMouseCapture();
            this.IsSelected = false;
            this.ToolTipState = false;
        }

        private void Visual_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only a movable point was captured and selected on press, so only a movable point is
            // reset here.
            if (e.LeftButton == MouseButtonState.Released && this.Moveable)
            {
                this.Visual.ReleaseMouseCapture();

                this.IsSelected = false;
                if (this.ShowToolTip && ToolTipState)
                {
                    this.ToolTipState = false;
                }
            }
            this.PointDeselect?.Invoke(this, e);
            e.Handled = true;
        }

        private void Visual_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && this.Moveable)
            {
                this.Visual.CaptureMouse();

                this.IsSelected = true;
                if (this.ShowToolTip && !ToolTipState)
                {
                    this.ToolTipState = true;
                }
            }
            this.PointSelect?.Invoke(this, e);
            e.Handled = true;
        }

        private void Visual_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Fill = this.IsSelected ? this.SelectionColor : this.HoverColor;
        }

        private void Visual_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Fill = this.IsSelected ? this.SelectionColor : this.IdleColor;
        }

        public double XVal { get; set; }

        public double YVal { get; set; }

        public double Diameter
        {
            get { return Visual.Height; }
            // Sets both height and width, keeping the ellipse a circle. The current X and Y
            // margins are not recomputed.
            set { Visual.Height = Visual.Width = value; }
        }

        public double X
        {
            get { return this.Coordinates.X; }
            set
            {
                // Positions the ellipse through its left margin so that its centre sits at X. With
                // diameter 10 and X of 100, the margin is 95.
                this.Coordinates.X = value;
                Thickness margin = Visual.Margin;
                margin.Left = value - this.Diameter / 2;
                Visual.Margin = margin;
            }
        }

        public double Y
        {
            get { return this.Coordinates.Y; }
            set
            {
                this.Coordinates.Y = value;
                Thickness margin = Visual.Margin;
                margin.Top = value - this.Diameter / 2;
                Visual.Margin = margin;
            }
        }

        private Brush Fill
        {
            get { return Visual.Fill; }
            set { Visual.Fill = value; }
        }

        public bool ToolTipState
        {
            get { return (ToolTipText.Visibility == System.Windows.Visibility.Visible); }
            set
            {
                this.ToolTipText.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                this.ToolTipBorder.Visibility = value ? System.Windows.Visibility.Visible : Visibility.Collapsed;
                // Forces a layout pass so that ActualWidth reflects the newly shown or hidden text
                // before ToolTipPosition reads it.
                ToolTip.UpdateLayout();
            }
        }

        public string ToolTipContent
        {
            get { return this.ToolTipText.Text; }
            set { this.ToolTipText.Text = value; }
        }

        public System.Windows.Point ToolTipPosition
        {
            get
            {
                // Inverts the setter. With width 40, a tooltip placed for (100, 50) has margin
                // (80, 60) and returns (100, 50), as long as its width has not changed since.
                return new System.Windows.Point((this.ToolTip.Margin.Left + (this.ToolTip.ActualWidth / 2)), this.ToolTip.Margin.Top - 10);
            }
            set
            {
                this.ToolTip.UpdateLayout();

                double left = value.X - (this.ToolTip.ActualWidth / 2);
                // Places the tooltip 10 units past the point along Y, centred on it horizontally.
                double top = value.Y + 10;
                this.ToolTip.Margin = new Thickness(left, top, 0, 0);
            }
        }

        public void AddToCanvas(Canvas canvas)
        {
            // The Contains checks let this be called repeatedly, because WPF refuses to add an
            // element that already has a parent panel.
            if (!canvas.Children.Contains(this.Visual))
            {
                canvas.Children.Add(this.Visual);
            }
            if (!canvas.Children.Contains(this.ToolTip))
            {
                canvas.Children.Add(this.ToolTip);
            }
        }

        public void RemoveFromCanvas(Canvas canvas)
        {
            if (canvas.Children.Contains(this.Visual))
            {
                canvas.Children.Remove(this.Visual);
            }
            if (canvas.Children.Contains(this.ToolTip))
            {
                canvas.Children.Remove(this.ToolTip);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // CallerMemberName supplies the calling property's name when none is passed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
