/*
 * Holds RF temperature, MCU temperature and power readings for data binding. Each setter stores
 * its value and raises PropertyChanged with the property's own name, even when the value is
 * unchanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IxveTor.Communication
{
    public class Master_Status : INotifyPropertyChanged
    {
        private int rfTemp;
        private int mcuTemp;
        private int power;

        public int RFTemp
        {
            get { return rfTemp; }
            set { rfTemp = value; NotifyPropertyChanged(); }
        }

        public int MCUTemp
        {
            get { return mcuTemp; }
            set { mcuTemp = value; NotifyPropertyChanged(); }
        }

        public int Power
        {
            get { return power; }
            set { power = value; NotifyPropertyChanged(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills propertyName with the calling setter's property, so setting
        /// RFTemp raises a change named "RFTemp".
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
