using MahApps.Metro;
using System.Runtime.CompilerServices;
using System.Windows;

namespace IxveTor.Controls.Dialogs
{
    /// <summary>
    /// Position of a dialog button.
    /// </summary>
    public enum ControlButton
    {
        Left,
        Center,
        Right
    }
}
