/*
 * Lays out a plot as a WPF user control: a grid whose columns col_0–col_6 and rows row_0–row_6
 * hold name, label and axis cells on each side of a central canvas. The frame works on a clone of
 * the assigned PlotConfig and gives that clone the canvas. The size and visibility handlers call
 * UpdateComponents. UpdateComponents runs CheckReady, which builds the UI arrays, clones the
 * config, creates the PlotLine once and recomputes the plot size on every call. When ready and
 * rendering, it sizes the cells and rebuilds axes, labels and guides, then redraws points and
 * line. Label and tooltip setters copy their input and do nothing until Ready.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Timer = System.Timers.Timer;

namespace IxveTor.Controls.Plots
{
    /// <summary>
    /// Interaction logic for PlotFrame.xaml
    /// </summary>
    public partial class PlotFrame : UserControl
    {
        #region component
        public PlotFrame()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When false, UpdateComponents still refreshes Ready and the plot size through CheckReady,
        /// but stops before sizing cells or rebuilding any visuals.
        /// </summary>
        public bool Render { get; set; } = true;
        
        #endregion
        

        #region DependencyProperty
        /// <summary>
        /// Registered with no change callback, so assigning a config redraws nothing by itself; it
        /// is taken up by the next UpdateComponents.
        /// </summary>
        public static readonly DependencyProperty PlotConfigProperty = DependencyProperty.Register(
            nameof(PlotConfig),
            typeof(PlotConfig),
            typeof(PlotFrame),
            new PropertyMetadata(default(PlotConfig)));

        public PlotConfig PlotConfig
        {
            get => (PlotConfig) GetValue(PlotConfigProperty);
            set => SetValue(PlotConfigProperty, value);
        }
        #endregion
        

        #region interface
        /// <summary>
        /// The dictionary is copied, so later edits by the caller do not reach the plot. Checking
        /// Ready first also guarantees PlotConfig is non-null, because Ready needs the config stage
        /// to have passed.
        /// </summary>
        public void SetToolTipX(Dictionary<int, string> xTips)
        {
            if(!Ready || PlotConfig.PointToolTip == null) return;
            PlotConfig.PointToolTip.X = new Dictionary<int, string>(xTips);
        }

        public void SetToolTipY(Dictionary<int, string> yTips)
        {
            if (!Ready || PlotConfig.PointToolTip == null) return;
            PlotConfig.PointToolTip.Y = new Dictionary<int, string>(yTips);
        }

        /// <summary>
        /// The array is cloned, so the caller keeps ownership of its own copy. An orientation whose
        /// axis config is null matches no case and is ignored. For a configured axis, labels must
        /// not be null, since Clone is called on it.
        /// </summary>
        public void SetMajorLabels(PlotAxisOrientation axis, string[] labels)
        {
            if (!Ready || PlotConfig.Axes == null) return;
            switch (axis)
            {
                case PlotAxisOrientation.Left when PlotConfig.Axes.Left != null:
                    PlotConfig.Axes.Left.MajorLabels = (string[]) labels.Clone();
                    break;
                case PlotAxisOrientation.Top when PlotConfig.Axes.Top != null:
                    PlotConfig.Axes.Top.MajorLabels = (string[]) labels.Clone();
                    break;
                case PlotAxisOrientation.Right when PlotConfig.Axes.Right != null:
                    PlotConfig.Axes.Right.MajorLabels = (string[]) labels.Clone();
                    break;
                case PlotAxisOrientation.Bottom when PlotConfig.Axes.Bottom != null:
                    PlotConfig.Axes.Bottom.MajorLabels = (string[]) labels.Clone();
                    break;
            }
        }

        /// <summary>
        /// Same rules as SetMajorLabels, applied to the minor labels.
        /// </summary>
        public void SetMinorLabels(PlotAxisOrientation axis, string[] labels)
        {
            if (!Ready || PlotConfig.Axes == null) return;
            switch (axis)
            {
                case PlotAxisOrientation.Left when PlotConfig.Axes.Left != null:
                    PlotConfig.Axes.Left.MinorLabels = (string[]) labels.Clone();
                    break;
                case PlotAxisOrientation.Top when PlotConfig.Axes.Top != null:
                    PlotConfig.Axes.Top.MinorLabels = (string[]) labels.Clone();
                    break;
                case PlotAxisOrientation.Right when PlotConfig.Axes.Right != null:
                    PlotConfig.Axes.Right.MinorLabels = (string[]) labels.Clone();
                    break;
                case PlotAxisOrientation.Bottom when PlotConfig.Axes.Bottom != null:
                    PlotConfig.Axes.Bottom.MinorLabels = (string[]) labels.Clone();
                    break;
            }
        }

        /// <summary>
        /// Before the first successful CheckReady, this and the following range properties read and
        /// write the caller's config; afterwards they read and write the frame's clone. Without a
        /// config they read 0 and ignore writes. UpdateComponents uses the four intervals to decide
        /// whether guides are built.
        /// </summary>
        public double XMajorInterval
        {
            get
            {
                if(PlotConfig == null) return 0;
                return PlotConfig.Scaling.XMajorInterval;
            }
            set
            {
                if(PlotConfig == null) return;
                PlotConfig.Scaling.XMajorInterval = value;
            }
        } 
        public double XMinorInterval
        {
            get
            {
                if (PlotConfig == null) return 0;
                return PlotConfig.Scaling.XMinorInterval;
            }
            set
            {
                if (PlotConfig == null) return;
                PlotConfig.Scaling.XMinorInterval = value;
            }
        } 
        public double YMajorInterval
        {
            get
            {
                if (PlotConfig == null) return 0;
                return PlotConfig.Scaling.YMajorInterval;
            }
            set
            {
                if (PlotConfig == null) return;
                PlotConfig.Scaling.YMajorInterval = value;
            }
        } 
        public double YMinorInterval
        {
            get
            {
                if (PlotConfig == null) return 0;
                return PlotConfig.Scaling.YMinorInterval;
            }
            set
            {
                if (PlotConfig == null) return;
                PlotConfig.Scaling.YMinorInterval = value;
            }
        }

        /// <summary>
        /// Setting a range value redraws nothing here; the plot picks it up on the next
        /// UpdateComponents, which calls Scaling.Calculate.
        /// </summary>
        public double XMin
        {
            get
            {
                if (PlotConfig == null) return 0;
                return PlotConfig.Scaling.XMin;
            }
            set
            {
                if (PlotConfig == null) return;
                PlotConfig.Scaling.XMin = value;
            }
        }

        public double XMax
        {
            get
            {
                if (PlotConfig == null) return 0;
                return PlotConfig.Scaling.XMax;
            }
            set
            {
                if (PlotConfig == null) return;
                PlotConfig.Scaling.XMax = value;
            }
        }


        public double YMin
        {
            get
            {
                if (PlotConfig == null) return 0;
                return PlotConfig.Scaling.YMin;
            }
            set
            {
                if (PlotConfig == null) return;
                PlotConfig.Scaling.YMin = value;
            }
        }

        public double YMax
        {
            get
            {
                if (PlotConfig == null) return 0;
                return PlotConfig.Scaling.YMax;
            }
            set
            {
                if (PlotConfig == null) return;
                PlotConfig.Scaling.YMax = value;
            }
        }

        #endregion


        #region functional      
        /// <summary>
        /// The axis, label and name arrays are ordered Left, Top, Right, Bottom. Their index is
        /// cast to PlotAxisOrientation, so this order must match that enum. The two guide arrays
        /// are indexed by the PlotGuideOrientation cast in the same way.
        /// </summary>
        private PlotAxis[] Axes { get; set; }
        private PlotAxisLabels[] Labels { get; set; }
        private PlotGuides[] Guides { get; set; }
        private Grid[] AxesUI { get; set; }
        private Grid[] LabelsUI { get; set; }
        private Grid[] GuidesUI { get; set; }
        private Grid[] NamesUI { get; set; }

        /// <summary>
        /// Created once in CheckReady and shared with PlotLine, which subscribes to this very
        /// collection instance.
        /// </summary>
        protected ObservableCollection<PlotPoint> PlotPoints { get; set; }
        protected PlotLine PlotLine { get; set; }
        
        #endregion


        
        #region loading
        /// <summary>
        /// Recomputed on every UpdateComponents call, so it can fall back to false when the control
        /// has no usable size.
        /// </summary>
        public bool Ready { get; private set; }

        private bool ComponentsReady { get; set; }
        private bool ConfigReady { get; set; }
        private bool VisualsReady { get; set; }
        private bool SizeValid { get; set; }

        /// <summary>
        /// The first three stages each run once, guarded by their flag. Only the size stage repeats
        /// on every call. Example: on a first call with no config, the arrays are built and false
        /// is returned. A later call, after a config is assigned, skips the arrays and continues
        /// from the config stage.
        /// </summary>
        private bool CheckReady()
        {
            if (!ComponentsReady)
            {
                Axes = new PlotAxis[4];
                Labels = new PlotAxisLabels[4];
                Guides = new PlotGuides[2];
                AxesUI = new Grid[] {plotAxisYL, plotAxisXT, plotAxisYR, plotAxisXB};
                LabelsUI = new Grid[] {plotLabelsYL, plotLabelsXT, plotLabelsYR, plotLabelsXB};
                NamesUI = new Grid[] {plotNameYL, plotNameXT, plotNameYR, plotNameXB};
                GuidesUI = new Grid[] {plotGuidesH, plotGuidesV};
                ComponentsReady = true;
            }

            if (!ConfigReady)
            {
                if (PlotConfig != null)
                {
                    // Assigning through the property replaces the dependency property value with
                    // the clone. Frame-specific state such as the canvas, PlotSize and labels is
                    // then written to the frame's own copy, not to a config the caller may share.
                    PlotConfig = PlotConfig.Clone();
                    PlotConfig.PlotCanvas = plotCanvas;
                    ConfigReady = true;
                }
                else
                    return false;
            }

            if (!VisualsReady)
            {
                PlotPoints = new ObservableCollection<PlotPoint>();
                // PlotLine adds its host grid to PlotConfig.PlotCanvas, so the canvas must be set
                // on the clone first.
                PlotLine = new PlotLine(PlotConfig, PlotPoints);
                VisualsReady = true;
            }

            // Runs every time because ActualWidth and ActualHeight change with layout. A collapsed
            // or too-small control gives false here, which makes the frame not Ready.
            SizeValid = UpdatePlotSize();
            return ComponentsReady && ConfigReady && SizeValid;
        }



        /// <summary>
        /// Marking the event handled stops the routed SizeChanged event from bubbling on to
        /// ancestor elements.
        /// </summary>
        private void PlotFrame_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateComponents();
            e.Handled = true;
        }
        private void PlotFrame_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateComponents();
        }
        #endregion

        /// <summary>
        /// Public, but it dereferences PlotConfig, so it needs a config; CheckReady calls it only
        /// after the config stage has passed. Example: ActualWidth 400 and Offset 100 give a plot
        /// width of 300. If either dimension comes out at zero or below, false is returned and the
        /// previous PlotSize stays.
        /// </summary>
        public bool UpdatePlotSize()
        {
            var width = ActualWidth - PlotConfig.Layout.Offset;
            var height = ActualHeight - PlotConfig.Layout.Offset;
            if (width > 0 && height > 0)
                PlotConfig.Layout.PlotSize = new Size(width, height);
            else
                return false;

            // The centre cell is pinned to the plot size so that the surrounding cells take their
            // fixed sizes from UpdateComponents.
            col_3.Width = new GridLength(PlotConfig.Layout.PlotSize.Width);
            row_3.Height = new GridLength(PlotConfig.Layout.PlotSize.Height);

            // The canvas and both guide grids are given the plot area size. PlotGuides reads the
            // grid Width and Height as the ends of its lines.
            plotCenter.Width = plotCanvas.Width = PlotConfig.Layout.PlotSize.Width;
            plotCenter.Height = plotCanvas.Height = PlotConfig.Layout.PlotSize.Height;
            plotGuidesH.Width = plotCanvas.Width = PlotConfig.Layout.PlotSize.Width;
            plotGuidesH.Height = plotCanvas.Height = PlotConfig.Layout.PlotSize.Height;
            plotGuidesV.Width = plotCanvas.Width = PlotConfig.Layout.PlotSize.Width;
            plotGuidesV.Height = plotCanvas.Height = PlotConfig.Layout.PlotSize.Height;
            // Scaling is recalculated after PlotSize is stored, so it works with the new size.
            PlotConfig.Scaling.Calculate();

            return true;
        }

        /// <summary>
        /// UpdateLayout comes first so that ActualWidth and ActualHeight are current before
        /// CheckReady computes the plot size from them.
        /// </summary>
        public void UpdateComponents()
        {
            UpdateLayout();
            Ready = CheckReady();
            if (!Ready || !Render)
                return;
            
            // The cell sizes are symmetric about the centre: name cells on the outside, then label
            // cells, then axis cells next to the plot.
            col_0.Width = new GridLength(PlotConfig.Layout.NameSize);
            col_6.Width = new GridLength(PlotConfig.Layout.NameSize);
            col_1.Width = new GridLength(PlotConfig.Layout.LabelSize);
            col_5.Width = new GridLength(PlotConfig.Layout.LabelSize);
            col_2.Width = new GridLength(PlotConfig.Layout.AxisSize);
            col_4.Width = new GridLength(PlotConfig.Layout.AxisSize);
            row_0.Height = new GridLength(PlotConfig.Layout.NameSize);
            row_6.Height = new GridLength(PlotConfig.Layout.NameSize);
            row_1.Height = new GridLength(PlotConfig.Layout.LabelSize);
            row_5.Height = new GridLength(PlotConfig.Layout.LabelSize);
            row_2.Height = new GridLength(PlotConfig.Layout.AxisSize);
            row_4.Height = new GridLength(PlotConfig.Layout.AxisSize);

            plotCanvasBorder.BorderBrush = PlotConfig.Appearance.BorderBrush;
            plotCanvasBorder.BorderThickness = new Thickness(PlotConfig.Layout.BorderThickness);
            // A negative margin of half the thickness centres the border on the canvas edge. For
            // example, a thickness of 2 gives a margin of -1.
            plotCanvasBorder.Margin = new Thickness(-(PlotConfig.Layout.BorderThickness/2));
            BorderBrush = PlotConfig.Appearance.BorderBrush;
            BorderThickness = new Thickness(PlotConfig.Layout.BorderThickness);

            PlotConfig.Scaling.Calculate();
            
            // Ordered to match AxesUI, LabelsUI and NamesUI, so that index n and the cast
            // (PlotAxisOrientation)n refer to the same side.
            PlotConfig_Axis[] axisConfigs = {PlotConfig.Axes.Left, PlotConfig.Axes.Top, PlotConfig.Axes.Right, PlotConfig.Axes.Bottom};
            for (int n = 0; n < axisConfigs.Length; n++)
            {
                if (axisConfigs[n] != null)
                {
                    // Clearing before a new PlotAxis is built stops repeated updates from stacking
                    // copies of the axis in the grid.
                    AxesUI[n].Children.Clear();
                    Axes[n] = new PlotAxis((PlotAxisOrientation) n, PlotConfig, AxesUI[n]);
                    if (axisConfigs[n].MajorLabels != null || axisConfigs[n].MinorLabels != null)
                    {
                        LabelsUI[n].Children.Clear();
                        Labels[n] = new PlotAxisLabels((PlotAxisOrientation)n, PlotConfig, LabelsUI[n]);
                    }

                    if (axisConfigs[n].Name != string.Empty)
                    {
                        NamesUI[n].Children.Clear();
                    }
                }
            }

            // Row 0 holds the X intervals and row 1 the Y intervals, paired with GuidesUI[0] and
            // GuidesUI[1].
            var guideArray = new double[,]
                {{XMajorInterval, XMinorInterval}, {YMajorInterval, YMinorInterval}};
            for (int n = 0; n < 2; n++)
            {
                // The grid is cleared whatever the intervals are. When both intervals of a row are
                // zero or negative, the old guides are removed and none are drawn.
                GuidesUI[n].Children.Clear();
                if (guideArray[n,0] > 0 || guideArray[n,1] > 0)
                    Guides[n] = new PlotGuides((PlotGuideOrientation)n, PlotConfig, GuidesUI[n]);
            }

            // Each point is updated before the line, because the scaling may have changed; the
            // line is then redrawn from the points.
            foreach (var point in PlotPoints)
            {
                point.Update();
            }
            PlotLine.Update();
        }
    }
}
