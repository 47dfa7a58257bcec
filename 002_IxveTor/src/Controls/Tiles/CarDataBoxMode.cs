/*
 * Display state of a car data box: offline, awaiting an update, or online.
 */
using IxveTor.Communication;
using IxveTor.Communication.Controllers;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace IxveTor.Controls.Tiles
{
    public enum CarDataBoxMode
    {
        Offline,
        UpdatePending,
        Online
    }
}
