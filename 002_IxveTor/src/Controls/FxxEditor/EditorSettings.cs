using System.Windows.Media;

namespace IxveTor.Controls.FxxEditor
{
    /// <summary>
    /// Every brush is null until assigned. No defaults are supplied here.
    /// </summary>
    public class EditorSettings
    {
        /// <summary>
        /// Selection Brush
        /// </summary>
        /// <value>
        /// The state selection brush.
        /// </value>
        public Brush StateSelectionBrush { set; get; }

        /// <summary>
        /// Highlight Brush
        /// </summary>
        /// <value>
        /// The state highlight brush.
        /// </value>
        public Brush StateHighlightBrush { set; get; }

        /// <summary>
        /// Line Brush
        /// </summary>
        /// <value>
        /// The line brush.
        /// </value>
        public Brush LineBrush { set; get; }
    }
}
