/*
 * Plot layout parts: a name, labels and axis entry for each of four suffixes, plus Center.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxveTor.Controls.Plots
{
    public enum PlotComponent
    {
        Name_YL,
        Name_YR,
        Name_XT,
        Name_XB,
        Labels_YL,
        Labels_YR,
        Labels_XT,
        Labels_XB,
        Axis_YL,
        Axis_YR,
        Axis_XT,
        Axis_XB,
        Center,
    }
}
