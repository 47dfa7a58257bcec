/*
 * A single LED state cell in the editor that plots the state's brightness curve, highlights under
 * the mouse and offers a context menu for picking a sequence. Draw turns the state's timing into
 * points through FxxEditor, stores a copy on the state and plots the points scaled into the unit
 * square. Choosing a menu entry raises SequenceSelected with the chosen StateSequence. The
 * entries' labels are refreshed from SequenceLabels when the right mouse button goes down.
 */
using IxveTor.Controls.XYPlot;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using IxveTor.Data.Car.Settings;

namespace IxveTor.Controls.FxxEditor
{
    /// <summary>
    /// Interaction logic for LedState.xaml
    /// </summary>
    public partial class LEDState : UserControl
    {
        public string[] SequenceLabels { get; set; }
        public EditorSettings EditorSettings { get; set; }

        private FxxEditor_LEDState_PlotConfig PlotConfig;

        public delegate void SequenceSelectedEvent(object sender, StateSequence sequence);
        public event SequenceSelectedEvent SequenceSelected;

        private Tuple<int, int> id;
        /// <summary>
        /// The header shows both parts one-based: an ID of (0, 2) reads "L [1] - Z [3]".
        /// </summary>
        public Tuple<int, int> ID {
            get { return this.id; }
            set {
                this.id = value;
                this.contextHeader.Content = "L [" + (value.Item1+1) + "] - Z [" + (value.Item2+1) + "]";
            }
        }

        private bool renderingEnabled;
        /// <summary>
        /// Uses Collapsed rather than Hidden, so a disabled state also gives up its layout space.
        /// </summary>
        public bool RenderingEnabled
        {
            get { return this.renderingEnabled; }
            set {
                this.renderingEnabled = value;

                if (value == true) {
                    this.Visibility = Visibility.Visible;
                }
                else
                {
                    this.Visibility = Visibility.Collapsed;
                }
            }
        }
        

        public LEDState()
        {
            InitializeComponent();

            this.PlotConfig = new FxxEditor_LEDState_PlotConfig();
            this.plot.LoadConfig(this.PlotConfig.Standard);


            // These are default brushes only. The public setter lets a caller replace the whole
            // settings object, and the highlight handler reads it again on every mouse event.
            this.EditorSettings = new EditorSettings() {
                StateSelectionBrush = Brushes.Green,
                StateHighlightBrush = Brushes.Red
            };
        }
        #region Behavior

        /// <summary>
        /// Hidden keeps the overlay's layout slot, so toggling the highlight never reflows the
        /// cell.
        /// </summary>
        private void DisableStateHighlight(object sender, MouseEventArgs e) {

            this.overlay.Background = null;
            this.overlay.Visibility = Visibility.Hidden;
        }

        private void EnableStateHighlight(object sender, MouseEventArgs e)
        {
            this.overlay.Background = this.EditorSettings.StateHighlightBrush;
            this.overlay.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// A non-empty colorID recolors PlotConfig.Standard itself, so that colour also applies to
        /// later calls that pass no colour.
        /// </summary>
        public void Draw(CarData_Settings_FxxConfig_LEDState ledState, int pwm_On, int pwm_Off, string colorID = "")
        {
            // Create unit points
            Point[] pwmPoints = FxxEditor.CalculatePoints(ledState, pwm_On, pwm_Off);

            // Clone to not pass reference, but values
            ledState.Points = (Point[])pwmPoints.Clone();

            // Only display configured sequence
            int points = FxxEditor.GetActivePoints(ledState.Sequence);

            // Only the first GetActivePoints entries are plotted, so that count must not exceed
            // the length of the array CalculatePoints returns.
            if (colorID != "")
            {
                PlotConfig.Standard.Point.IdleColor = CarData_Settings_FxxConfig_LED.Colors[colorID];
                PlotConfig.Standard.Line.Color = CarData_Settings_FxxConfig_LED.Colors[colorID];
            }

            // Update Plot
            this.plot.ClearPoints();
            // Old points are cleared before the new ones are added, and ForceUpdate runs once
            // after the loop rather than once per point.
            this.plot.Reset();
            for (int i = 0; i < points; i++)
            {
                // Calculate percentage
                double x = (pwmPoints[i].X / (double)ledState.Duration);    // x / ledState.Duration
                // Both axes are scaled to 0..1: with a Duration of 1000, a point at (250, 255)
                // plots at (0.25, 1.0). Because this is double division, a Duration of 0 gives
                // infinite or NaN x values rather than an exception.
                double y = (pwmPoints[i].Y / 255.0);        // y / 255

                // Each point is labelled with its index and shares the Standard point style.
                PlotPoint point = new PlotPoint(PlotConfig.Standard.Point, i.ToString(), x, y);
                this.plot.AddPoint(point);
            }
            this.plot.ForceUpdate();
        }

        #endregion
        #region Events
        private void LEDSequence_Click(object sender, RoutedEventArgs e) {

            // The menu item's Tag must hold the enum's number as a string, so "2" becomes
            // (StateSequence)2; a non-numeric tag throws FormatException.
            StateSequence sequence = (StateSequence)Convert.ToInt32((string)(sender as MenuItem).Tag);

            this.SequenceSelected?.Invoke(this, sequence);

        }
        private void LEDState_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // This runs on the tunneling right-button press, before the context menu opens, so the
            // labels are current when it appears. Any label count other than four leaves the
            // previous captions in place.
            if (this.SequenceLabels != null && this.SequenceLabels.Length == 4)
            {
                this.ledSeq_0.Content = this.SequenceLabels[0];
                this.ledSeq_1.Content = this.SequenceLabels[1];
                this.ledSeq_2.Content = this.SequenceLabels[2];
                this.ledSeq_3.Content = this.SequenceLabels[3];
            }
        }
        #endregion
    }
}
