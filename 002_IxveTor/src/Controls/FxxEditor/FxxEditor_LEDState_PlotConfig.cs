/*
 * Defines the visual settings for an XY plot through a single ready-made PlotConfig. It draws a
 * lime line and lime points, and a selected point turns red. Points cannot be moved along either
 * axis and show no tooltip. Both axes run from 0 to 1 with major guides but no tick marks or
 * labels. Guides and the border are faint grey, and they sit over a dark, partly transparent
 * background.
 */
using IxveTor.Controls.XYPlot;
using System.Windows;
using System.Windows.Media;


namespace IxveTor.Controls.FxxEditor
{
    /// <summary>
    /// Holds one PlotConfig in a public mutable field, so each instance of this class builds its
    /// own PlotConfig object. Callers may change any setting on it before handing it to a plot.
    /// </summary>
    public class FxxEditor_LEDState_PlotConfig
    {
        /// <summary>
        /// The axes span 0 to 1 with MajorInterval 0.25, so each axis gets major guides at 0, 0.25,
        /// 0.5, 0.75 and 1. Every tick length, thickness and label setting is zero or null. Guide
        /// and border colours use alpha 40 of 255, which is about 16% opacity. The background uses
        /// alpha 179, about 70%. GraphMargin takes left, top, right and bottom in that order, so it
        /// pads only the top and bottom by 1.
        /// </summary>
        public PlotConfig Standard = new PlotConfig()
        {
            Line = new PlotConfig_Line()
            {
                Thickness = 2.5,
                Color = Brushes.Lime,
            },

            Point = new PlotConfig_Point()
            {
                Diameter = 5,
                IdleColor = Brushes.Lime,
                HoverColor = Brushes.Lime,
                SelectionColor = Brushes.Red,
                BorderColor = Brushes.Gray,
                BorderThickness = 1,
                Cursor = System.Windows.Input.Cursors.None,
                MoveX = false,
                MoveY = false,
                ShowToolTip = false
            },

            XAxis = new PlotConfig_Axis()
            {
                Min = 0,
                Max = 1,
                MajorInterval = 0.25,
                MinorInterval = 0,
                MajorTickLength = 0,
                MajorTickThickness = 0,
                MajorTickColor = null,
                MinorTickLength = 0,
                MinorTickThickness = 0,
                MinorTickColor = null,
                MajorGuideThickness = 1,
                MajorGuideColor = new SolidColorBrush(new Color() { A = 40, R = 144, G = 144, B = 144 }),
                MinorGuideThickness = 0.5,
                MinorGuideColor = new SolidColorBrush(new Color() { A = 40, R = 96, G = 96, B = 96 }),
                LabelFontSize = 0,
                LabelFontFamily = null,
                LabelColor = null,
                XLabelTickOffset = 0,
                YLabelTickOffset = 0,
                LabelText = null
            },

            YAxis = new PlotConfig_Axis()
            {
                Min = 0,
                Max = 1,
                MajorInterval = 0.25,
                MinorInterval = 0,
                MajorTickLength = 0,
                MajorTickThickness = 0,
                MajorTickColor = null,
                MinorTickLength = 0,
                MinorTickThickness = 0,
                MinorTickColor = null,
                MajorGuideThickness = 1,
                MajorGuideColor = new SolidColorBrush(new Color() { A = 40, R = 144, G = 144, B = 144 }),
                MinorGuideThickness = 0.5,
                MinorGuideColor = new SolidColorBrush(new Color() { A = 40, R = 96, G = 96, B = 96 }),
                LabelFontSize = 0,
                LabelFontFamily = null,
                LabelColor = null,
                XLabelTickOffset = 0,
                YLabelTickOffset = 0,
                LabelText = null
            },

            GraphBorderThickness = 1.5,
            GraphBorderColor = new SolidColorBrush(new Color() { A = 40, R = 144, G = 144, B = 144 }),
            PlotBorderThickness = 0,
            PlotBorderColor = null,
            PlotBackground = new SolidColorBrush(new Color() { A = 179, R = 48, G = 48, B = 48 }),
            GraphMargin = new Thickness(0, 1, 0, 1),

            ShowPoints = true,
            ShowLine = true
        };
    }
}
