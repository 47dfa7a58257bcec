/*
 * Carries the address of the car that a garage event refers to.
 */
using System;

namespace _Elvovex_Modell__Car_System.MenuItems.Garage
{
    public class GarageEventArgs : EventArgs
    {
        public int CarAddress { get; set; }
    }
}
