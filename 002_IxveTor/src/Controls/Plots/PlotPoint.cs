/*
 * Represents one draggable point on a plot canvas as a WPF Ellipse plus a tooltip Grid, and the
 * constructor adds both to PlotConfig.PlotCanvas. The X and Y setters store the plot coordinate
 * and convert it into the ellipse's margin through Plot.GetMargin, so the ellipse follows the
 * stored value. Mouse-down captures the mouse and highlights the point, mouse-move turns the
 * pointer position back into plot coordinates, can snap it to tick lists and assigns X and Y, and
 * mouse-up releases the capture and hides the tooltip. Dragging only happens while
 * PlotConfig.Bahaviour.AllowPointMove is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IxveTor.Controls.Plots
{
    public class PlotPoint : INotifyPropertyChanged
    {
        /// <summary>
        /// The tooltip is a Grid holding a border and a text block. It stays in the canvas at all
        /// times and is shown or hidden through ToolTipState.
        /// </summary>
        public Grid ToolTip;
        private TextBlock ToolTipText;
        private Border ToolTipBorder;

        private PlotConfig PlotConfig { get; set; }

        /// <summary>
        /// Holds the point in plot units rather than pixels. It is changed only through the X and Y
        /// setters.
        /// </summary>
        private Point Coordinates;

        public double X
        {
            get { return Coordinates.X; }

            set
            {
                Coordinates.X = value;

                Thickness margin = Visual.Margin;
                // The margin is the pixel position for the value minus half the diameter, so the
                // ellipse is centred on the point and not anchored by its corner.
                margin.Left = Plot.GetMargin(PlotConfig, PlotAxisOrientation.Bottom, value) - Diameter / 2;
                Visual.Margin = margin;

                NotifyPropertyChanged();
            }
        }
        public double Y
        {
            get { return Coordinates.Y; }

            set
            {
                // Update value
                Coordinates.Y = value;

                // Translate margin position
                Thickness margin = Visual.Margin;
                // The vertical position is mapped the same way along the left axis, again centred
                // by subtracting half the diameter.
                margin.Top = Plot.GetMargin(PlotConfig, PlotAxisOrientation.Left, value) - Diameter / 2;
                Visual.Margin = margin;

                NotifyPropertyChanged();
            }
        }

        private Ellipse Visual;
        /// <summary>
        /// Height and width are set together, so the ellipse is always a circle and Diameter reads
        /// back its height.
        /// </summary>
        public double Diameter
        {
            get { return Visual.Height; }
            set { Visual.Height = Visual.Width = value; }
        }
        public Brush Fill
        {
            get { return Visual.Fill; }
            set { Visual.Fill = value; }
        }

        public int ID { get; set; }

        private Point MoveOrigin { get; set; }

        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                // The brush is picked from PlotConfig.Appearance, which has to be set before
                // IsSelected is assigned.
                Fill = isSelected ? PlotConfig.Appearance.PointHighlightBrush : PlotConfig.Appearance.PointIdleBrush;
            }
        }
        private bool isVisible;
        public bool IsVisible
        {
            get { return isVisible; }
            set 
            {
                isVisible = value;
                // Only the ellipse is hidden or shown. The tooltip's visibility stays under
                // ToolTipState.
                if (value) Visual.Visibility = Visibility.Visible;
                else Visual.Visibility = Visibility.Collapsed;
            }
        }

        private bool tooltipState;
        public bool ToolTipState
        {
            get { return tooltipState; }
            set 
            {
                tooltipState = value;

                if (tooltipState)
                {
                    ToolTipText.Visibility = Visibility.Visible;
                    ToolTipBorder.Visibility = Visibility.Visible;
                }
                else
                {
                    ToolTipText.Visibility = Visibility.Collapsed;
                    ToolTipBorder.Visibility = Visibility.Collapsed;
                }

                // The layout pass refreshes the tooltip's ActualWidth, which the ToolTipPosition
                // setter needs in order to centre it.
                ToolTip.UpdateLayout();
            }
        }
        private Point tooltipPosition;
        public Point ToolTipPosition 
        {
            get { return tooltipPosition; } 
            set
            {
                tooltipPosition = value;

                Thickness margin = ToolTip.Margin;
                margin.Top = tooltipPosition.Y + 10;
                // The tooltip sits 10 units below the point and is centred horizontally. With x =
                // 200 and ActualWidth 60, its Left is 170.
                margin.Left = tooltipPosition.X - ToolTip.ActualWidth / 2;
                ToolTip.Margin = margin;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The order of steps matters here. PlotConfig is set before Fill reads its brushes, the
        /// Ellipse exists before Diameter, Fill and X/Y use it, and Diameter is set before X/Y so
        /// the centring offset is correct.
        /// </summary>
        public PlotPoint(double x, double y, double diameter, int id, PlotConfig plotConfig)
        {
            // Setup plot configuration
            PlotConfig = plotConfig;
            ID = id;

            // Setup visual
            Visual = new Ellipse();
            Visual.Cursor = Cursors.Hand;
            Visual.PreviewMouseDown += Visual_PreviewMouseDown;
            Visual.PreviewMouseUp += Visual_PreviewMouseUp;
            Visual.PreviewMouseMove += Visual_PreviewMouseMove;
            // Z-index 101 for the point and 102 for the tooltip keep the tooltip drawn above the
            // point.
            Panel.SetZIndex(Visual, 101);

            Diameter = diameter;
            Fill = PlotConfig.Appearance.PointIdleBrush;

            // Coordinates is created before X and Y are assigned, and their setters then position
            // the ellipse for the first time.
            Coordinates = new Point();
            X = x;
            Y = y;

            /***** TOOL TIP ******/
            ToolTip = new Grid();
            ToolTipBorder = new Border();
            ToolTipText = new TextBlock();
            ToolTip.Children.Add(ToolTipBorder);
            ToolTip.Children.Add(ToolTipText);

            // Flip
            ToolTip.RenderTransformOrigin = new Point(0.5, 0.5);
            // The tooltip is mirrored vertically about its centre by a ScaleY of −1, while ScaleX
            // stays 1.
            ScaleTransform flipTrans = new ScaleTransform();
            flipTrans.ScaleY = -1;
            flipTrans.ScaleX = 1;
            ToolTip.RenderTransform = flipTrans;

            Panel.SetZIndex(ToolTip, 102);

            // Setup border
            ToolTipBorder.BorderThickness = new Thickness(2);
            ToolTipBorder.Visibility = Visibility.Collapsed;
            byte lightgray = 96;
            ToolTipBorder.BorderBrush = new SolidColorBrush(Color.FromArgb(179, lightgray, lightgray, lightgray));
            ToolTipBorder.CornerRadius = new CornerRadius(2.5);
            byte darkgray = 48;
            ToolTipBorder.Background = new SolidColorBrush(Color.FromArgb(255, darkgray, darkgray, darkgray));

            // Setup text
            ToolTipText.FontSize = 13;
            ToolTipText.FontFamily = new FontFamily(new System.Uri("pack://application:,,,/"), "./Resources/Fonts/#Audi Type Screen");
            ToolTipText.Foreground = Brushes.White;
            ToolTipText.HorizontalAlignment = HorizontalAlignment.Left;
            ToolTipText.VerticalAlignment = VerticalAlignment.Top;
            ToolTipText.Visibility = Visibility.Collapsed;
            ToolTipText.Margin = new Thickness(5);

            // Add to canvas
            PlotConfig.PlotCanvas.Children.Add(ToolTip);
            PlotConfig.PlotCanvas.Children.Add(Visual);
        }

        /// <summary>
        /// This ends a drag from outside in the same way as mouse-up: it releases the capture,
        /// restores the idle brush and hides the tooltip.
        /// </summary>
        public void CancelMove()
        {
            Visual.ReleaseMouseCapture();
            IsSelected = false;

            if(ToolTipState) ToolTipState = false;
        }

        private void Visual_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // The drag runs only while the left button is held and moving is allowed. The event is
            // marked handled either way.
            if (e.LeftButton == MouseButtonState.Pressed && PlotConfig.Bahaviour.AllowPointMove)
            {
                // Get coordinates relative to plot area
                double xAbs = Mouse.GetPosition(PlotConfig.PlotCanvas).X;
                double yAbs = Mouse.GetPosition(PlotConfig.PlotCanvas).Y;

                // Check if outside bounds, correct if it is
                if (xAbs > PlotConfig.PlotCanvas.Width) xAbs = PlotConfig.PlotCanvas.Width;
                else if (xAbs < 0) xAbs = 0.0;
                // The pointer is clamped to the canvas bounds, so a captured drag that leaves the
                // canvas keeps the point on the edge.
                if (yAbs > PlotConfig.PlotCanvas.Height) yAbs = PlotConfig.PlotCanvas.Height;
                else if (yAbs < 0) yAbs = 0.0;

                // Calculate relative position
                double xRel = Plot.GetCoordinate(PlotConfig, PlotAxisOrientation.Top, xAbs, false);
                double yRel = Plot.GetCoordinate(PlotConfig, PlotAxisOrientation.Left, yAbs, false);

                // Snap handlers
                // X **********************************
                if (PlotConfig.Bahaviour.XMove)
                {
                    // Minor-tick snapping takes precedence when both it and major-tick snapping
                    // are enabled.
                    if (PlotConfig.Bahaviour.XMinorSnap)
                    {
                        for (int i = 0; i < PlotConfig.Scaling.XMinorTicks.Count - 1; i++)
                        {
                            // The value snaps only when it lies strictly between two neighbouring
                            // ticks. Once it sits on a tick, later pairs no longer match, and
                            // values outside the tick range are left unchanged.
                            if (xRel > PlotConfig.Scaling.XMinorTicks[i] && xRel < PlotConfig.Scaling.XMinorTicks[i + 1])
                            {
                                // The value moves to the nearer tick, and a tie goes to the lower
                                // one. With ticks 10 and 20, 13 snaps to 10, 16 snaps to 20 and 15
                                // snaps to 10.
                                if (PlotConfig.Scaling.XMinorTicks[i + 1] - xRel < xRel - PlotConfig.Scaling.XMinorTicks[i])
                                {
                                    xRel = PlotConfig.Scaling.XMinorTicks[i + 1];
                                }
                                else
                                {
                                    xRel = PlotConfig.Scaling.XMinorTicks[i];
                                }
                            }
                        }
                    }
                    else if (PlotConfig.Bahaviour.XMajorSnap)
                    {
                        for (int i = 0; i < PlotConfig.Scaling.XMajorTicks.Count - 1; i++)
                        {
                            if (xRel > PlotConfig.Scaling.XMajorTicks[i] && xRel < PlotConfig.Scaling.XMajorTicks[i + 1])
                            {
                                if (PlotConfig.Scaling.XMajorTicks[i + 1] - xRel < xRel - PlotConfig.Scaling.XMajorTicks[i])
                                {
                                    xRel = PlotConfig.Scaling.XMajorTicks[i + 1];
                                }
                                else
                                {
                                    xRel = PlotConfig.Scaling.XMajorTicks[i];
                                }
                            }
                        }
                    }
                    // Assigning X runs its setter, which moves the ellipse and raises a change for
                    // X. The Y axis below follows the same steps.
                    X = xRel;
                }

                //Y **********************************
                if (PlotConfig.Bahaviour.YMove)
                {
                    if (PlotConfig.Bahaviour.YMinorSnap)
                    {
                        for (int i = 0; i < PlotConfig.Scaling.YMinorTicks.Count - 1; i++)
                        {
                            if (yRel > PlotConfig.Scaling.YMinorTicks[i] && yRel < PlotConfig.Scaling.YMinorTicks[i + 1])
                            {
                                if (PlotConfig.Scaling.YMinorTicks[i + 1] - yRel < yRel - PlotConfig.Scaling.YMinorTicks[i])
                                {
                                    yRel = PlotConfig.Scaling.YMinorTicks[i + 1];
                                }
                                else
                                {
                                    yRel = PlotConfig.Scaling.YMinorTicks[i];
                                }
                            }
                        }
                    }
                    else if (PlotConfig.Bahaviour.YMajorSnap)
                    {
                        for (int i = 0; i < PlotConfig.Scaling.YMajorTicks.Count - 1; i++)
                        {
                            if (yRel > PlotConfig.Scaling.YMajorTicks[i] && yRel < PlotConfig.Scaling.YMajorTicks[i + 1])
                            {
                                if (PlotConfig.Scaling.YMajorTicks[i + 1] - yRel < yRel - PlotConfig.Scaling.YMajorTicks[i])
                                {
                                    yRel = PlotConfig.Scaling.YMajorTicks[i + 1];
                                }
                                else
                                {
                                    yRel = PlotConfig.Scaling.YMajorTicks[i];
                                }
                            }
                        }
                    }
                    Y = yRel;
                }

                // Update tooltip
                if (ToolTipState) UpdateToolTip();

                // Update 
                NotifyPropertyChanged("Coordinates");
            }

            // Marking the event handled stops the preview event from reaching other elements, even
            // when no move took place.
            e.Handled = true;
        }

        private bool ToolTipInitDone { get; set; }
        /// <summary>
        /// The tooltip is positioned at the point's pixel location, and its text is taken from the
        /// PointToolTip dictionaries.
        /// </summary>
        private void UpdateToolTip()
        {
            ToolTip.UpdateLayout();

            // Calculate position
            double xAbs = Plot.GetMargin(PlotConfig, PlotAxisOrientation.Bottom, X);
            double yAbs = Plot.GetMargin(PlotConfig, PlotAxisOrientation.Left, Y);

            // Dictionary keys are the truncated coordinates, so X = 12.7 looks up key 12. A null
            // dictionary or a missing key leaves that line out.
            bool xOk = PlotConfig.PointToolTip.X != null && PlotConfig.PointToolTip.X.ContainsKey((int)X);
            bool yOk = PlotConfig.PointToolTip.Y != null && PlotConfig.PointToolTip.Y.ContainsKey((int)Y);

            // The newline is added only when both lines exist, so a single line carries no
            // trailing break.
            string xString = xOk ? PlotConfig.PointToolTip.X[(int)X] + (yOk ? "\n" : "") : "";
            string yString = yOk ? PlotConfig.PointToolTip.Y[(int)Y] : "";
            
            ToolTipPosition = new Point(xAbs, yAbs);
            ToolTipText.Text = xString + yString;
        }

        private void Visual_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Released && PlotConfig.Bahaviour.AllowPointMove)
            {
                Visual.ReleaseMouseCapture();
                IsSelected = false;

                if (ToolTipState) ToolTipState = false;
            }

            e.Handled = true;
        }

        private void Visual_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && PlotConfig.Bahaviour.AllowPointMove)
            {
                // Capturing the mouse keeps move and up events coming to this ellipse even when
                // the pointer moves faster than the point and leaves it.
                Visual.CaptureMouse();
                IsSelected = true;

                MoveOrigin = new Point(Coordinates.X, Coordinates.Y);

                //Tool tip
                if (PlotConfig.PointToolTip != null)
                {
                    // On the first press the tooltip is shown, filled and hidden once. Text placed
                    // by that pass is there when the next layout measures ActualWidth, so the
                    // visible pass that follows can centre the tooltip on its real width.
                    if(!ToolTipInitDone)
                    {
                        ToolTipState = true;
                        UpdateToolTip();
                        ToolTipState = false;
                        ToolTipInitDone = true;
                    }
                    
                    ToolTipState = true;
                    UpdateToolTip();
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Re-assigning the current values runs the setters again, so the margins are recomputed
        /// from the current PlotConfig mapping and Diameter, for example after the scaling changes.
        /// </summary>
        public void Update()
        {
            double x = X;
            double y = Y;

            X = x; Y = y;
        }

        /// <summary>
        /// Both elements are removed from the canvas. The object still holds them and its event
        /// handlers remain attached.
        /// </summary>
        public void Delete()
        {
            PlotConfig.PlotCanvas.Children.Remove(ToolTip);
            PlotConfig.PlotCanvas.Children.Remove(Visual);
        }
    }
}
