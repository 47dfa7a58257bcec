/*
 * Holds every setting a plot needs, split into section objects for axes, layout, appearance,
 * scaling, behaviour and point tooltips, which PlotConfig creates and owns.
 * PlotConfig_Scaling.Calculate turns the ranges and intervals into tick offset lists, which
 * PlotAxisLabels then pairs with the label arrays held by each axis. Each section has a Clone
 * method that copies its values and makes new arrays, lists and dictionaries. Brushes and
 * FontFamily are still shared by reference with the source. PlotConfig.Clone combines these, and
 * the copy gets no canvas.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace IxveTor.Controls.Plots
{
    //PlotConfig_Axis-------------------------------------------
    public class PlotConfig_Axis
    {
        //СВОЙСТВА--------------------------------------------
        public string Name { set; get; } = "";

        /// <summary>
        /// Labels are used only when their count equals the number of ticks at the same level. The
        /// first Y label lands on the last tick.
        /// </summary>
        public string[] MajorLabels { set; get; }
        public string[] MinorLabels { set; get; }

        //МЕТОДЫ----------------------------------------------
        public PlotConfig_Axis Clone()
        {
            // A null array stays null. Array.Clone is shallow, but strings are immutable, so the
            // copy is independent.
            string[] majorLabels = null;
            if (MajorLabels != null) majorLabels = (string[])MajorLabels.Clone();
            string[] minorLabels = null;
            if (MinorLabels != null) minorLabels = (string[])MinorLabels.Clone();

            return new PlotConfig_Axis
            {
                Name = this.Name,
                MajorLabels = majorLabels,
                MinorLabels = minorLabels
            };
        } //Clone()
    } //PlotConfig_Axis

    //PlotConfig_Axes-------------------------------------------
    public class PlotConfig_Axes
    {
        //СВОЙСТВА--------------------------------------------
        public PlotConfig_Axis Left { set; get; }
        public PlotConfig_Axis Top { set; get; }
        public PlotConfig_Axis Right { set; get; }
        public PlotConfig_Axis Bottom { set; get; }

        //МЕТОДЫ----------------------------------------------
        public PlotConfig_Axes Clone()
        {
            // Each missing side stays null in the copy. PlotAxisLabels draws nothing for a null
            // side.
            PlotConfig_Axis left = null;
            if (Left != null) left = Left.Clone();

            PlotConfig_Axis top = null;
            if (Top != null) top = Top.Clone();

            PlotConfig_Axis right = null;
            if (Right != null) right = Right.Clone();

            PlotConfig_Axis bottom = null;
            if (Bottom != null) bottom = Bottom.Clone();

            return new PlotConfig_Axes
            {
                Left    = left,
                Top     = top,
                Right   = right,
                Bottom  = bottom
            };
        } //Clone()
    } //PlotConfig_Axes

    //PlotConfig_Layout-----------------------------------------
    public class PlotConfig_Layout
    {
        //СВОЙСТВА--------------------------------------------
        public Size PlotSize { set; get; } = new Size(0, 0);

        public double AxisSize { set; get; } = 5.0;
        public double LabelSize { set; get; } = 20;
        /// <summary>
        /// These have no initializer, so they are 0 until set. PlotAxisLabels uses them as the
        /// width of every label on that axis.
        /// </summary>
        public double XLabelTextSize { set; get; }
        public double YLabelTextSize { set; get; }

        public double NameSize { set; get; }
        public double XNameTextSize { set; get; } = 15;
        public double YNameTextSize { set; get; } = 15;

        /// <summary>
        /// This is computed on every read, so it follows changes to its parts and is not copied by
        /// Clone. With the defaults it is (5 + 20 + 0 + 2) × 2 = 54.
        /// </summary>
        public double Offset { get { return (AxisSize + LabelSize + NameSize + BorderThickness) * 2; } }
    
        public double BorderThickness { set; get; } = 2.0;
        public double AxisThickness { set; get; } = 1.0;
        public double MajorGuideThickness { set; get; } = 0.5;
        public double MinorGuideThickness { set; get; } = 0.25;
        public double MajorTickThickness { set; get; } = 0.5;
        public double MinorTickThickness { set; get; } = 0.25;

        public double MajorTickLength { set; get; } = 5.0;
        public double MinorTickLength { set; get; } = 2.5;
    
        //МЕТОДЫ----------------------------------------------
        public PlotConfig_Layout Clone()
        {
            PlotConfig_Layout result = new PlotConfig_Layout();

            // Size is a struct, so the copy shares nothing with the source.
            result.PlotSize = new Size(this.PlotSize.Width, this.PlotSize.Height);
            result.AxisSize = this.AxisSize;
            result.XLabelTextSize = this.XLabelTextSize;
            result.YLabelTextSize = this.YLabelTextSize;
            result.LabelSize = this.LabelSize;
            result.XNameTextSize = this.XNameTextSize;
            result.YNameTextSize = this.YNameTextSize;
            result.NameSize = this.NameSize;
            result.BorderThickness = this.BorderThickness;
            result.AxisThickness = this.AxisThickness;
            result.MajorGuideThickness = this.MajorGuideThickness;
            result.MinorGuideThickness = this.MinorGuideThickness;
            result.MajorTickThickness = this.MajorTickThickness;
            result.MinorTickThickness = this.MinorTickThickness;
            result.MajorTickLength = this.MajorTickLength;
            result.MinorTickLength = this.MinorTickLength;

            return result;
        } //Clone()
    } //PlotConfig_Layout

    //PlotConfig_Appearance-------------------------------------
    public class PlotConfig_Appearance
    {
        //СВОЙСТВА--------------------------------------------
        public Brush BorderBrush { set; get; } = Brushes.Gray;
        public Brush AxisBrush { set; get; } = Brushes.Gray;

        public Brush MajorTickBrush { set; get; } = Brushes.White;
        public Brush MinorTickBrush { set; get; } = Brushes.White;

        public Brush MajorGuideBrush { set; get; } = Brushes.White;
        public Brush MinorGuideBrush { set; get; } = Brushes.White;

        public Brush PointIdleBrush { set; get; } = Brushes.Lime;
        public Brush PointHoverBrush { set; get; } = Brushes.Orange;
        public Brush PointHighlightBrush { set; get; } = Brushes.Red;

        public double PointDiameter { set; get; } = 10;

        public double MajorLabelFontSize { set; get; } = 12;
        public double MinorLabelFontSize { set; get; } = 10;

        /// <summary>
        /// The font is resolved relative to the application's pack base URI. The same instance is
        /// passed on by Clone.
        /// </summary>
        public FontFamily LabelFontFamily { set; get; } = new FontFamily(new System.Uri("pack://application:,,,/"),"./Resources/Fonts/#Audi Type Screen");

        public Brush LineBrush { set; get; } = Brushes.Lime;
        public double LineThickness { set; get; } = 2.5;
        
        //МЕТОДЫ----------------------------------------------
        public PlotConfig_Appearance Clone()
        {
            // Brushes and the font family are copied by reference, so the clone and the source
            // point to the same objects.
            return new PlotConfig_Appearance
            {
                BorderBrush = this.BorderBrush,
                AxisBrush = this.AxisBrush,
                MajorTickBrush = this.MajorTickBrush,
                MinorTickBrush = this.MinorTickBrush,
                MajorGuideBrush = this.MajorGuideBrush,
                MinorGuideBrush = this.MinorGuideBrush,
                PointIdleBrush = this.PointIdleBrush,
                PointHoverBrush = this.PointHoverBrush,
                PointHighlightBrush = this.PointHighlightBrush,
                PointDiameter = this.PointDiameter,

                MajorLabelFontSize = this.MajorLabelFontSize,
                MinorLabelFontSize = this.MinorLabelFontSize,

                LabelFontFamily = this.LabelFontFamily,

                LineBrush = this.LineBrush,
                LineThickness = this.LineThickness
            };
        } //Clone()
    } //PlotConfig_Appearance

    //PlotConfig_Scaling----------------------------------------
    public class PlotConfig_Scaling
    {
        //СВОЙСТВА--------------------------------------------
        public double XMin { set; get; }
        /// <summary>
        /// By default X runs from 0 to 28 and Y from 0 to 48.
        /// </summary>
        public double XMax { set; get; } = 28;
        /// <summary>
        /// XRange is derived rather than stored, and is negative when XMax is below XMin.
        /// </summary>
        public double XRange { get { return this.XMax - this.XMin; } }

        public double YMin { set; get; }
        public double YMax { set; get; } = 48;
        public double YRange { get { return this.YMax - this.YMin; } }

        public double XMajorInterval { set; get; } = 4;
        public double XMinorInterval { set; get; } = 2;
        public double YMajorInterval { set; get; } = 8;
        public double YMinorInterval { set; get; } = 4;

        /// <summary>
        /// Tick values are offsets from the minimum, not absolute values. With XMin 10 and XMax 38,
        /// the major ticks are still 0, 4 … 28.
        /// </summary>
        public List<double> XMajorTicks { set; get; } = null;   //Вычисляется автоматически
        public List<double> XMinorTicks { set; get; } = null;   //Вычисляется автоматически
        public List<double> YMajorTicks { set; get; } = null;   //Вычисляется автоматически
        public List<double> YMinorTicks { set; get; } = null;   //Вычисляется автоматически

        //МЕТОДЫ----------------------------------------------
        public PlotConfig_Scaling Clone()
        {
            List<double> xMajorSnap = null;
            // New lists are made, so adding or removing ticks in one config does not affect the
            // other.
            if (this.XMajorTicks != null) { xMajorSnap = new List<double>(this.XMajorTicks); }

            List<double> xMinorSnap = null;
            if (this.XMinorTicks != null) { xMinorSnap = new List<double>(this.XMinorTicks); }

            List<double> yMajorSnap = null;
            if (this.YMajorTicks != null) { yMajorSnap = new List<double>(this.YMajorTicks); }

            List<double> yMinorSnap = null;
            if (this.YMinorTicks != null) { yMinorSnap = new List<double>(this.YMinorTicks); }

            return new PlotConfig_Scaling
            {
                XMin = this.XMin,
                XMax = this.XMax,

                YMin = this.YMin,
                YMax = this.YMax,

                XMajorInterval = this.XMajorInterval,
                XMinorInterval = this.XMinorInterval,
                YMajorInterval = this.YMajorInterval,
                YMinorInterval = this.YMinorInterval,

                XMajorTicks = xMajorSnap,
                XMinorTicks = xMinorSnap,
                YMajorTicks = yMajorSnap,
                YMinorTicks = yMinorSnap
            };
        } //Clone()

        /// <summary>
        /// Each list is rebuilt only when its interval is positive. A zero or negative interval
        /// leaves that list as it was, null or from an earlier call. With a negative range, for
        /// example XMin 5 and XMax 1, the count falls to 1 and the ticks are 0 and −4.
        /// </summary>
        public void Calculate()
        {
            if (XMajorInterval > 0)
            {
                XMajorTicks = new List<double>();

                // The count is truncated, then the step is stretched so the last tick lands
                // exactly on the range end. With XRange 28 and interval 4 the count is 7, giving 8
                // ticks 0, 4 … 28. With interval 5 the count is 5, the step is 5.6 and the ticks
                // are 0, 5.6 … 28. A range below the interval still gets one step, its two ends.
                int intervalCount = System.Math.Max(1, (int)(XRange / XMajorInterval));
                double trueInterval = XRange / intervalCount;

                for (int i = 0; i < intervalCount + 1; i++)
                {
                    XMajorTicks.Add(trueInterval * i);
                }
            }

            if (XMinorInterval > 0)
            {
                XMinorTicks = new List<double>();

                // With the default range of 28 and a minor interval of 2, the count is 14, giving
                // 15 ticks 0, 2 … 28. Major and minor ticks are separate lists, so shared
                // positions appear in both.
                int intervalCount = System.Math.Max(1, (int)(XRange / XMinorInterval));
                double trueInterval = XRange / intervalCount;

                for (int i = 0; i < intervalCount + 1; i++)
                {
                    XMinorTicks.Add(trueInterval * i);
                }
            }


            if (YMajorInterval > 0)
            {
                YMajorTicks = new List<double>();

                // With the defaults YRange 48 and interval 8, the count is 6, giving 7 ticks 0, 8
                // … 48. The minor interval of 4 gives 12 steps and 13 ticks.
                int intervalCount = System.Math.Max(1, (int)(YRange / YMajorInterval));
                double trueInterval = YRange / intervalCount;

                for (int i = 0; i < intervalCount + 1; i++)
                {
                    YMajorTicks.Add(trueInterval * i);
                }
            }


            if (YMinorInterval > 0)
            {
                YMinorTicks = new List<double>();

                int intervalCount = System.Math.Max(1, (int)(YRange / YMinorInterval));
                double trueInterval = YRange / intervalCount;

                for (int i = 0; i < intervalCount + 1; i++)
                {
                    YMinorTicks.Add(trueInterval * i);
                }
            }
        } //Calculate()
    } //PlotConfig_Scaling

    //PlotConfig_Behaviour--------------------------------------------
    public class PlotConfig_Behaviour
    {
        //PROPERTIES------------------------------------------
        public bool AllowPointMove { set; get; } = true;

        public bool XMove { set; get; } = true;
        public bool YMove { set; get; } = true;

        public bool XMajorSnap { set; get; } = true;
        public bool YMajorSnap { set; get; } = true;

        public bool XMinorSnap { set; get; } = true;
        public bool YMinorSnap { set; get; } = true;

        //MЕТОДЫ----------------------------------------------
        public PlotConfig_Behaviour Clone()
        {
            return new PlotConfig_Behaviour
            {
                AllowPointMove = this.AllowPointMove,
                XMove = this.XMove,
                YMove = this.YMove,
                XMajorSnap = this.XMajorSnap,
                YMajorSnap = this.YMajorSnap,
                XMinorSnap = this.XMinorSnap,
                YMinorSnap = this.YMinorSnap
            };
        } //Clone()
    } //PlotConfig_Behaviour

    //PlotConfig_PointToolTip-----------------------------------
    public class PlotConfig_PointToolTip
    {
        //PROPERTIES------------------------------------------
        public Dictionary<int, string> X { set; get; }
        public Dictionary<int, string> Y { set; get; }

        //MЕТОДЫ----------------------------------------------
        public PlotConfig_PointToolTip Clone()
        {
            // New dictionaries copy the entries, with int keys and immutable strings, so the copy
            // is independent. A null dictionary stays null.
            return new PlotConfig_PointToolTip
            {
                X = this.X == null ? null : new Dictionary<int, string>(this.X),
                Y = this.Y == null ? null : new Dictionary<int, string>(this.Y)
            };
        }
    }

    //PlotConfig------------------------------------------------
    public class PlotConfig
    {

        //СВОЙСТВА--------------------------------------------
        public Canvas PlotCanvas { set; get; }

        public PlotConfig_Axes Axes { set; get; }
        public PlotConfig_Layout Layout { set; get; }
        public PlotConfig_Appearance Appearance { set; get; }
        public PlotConfig_Scaling Scaling { set; get; }
        /// <summary>
        /// Bahaviour holds the behaviour section under that name.
        /// </summary>
        public PlotConfig_Behaviour Bahaviour { set; get; }
        public PlotConfig_PointToolTip PointToolTip { set; get; }

        //КОНСТРУКТОРЫ----------------------------------------
        public PlotConfig()
        {
            // Every section is created here, so Clone can call each section's Clone without null
            // checks. The four axis sides still start null.
            Axes = new PlotConfig_Axes();
            Layout = new PlotConfig_Layout();
            Appearance = new PlotConfig_Appearance();
            Scaling = new PlotConfig_Scaling();
            Bahaviour = new PlotConfig_Behaviour();
            PointToolTip = new PlotConfig_PointToolTip();
        } //PlotConfig()

        //МЕТОДЫ----------------------------------------------
        public PlotConfig Clone()
        {
            // The clone has no canvas, and each section is copied through its own Clone, so the
            // copy must be attached to a canvas separately.
            return new PlotConfig
            {
                PlotCanvas = null,

                Axes = this.Axes.Clone(),
                Layout = this.Layout.Clone(),
                Appearance = this.Appearance.Clone(),
                Scaling = this.Scaling.Clone(),
                Bahaviour = this.Bahaviour.Clone(),
                PointToolTip = this.PointToolTip.Clone()
            };
        } //Clone()
    } //PlotConfig
} //Namespace
