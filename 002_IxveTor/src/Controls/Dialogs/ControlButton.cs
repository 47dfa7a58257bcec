/*
 * Three dialog button positions. Each caption name is an alias for its position, so OK and Retry
 * both mean Right.
 */
using MahApps.Metro;
using System.Runtime.CompilerServices;
using System.Windows;

namespace IxveTor.Controls.Dialogs
{
    public enum ControlButton
    {
        Left,
        Center,
        Right,
        Cancel = Left, Abort = Left, Negative = Left,
        Offline = Center,
        Ok = Right, OK = Right, Accept = Right, Neutral = Right, Retry = Right
    }
}
