using System.Windows.Controls;

namespace IxveTor.Controls.Buttons
{
    /// <summary>
    /// A menu entry button.
    /// </summary>
    public class MenuButton : Button
    {
        /// <summary>
        /// Set in XAML; the menu's click handler casts it to the action the button stands for.
        /// </summary>
        public int ID { get; set; }
    }
}
