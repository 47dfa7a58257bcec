/*
 * A plot frame that adds nothing beyond what PlotFrame provides.
 */
namespace IxveTor.Controls.Plots
{
    public class ModularPlot : PlotFrame
    {
        public ModularPlot()
        {
        }
    }
}
