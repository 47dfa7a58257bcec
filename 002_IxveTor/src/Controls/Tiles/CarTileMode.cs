/*
 * Display states of a car tile, starting at Init; Ready, Invalid and Update are aliases for
 * Online, Offline and UpdatePending.
 */
using IxveTor.Communication;
using IxveTor.Communication.Controllers;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace IxveTor.Controls.Tiles
{
    public enum CarTileMode
    {
        Init,
        Offline,
        UpdatePending,
        Online,
        Ready = Online,
        Invalid = Offline,
        Update = UpdatePending
    }
}
