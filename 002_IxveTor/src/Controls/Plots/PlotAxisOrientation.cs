/*
 * Which side of a plot an axis is drawn on.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxveTor.Controls.Plots
{
    public enum PlotAxisOrientation
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
