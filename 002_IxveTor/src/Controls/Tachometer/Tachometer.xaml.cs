/*
 * Code-behind for a gauge control that shows two speed steps, T and C, as lit arc segments. It
 * also shows direction arrows and arc gauges for battery, temperature, motor voltage and range.
 * Values arrive through setters that update named XAML elements directly. The two speed-step
 * setters look up their 29 arcs by name on first use and cache them. Clicking a T arc raises
 * SpeedRequested with the step stored in its Tag, and clicking the T arrow raises
 * DirToggleRequested.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Expression.Shapes;

namespace IxveTor.Controls.Tachometer
{
    public partial class Tachometer : UserControl
    {
        /// <summary>
        /// Lookup tables indexed by speed step. SpeedStepC shows RealWorldSpeedB when DirC is 0 and
        /// RealWorldSpeedF when DirC is 1.
        /// </summary>
        public int[] RealWorldSpeedF { get; set; }
        public int[] RealWorldSpeedB { get; set; }

        /// <summary>
        /// Lights arcs 0 through value and hides the rest: value 3 shows speedStepT_00 to
        /// speedStepT_03, and value -1 hides all. The XAML must define arcs under these two-digit
        /// names.
        /// </summary>
        public int SpeedStepT
        {
            set 
            {
                if (tArcs == null)
                {
                    tArcs = new Arc[29];
                    for (int i = 0; i < 29; i++)
                        tArcs[i] = (Arc)FindName("speedStepT_" + i.ToString("00"));
                }

                for (int i = 0; i < 29; i++) 
                    tArcs[i].Visibility = (i <= value) ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public int SpeedStepC
        {
            set
            {
                if (cArcs == null)
                {
                    cArcs = new Arc[29];
                    for (int i = 0; i < 29; i++) 
                        cArcs[i] = (Arc)FindName("speedStepC_" + i.ToString("00"));
                }

                // Same lighting rule as SpeedStepT, plus the step number and its speed text.
                for (int i = 0; i < 29; i++) 
                    cArcs[i].Visibility = (i <= value) ? Visibility.Visible : Visibility.Hidden;

                speedStepTachoBox.Text = value.ToString();
                // A DirC other than 0 or 1 leaves the speed text unchanged. The chosen table needs
                // an entry at index value.
                switch (DirC)
                {
                    case 0:
                        if (RealWorldSpeedB == null)
                            speedTachoBox.Text = "-";
                        else
                            speedTachoBox.Text = RealWorldSpeedB[value].ToString();
                        break;
                    case 1:
                        if (RealWorldSpeedF == null)
                            speedTachoBox.Text = "-";
                        else
                            speedTachoBox.Text = RealWorldSpeedF[value].ToString();
                        break;

                }

            }
        }
        /// <summary>
        /// Starts at 1, and the setter swaps the image only on a change, so assigning 1 initially
        /// leaves the XAML's image in place.
        /// </summary>
        private int dirT = 1;
        public int DirT
        {
            get { return dirT; }
            set
            {
                if (dirT != value)
                {
                    dirT = value;
                    // A positive value picks the forward arrow; zero or negative picks the
                    // backward one.
                    dirTArrow.Source = (BitmapImage)FindResource((value > 0) ? "Image_Arrow_Yellow_F" : "Image_Arrow_Yellow_B");
                }
            }
        }

        private int dirC = 1;
        public int DirC
        {
            get { return dirC; }
            set
            {
                if (value != dirC)
                {
                    dirC = value;
                    dirCArrow.Source = (BitmapImage)FindResource((value > 0) ? "Image_Arrow_Red_F" : "Image_Arrow_Red_B");
                }
            }
        }

        public int Battery
        {
            set
            {
                // The arc ends fixed at 87.5 degrees and grows backward by 0.425 degrees per unit,
                // so value 100 gives a start angle of 45.
                batteryArc.StartAngle = 87.5 - 0.425 * value;
                batteryArc.EndAngle = 87.5;
            }
        }

        public double Temperature
        {
            set
            {
                // The end is fixed at 135 degrees; value 140 gives a start angle of 50, an
                // 85-degree span.
                temperatureArc.StartAngle = 135 - 0.6071428571428571 * value;
                temperatureArc.EndAngle = 135;
            }
        }

        public int MotorVoltage
        {
            set
            {
                // Starts at 225 degrees and sweeps 0.9 degrees per unit, so value 300 fills the
                // full 270 degrees.
                motorvoltageArc.StartAngle = 360 - 135.0;
                motorvoltageArc.EndAngle = motorvoltageArc.StartAngle + 270.0 / 300 * value; ;
            }
        }

        public double Range
        {
            set
            {
                // Symmetric about 0 degrees: value 100 spans -40 to 40.
                rangeArc.StartAngle = 0 - 0.4 * value;
                rangeArc.EndAngle = 0 + 0.4 * value;
            }
        }

        public delegate void SpeedRequestedEvent(object sender, int speedT);
        public event SpeedRequestedEvent SpeedRequested;

        public delegate void DirToggleRequestedEvent(object sender);
        public event DirToggleRequestedEvent DirToggleRequested;
        /// <summary>
        /// Filled lazily by the speed-step setters and reused afterward.
        /// </summary>
        Arc[] tArcs;
        Arc[] cArcs;
        public Tachometer()
        {
            InitializeComponent();
        }

        private void ArcT_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The arc's Tag must hold the step as a numeric string; a null Tag converts to 0. The
            // display is not changed here, only the request is raised.
            int speedT = Convert.ToInt32((sender as Arc).Tag as string);

            SpeedRequested?.Invoke(this, speedT);
        }

        private void ArrowT_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only raises the event; DirT is left for the handler to set.
            DirToggleRequested?.Invoke(this);
        }
    }
}
