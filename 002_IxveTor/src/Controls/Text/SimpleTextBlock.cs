using System.Windows.Controls;

namespace IxveTor.Controls.Text
{
    /// <summary>
    /// The text block the controls and wizards show their plain texts in.
    /// </summary>
    public class SimpleTextBlock : TextBlock
    {
    }
}
