using System.Windows.Controls;

namespace IxveTor.Controls.Text
{
    /// <summary>
    /// The text box of the wizards' input fields; TextChanged comes with the box as its sender,
    /// so one handler can tell the fields apart by Name.
    /// </summary>
    public class LabeledTextBox : TextBox
    {
    }
}
