using System.Windows.Controls.Primitives;

namespace IxveTor.Controls.Buttons
{
    /// <summary>
    /// A toggle button of the icon button family; its users read and set only IsChecked.
    /// </summary>
    public class IconToggleButton : ToggleButton
    {
    }
}
