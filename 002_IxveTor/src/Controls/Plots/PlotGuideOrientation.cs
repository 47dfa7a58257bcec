/*
 * Direction of a plot guide line: horizontal or vertical.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxveTor.Controls.Plots
{
    public enum PlotGuideOrientation
    {
        Horizontal,
        Vertical
    }
}
