/*
 * Edits one selected car's motor settings in a working copy and writes them back on save. Load
 * clones the car's general, characteristics, mapping and profile settings into UserData. It then
 * spreads them into two 28-row speed-step tables (forwards and backwards) bound to data grids, and
 * into a general-settings object bound to a group box. MotorSettingsToUserData folds the edited
 * rows and fields back into UserData, and SavePending and Save both call it first, so each works
 * on the current screen state. Load must run before either of them, and Unload drops the working
 * copy. CalculateRWS fills in speeds for unmeasured steps by interpolating between measured ones.
 */
using IxveTor.Data.Car;
using IxveTor.Data.Car.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace _Elvovex_Modell__Car_System.MenuItems.Decoder
{
    using Controls = IxveTor.Controls;

    /// <summary>
    /// Interaction logic for Settings_Motor.xaml
    /// </summary>
    public partial class Settings_Motor : UserControl, ICarSettings_UI
    {
        #region Private data

        /// <summary>
        /// Working copy of the selected car's settings; each group is a clone, so edits reach the
        /// car only when Save copies them back.
        /// </summary>
        private Settings_Motor_UserData UserData { get; set; }
        /// <summary>
        /// One row per speed step 1 to 28, bound to dgForwards; row k - 1 holds step k.
        /// </summary>
        private List<Settings_Motor_SpeedStepData> Forwards { get; set; }
        /// <summary>
        /// Same layout as Forwards for the backwards direction, bound to dgBackwards.
        /// </summary>
        private List<Settings_Motor_SpeedStepData> Backwards { get; set; }
        /// <summary>
        /// Holds the non-table fields shown in gbMotorGeneral; Load fills it from UserData and
        /// MotorSettingsToUserData copies it back.
        /// </summary>
        private Settings_Motor_GeneralSettings MotorSettings { get; set; }

        #endregion Private data

        #region ICarSettings
        public bool SavePending
        {
            get
            {
                // With no selected car there is nothing to compare against, so nothing counts as
                // pending.
                if (CarSystem.Garage.SelectedCar == null)
                {
                    return false;
                }

                // Folds the screen state into UserData first, so the comparison sees unsaved
                // edits; this getter therefore writes UserData and needs Load to have run.
                MotorSettingsToUserData();

                // The non-short-circuit | runs all four Compare calls; the result is true when any
                // group differs from the car's stored settings.
                return !CarData_Settings_MotorCharacteristics.Compare(UserData.MotorCharacteristics,
                                                                      CarSystem.Garage.SelectedCar.Settings.MotorCharacteristics)
                    | !CarData_Settings_MotorMapping.Compare(UserData.MotorMapping,
                                                              CarSystem.Garage.SelectedCar.Settings.MotorMapping)
                    | !CarData_Settings_MotorProfile.Compare(UserData.MotorProfile,
                                                              CarSystem.Garage.SelectedCar.Settings.MotorProfile)
                    | !CarData_Settings_General.Compare(UserData.GeneralSettings,
                                                              CarSystem.Garage.SelectedCar.Settings.General);
            }
        }

        #endregion ICarSettings

        public Settings_Motor()
        {
            InitializeComponent();
        }

        #region ICarSettings
        /// <summary>
        /// Rebuilds every bound object and the working copy from the selected car, so a reload
        /// discards unsaved edits; a car must be selected.
        /// </summary>
        public void Load()
        {
            Forwards = new List<Settings_Motor_SpeedStepData>();
            Backwards = new List<Settings_Motor_SpeedStepData>();

            dgForwards.ItemsSource = Forwards;
            dgBackwards.ItemsSource = Backwards;

            MotorSettings = new Settings_Motor_GeneralSettings();
            gbMotorGeneral.DataContext = MotorSettings;

            CarData selectedCar = CarSystem.Garage.SelectedCar;

            // The clones leave the car's own settings untouched until Save.
            UserData = new Settings_Motor_UserData()
            {
                CarAddress = selectedCar.Address,
                MotorCharacteristics = selectedCar.Settings.MotorCharacteristics.Clone(),
                MotorMapping = selectedCar.Settings.MotorMapping.Clone(),
                MotorProfile = selectedCar.Settings.MotorProfile.Clone(),
                GeneralSettings = selectedCar.Settings.General.Clone()
            };

            Forwards.Clear();
            Backwards.Clear();
            MotorSettings.Clear();
            // MotorMapping.F and .B are read at indexes 1 to 28, while MotorProfile.F and .B are
            // read at 0 to 27; both describe step i.
            for (int i = 1; i <= 28; i++)
            {
                // Stored mapping values above 48 are clamped to 48 before indexing Voltages; for
                // example a stored 60 shows as Voltages[48].
                Forwards.Add(new Settings_Motor_SpeedStepData()
                {
                    SpeedStep = i,
                    Mapping = Settings_Motor_SpeedStepData.Voltages[UserData.MotorMapping.F[i] > 48 ? 48 : UserData.MotorMapping.F[i]],
                    MeasuredSpeed = UserData.MotorProfile.F[i - 1].Speed,
                    MeasurementValid = UserData.MotorProfile.F[i - 1].UserDefined
                });
                Backwards.Add(new Settings_Motor_SpeedStepData()
                {
                    SpeedStep = i,
                    Mapping = Settings_Motor_SpeedStepData.Voltages[UserData.MotorMapping.B[i] > 48 ? 48 : UserData.MotorMapping.B[i]],
                    MeasuredSpeed = UserData.MotorProfile.B[i - 1].Speed,
                    MeasurementValid = UserData.MotorProfile.B[i - 1].UserDefined
                });
            }

            // Copies general and characteristics fields one to one; MotorSettingsToUserData does
            // the reverse with the same pairs.
            MotorSettings.ReverseDir = UserData.GeneralSettings.ReverseDir;
            MotorSettings.BrkLightsDelta = UserData.GeneralSettings.BrakeLightThreshold;
            MotorSettings.BrkLightsDelay = UserData.GeneralSettings.BrakeLightDelay;

            MotorSettings.AccProfileF = UserData.MotorCharacteristics.AccelerationProfileF;
            MotorSettings.AccProfileB = UserData.MotorCharacteristics.AccelerationProfileB;
            MotorSettings.BrkProfileF = UserData.MotorCharacteristics.BrakingProfileF;
            MotorSettings.BrkProfileB = UserData.MotorCharacteristics.BrakingProfileB;
            MotorSettings.AccDurationF = UserData.MotorCharacteristics.AccelerationTimeF;
            MotorSettings.AccDurationB = UserData.MotorCharacteristics.AccelerationTimeB;
            MotorSettings.BrkDurationF = UserData.MotorCharacteristics.BrakingTimeF;
            MotorSettings.BrkDurationB = UserData.MotorCharacteristics.BrakingTimeB;
        }

        /// <summary>
        /// Inverse of Load: writes the general fields, the characteristics and both 28-step tables
        /// back into UserData. SavePending and Save call it before they read UserData.
        /// </summary>
        private void MotorSettingsToUserData()
        {
            UserData.GeneralSettings.ReverseDir = MotorSettings.ReverseDir;
            UserData.GeneralSettings.BrakeLightThreshold = MotorSettings.BrkLightsDelta;
            UserData.GeneralSettings.BrakeLightDelay = MotorSettings.BrkLightsDelay;

            UserData.MotorCharacteristics.AccelerationProfileF = MotorSettings.AccProfileF;
            UserData.MotorCharacteristics.AccelerationProfileB = MotorSettings.AccProfileB;
            UserData.MotorCharacteristics.BrakingProfileF = MotorSettings.BrkProfileF;
            UserData.MotorCharacteristics.BrakingProfileB = MotorSettings.BrkProfileB;
            UserData.MotorCharacteristics.AccelerationTimeF = MotorSettings.AccDurationF;
            UserData.MotorCharacteristics.AccelerationTimeB = MotorSettings.AccDurationB;
            UserData.MotorCharacteristics.BrakingTimeF = MotorSettings.BrkDurationF;
            UserData.MotorCharacteristics.BrakingTimeB = MotorSettings.BrkDurationB;

            for (int i = 1; i <= 28; i++)
            {
                // The shown voltage is turned back into its index in Voltages; Array.IndexOf gives
                // -1 for a value not in the array. A value clamped on load comes back as 48, so a
                // stored 60 is written as 48.
                UserData.MotorMapping.F[i] = Array.IndexOf(Settings_Motor_SpeedStepData.Voltages, Forwards[i - 1].Mapping);
                UserData.MotorMapping.B[i] = Array.IndexOf(Settings_Motor_SpeedStepData.Voltages, Backwards[i - 1].Mapping);

                // MeasuredSpeed and MeasurementValid go back as shown, including speeds filled in
                // by CalculateRWS.
                UserData.MotorProfile.F[i - 1].Speed = Forwards[i - 1].MeasuredSpeed;
                UserData.MotorProfile.F[i - 1].UserDefined = Forwards[i - 1].MeasurementValid;

                UserData.MotorProfile.B[i - 1].Speed = Backwards[i - 1].MeasuredSpeed;
                UserData.MotorProfile.B[i - 1].UserDefined = Backwards[i - 1].MeasurementValid;
            }
        }

        /// <summary>
        /// Hands fresh clones to the selected car, so later edits to UserData do not reach it, then
        /// saves the four groups in the order general, characteristics, mapping, profile.
        /// </summary>
        public void Save()
        {
            MotorSettingsToUserData();

            CarSystem.Garage.SelectedCar.Settings.General = UserData.GeneralSettings.Clone();
            CarSystem.Garage.SelectedCar.Settings.MotorCharacteristics = UserData.MotorCharacteristics.Clone();
            CarSystem.Garage.SelectedCar.Settings.MotorProfile = UserData.MotorProfile.Clone();
            CarSystem.Garage.SelectedCar.Settings.MotorMapping = UserData.MotorMapping.Clone();
            CarSystem.Garage.SaveCarSettings(CarSettings.General);
            CarSystem.Garage.SaveCarSettings(CarSettings.MotorCharacteristics);
            CarSystem.Garage.SaveCarSettings(CarSettings.MotorMapping);
            CarSystem.Garage.SaveCarSettings(CarSettings.MotorProfile);
        }

        /// <summary>
        /// Drops the working copy; SavePending and Save need another Load after this, since both
        /// dereference UserData.
        /// </summary>
        public void Unload()
        {
            UserData = null;
        }

        /// <summary>
        /// No field is checked; every state is accepted.
        /// </summary>
        public bool Verify()
        {
            return true;
        }

        #endregion ICarSettings

        #region Control Events

        /// <summary>
        /// Both buttons share CalculateRWS, which overwrites the MeasuredSpeed of every row in the
        /// chosen table.
        /// </summary>
        private void CalcF_Click(object sender, RoutedEventArgs e)
        {
            CalculateRWS(Forwards);
        }

        private void CalcB_Click(object sender, RoutedEventArgs e)
        {
            CalculateRWS(Backwards);
        }

        /// <summary>
        /// Builds a speed curve over steps 0 to 28 from the rows marked MeasurementValid and writes
        /// it back into all 28 rows. controlPoints starts at (0, 0) and grows so that
        /// controlPoints[k].X equals k, which lets the final loop read step i at index i.
        /// </summary>
        private void CalculateRWS(List<Settings_Motor_SpeedStepData> data)
        {
            List<Point> controlPoints = new List<Point>();
            controlPoints.Add(new Point(0, 0));

            for (int i = 0; i < 28; i++)
            {
                if (data[i].MeasurementValid)
                {
                    // Fills the gap from the last control point to this measurement with one
                    // evenly spaced point per skipped step. Example: last point (0, 0) and a valid
                    // speed of 40 at step 4 (i = 3) give pointNum = 3 - 0 = 3, so (1, 10), (2, 20)
                    // and (3, 30) are added before (4, 40). Adjacent measured steps give pointNum
                    // 0 and add nothing.
                    controlPoints.AddRange(InterpolatePoints(controlPoints.Last(),
                                                            new Point(i + 1, (double)data[i].MeasuredSpeed),
                                                            (int)(i - controlPoints.Last().X)));
                    controlPoints.Add(new Point(i + 1, (double)data[i].MeasuredSpeed));
                }
            }

            // No measurement sits at step 28, so the curve is extended up to step 28.
            if (controlPoints.Last().X != 28)
            {
                double max = 0;
                int pointNum = 0;
                // Count > 1 means at least one measurement exists; the line through the last two
                // points is extended to x = 28. Example: (3, 30) and (4, 40) give m = 10, c = 0,
                // max = 280, and pointNum = 27 - 4 = 23 points for steps 5 to 27.
                if (controlPoints.Count > 1)
                {
                    Point a = new Point(controlPoints[controlPoints.Count - 2].X, controlPoints[controlPoints.Count - 2].Y);
                    Point b = new Point(controlPoints[controlPoints.Count - 1].X, controlPoints[controlPoints.Count - 1].Y);

                    double m = (b.Y - a.Y) / (b.X - a.X);
                    double c = b.Y - m * b.X;

                    max = m * 28 + c;
                    pointNum = (int)(27 - controlPoints.Last().X);
                }
                else
                {
                    // With no measurement at all, the curve is the straight line from (0, 0) to
                    // (28, 28), so step k gets speed k.
                    max = 28;
                    pointNum = 27;
                }

                controlPoints.AddRange(InterpolatePoints(controlPoints.Last(), new Point(28, max), pointNum));
                controlPoints.Add(new Point(28, max));
            }

            for (int i = 1; i <= 28; i++)
            {
                // The int cast truncates toward zero, so an interpolated 13.7 becomes 13.
                data[i - 1].MeasuredSpeed = (int)controlPoints[i].Y;
            }
        }

        /// <summary>
        /// Returns pointNum points evenly spaced strictly between a and b, leaving out both ends;
        /// each step is delta / (pointNum + 1). Example: a = (2, 20), b = (5, 50) and pointNum = 2
        /// give steps of (1, 10), so (3, 30) and (4, 40). A pointNum of 0 or less returns an empty
        /// list.
        /// </summary>
        private List<Point> InterpolatePoints(Point a, Point b, int pointNum)
        {
            double deltaX = b.X - a.X;
            double deltaY = b.Y - a.Y;

            double stepX = deltaX / (pointNum + 1);
            double stepY = deltaY / (pointNum + 1);

            List<Point> points = new List<Point>();

            for (int i = 1; i <= pointNum; i++)
            {
                points.Add(new Point(a.X + stepX * i, a.Y + stepY * i));
            }

            return points;
        }

        /// <summary>
        /// Clears the row selection as soon as cells are selected, so neither grid keeps a selected
        /// row.
        /// </summary>
        private void DataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            DataGrid dg;
            if ((dg = sender as DataGrid) != null)
            {
                dg.SelectedIndex = -1;
            }
        }

        #endregion Control Events

        #region Control Enums
        private enum Characteristics
        {
            AccelerationF = 0,
            BrakingF = 1,
            AccelerationB = 2,
            BrakingB = 3
        };
        #endregion Control Enums
    }

    /// <summary>
    /// Two plot layouts that differ only in the Y axis and in ShowFill; both X axes run from 0 to
    /// 120 with a major interval of 20.
    /// </summary>
    public static class Dashboard_PlotConfigurations
    {
        /// <summary>
        /// The Y axis runs from 0 to 56 with a major interval of 8, giving eight major tick values;
        /// the eight LabelText entries are those values minus 28 (0 as -28, 32 as +4), so the axis
        /// reads as a signed range centred on 28.
        /// </summary>
        public static Controls.XYPlot.PlotConfig Speed = new Controls.XYPlot.PlotConfig()
        {
            Line = new Controls.XYPlot.PlotConfig_Line()
            {
                Thickness = 2,
                Color = Brushes.Lime
            },

            Point = new Controls.XYPlot.PlotConfig_Point()
            {
                Diameter = 0,
                IdleColor = Brushes.Lime,
                HoverColor = Brushes.Lime,
                SelectionColor = Brushes.Lime,
                BorderColor = Brushes.Gray,
                BorderThickness = 0,
                Cursor = Cursors.None,
                MoveX = false,
                MoveY = false
            },

            XAxis = new Controls.XYPlot.PlotConfig_Axis()
            {
                Min = 0,
                Max = 120,
                MajorInterval = 20,
                MinorInterval = 10,
                MajorTickLength = 0,
                MajorTickThickness = 0.5,
                MajorTickColor = new SolidColorBrush(Color.FromArgb(179, 144, 144, 144)),
                MinorTickLength = 0,
                MinorTickThickness = 0.25,
                MinorTickColor = new SolidColorBrush(Color.FromArgb(179, 96, 96, 96)),
                MajorGuideThickness = 0.5,
                MajorGuideColor = new SolidColorBrush(Color.FromArgb(179, 144, 144, 144)),
                MinorGuideThickness = 0.25,
                MinorGuideColor = new SolidColorBrush(Color.FromArgb(179, 96, 96, 96)),
                LabelFontSize = 14,
                LabelFontFamily = new FontFamily(new Uri("pack://application:,,,/"), "./Fonts/#Audi Type Screen"),
                LabelColor = Brushes.White,
                XLabelTickOffset = 0,
                YLabelTickOffset = 0,
                LabelText = null,
                DualLabels = true
            },

            YAxis = new Controls.XYPlot.PlotConfig_Axis()
            {
                Min = 0,
                Max = 56,
                MajorInterval = 8,
                MinorInterval = 4,
                MajorTickLength = 0,
                MajorTickThickness = 0.5,
                MajorTickColor = new SolidColorBrush(Color.FromArgb(179, 255, 255, 255)),
                MinorTickLength = 0,
                MinorTickThickness = 0.25,
                MinorTickColor = new SolidColorBrush(Color.FromArgb(179, 255, 255, 255)),
                MajorGuideThickness = 0.5,
                MajorGuideColor = new SolidColorBrush(Color.FromArgb(179, 255, 255, 255)),
                MinorGuideThickness = 0.25,
                MinorGuideColor = new SolidColorBrush(Color.FromArgb(179, 255, 255, 255)),
                LabelFontSize = 11,
                LabelFontFamily = new FontFamily(new Uri("pack://application:,,,/"), "./Fonts/#Audi Type Screen"),
                LabelColor = Brushes.White,
                XLabelTickOffset = 5,
                YLabelTickOffset = 10,
                LabelText = new string[] { "-28", "-20", "-12", "-4", "+4", "+12", "+20", "+28" },
                DualLabels = false
            },

            GraphBorderThickness = 2,
            GraphBorderColor = new SolidColorBrush(Color.FromArgb(179, 144, 144, 144)),

            PlotBorderThickness = 0,
            PlotBorderColor = new SolidColorBrush(Color.FromArgb(179, 96, 96, 96)),

            PlotBackground = null,

            GraphMargin = new Thickness(35, 0, 0, 0),

            ShowPoints = true,
            ShowLine = true,
            ShowFill = false
        };

        /// <summary>
        /// Same as Speed except for ShowFill being on and the Y axis: 0 to 100 with a major
        /// interval of 25, whose five tick values match the five percentage labels.
        /// </summary>
        public static Controls.XYPlot.PlotConfig Voltage = new Controls.XYPlot.PlotConfig()
        {
            Line = new Controls.XYPlot.PlotConfig_Line()
            {
                Thickness = 2,
                Color = Brushes.Lime
            },

            Point = new Controls.XYPlot.PlotConfig_Point()
            {
                Diameter = 0,
                IdleColor = Brushes.Lime,
                HoverColor = Brushes.Lime,
                SelectionColor = Brushes.Lime,
                BorderColor = Brushes.Gray,
                BorderThickness = 0,
                Cursor = Cursors.None,
                MoveX = false,
                MoveY = false
            },

            XAxis = new Controls.XYPlot.PlotConfig_Axis()
            {
                Min = 0,
                Max = 120,
                MajorInterval = 20,
                MinorInterval = 10,
                MajorTickLength = 0,
                MajorTickThickness = 0.5,
                MajorTickColor = new SolidColorBrush(Color.FromArgb(179, 144, 144, 144)),
                MinorTickLength = 0,
                MinorTickThickness = 0.25,
                MinorTickColor = new SolidColorBrush(Color.FromArgb(179, 96, 96, 96)),
                MajorGuideThickness = 0.5,
                MajorGuideColor = new SolidColorBrush(Color.FromArgb(179, 144, 144, 144)),
                MinorGuideThickness = 0.25,
                MinorGuideColor = new SolidColorBrush(Color.FromArgb(179, 96, 96, 96)),
                LabelFontSize = 14,
                LabelFontFamily = new FontFamily(new Uri("pack://application:,,,/"), "./Fonts/#Audi Type Screen"),
                LabelColor = Brushes.White,
                XLabelTickOffset = 0,
                YLabelTickOffset = 0,
                LabelText = null,
                DualLabels = true
            },

            YAxis = new Controls.XYPlot.PlotConfig_Axis()
            {
                Min = 0,
                Max = 100,
                MajorInterval = 25,
                MinorInterval = 12.5,
                MajorTickLength = 0,
                MajorTickThickness = 0.5,
                MajorTickColor = new SolidColorBrush(Color.FromArgb(179, 255, 255, 255)),
                MinorTickLength = 0,
                MinorTickThickness = 0.25,
                MinorTickColor = new SolidColorBrush(Color.FromArgb(179, 255, 255, 255)),
                MajorGuideThickness = 0.5,
                MajorGuideColor = new SolidColorBrush(Color.FromArgb(179, 255, 255, 255)),
                MinorGuideThickness = 0.25,
                MinorGuideColor = new SolidColorBrush(Color.FromArgb(179, 255, 255, 255)),
                LabelFontSize = 11,
                LabelFontFamily = new FontFamily(new Uri("pack://application:,,,/"), "./Fonts/#Audi Type Screen"),
                LabelColor = Brushes.White,
                XLabelTickOffset = 5,
                YLabelTickOffset = 10,
                LabelText = new string[] { "0%", "25%", "50%", "75%", "100%" },
                DualLabels = false
            },

            GraphBorderThickness = 2,
            GraphBorderColor = new SolidColorBrush(Color.FromArgb(179, 144, 144, 144)),

            PlotBorderThickness = 0,
            PlotBorderColor = new SolidColorBrush(Color.FromArgb(179, 96, 96, 96)),

            PlotBackground = null,

            GraphMargin = new Thickness(35, 0, 0, 0),

            ShowPoints = true,
            ShowLine = true,
            ShowFill = true
        };
    }
}
