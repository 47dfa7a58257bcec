/*
 * A list box item for one speed profile entry, holding a speed step, a user-defined flag, a
 * distance and a time as dependency properties. Edits from its NumericUpDown and CheckBox controls
 * arrive through the two handlers, which write the matching properties. Those setters also raise
 * PropertyChanged, and clearing the user-defined flag dims the item to a quarter opacity.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using MahApps.Metro.Controls;

namespace IxveTor.Controls.ListBoxItems
{
    /// <summary>
    /// Interaction logic for SpeedProfileListBoxItem.xaml
    /// </summary>
    public partial class SpeedProfileListBoxItem : ListBoxItem, INotifyPropertyChanged
    {
        public static readonly DependencyProperty SpeedStepProperty = DependencyProperty.Register(
            "SpeedStep",
            typeof(int),
            typeof(SpeedProfileListBoxItem),
            new PropertyMetadata(default(int)));

        /// <summary>
        /// SpeedStep has no setter logic and raises no PropertyChanged event.
        /// </summary>
        public int SpeedStep
        {
            get { return (int)GetValue(SpeedStepProperty); }
            set { SetValue(SpeedStepProperty, value); }
        }

        public static readonly DependencyProperty IsUserDefinedProperty = DependencyProperty.Register(
            "IsUserDefined",
            typeof(bool),
            typeof(SpeedProfileListBoxItem),
            new PropertyMetadata(default(bool)));

        public bool IsUserDefined
        {
            get { return (bool)GetValue(IsUserDefinedProperty); }
            // This setter runs only when code assigns through the C# property; WPF bindings and
            // direct SetValue calls bypass it, so then neither the opacity change nor the
            // PropertyChanged event happens.
            set
            {
                SetValue(IsUserDefinedProperty, value);
                Opacity = value ? 1 : 0.25;
                NotifyPropertyChanged();
            }
        }

        public static readonly DependencyProperty DistanceValProperty = DependencyProperty.Register(
            "DistanceVal",
            typeof(double),
            typeof(SpeedProfileListBoxItem),
            new PropertyMetadata(default(double)));

        public double DistanceVal
        {
            get { return (double)GetValue(DistanceValProperty); }
            set
            {
                SetValue(DistanceValProperty, value);
                NotifyPropertyChanged();
            }
        }

        public static readonly DependencyProperty TimeValProperty = DependencyProperty.Register(
            "TimeVal",
            typeof(double),
            typeof(SpeedProfileListBoxItem),
            new PropertyMetadata(default(double)));

        public double TimeVal
        {
            get { return (double)GetValue(TimeValProperty); }
            set
            {
                SetValue(TimeValProperty, value);
                NotifyPropertyChanged();
            }
        }

        // PropertyChanged EventHandler
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling property's name, e.g. DistanceVal, so setters call
        /// this without arguments.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public SpeedProfileListBoxItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Ignores events where the old or new value is null, such as a field being cleared or
        /// first filled, then routes the value by the sender's Tag string; tags other than Distance
        /// and Time change nothing.
        /// </summary>
        private void SpeedProfile_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            if (!(sender is NumericUpDown s) || !e.OldValue.HasValue || !e.NewValue.HasValue || !s.Value.HasValue)
                return;
            switch ((string)s.Tag)
            {
                case "Distance":
                    DistanceVal = s.Value.Value;
                    break;
                case "Time":
                    TimeVal = s.Value.Value;
                    break;
            }
        }

        /// <summary>
        /// An indeterminate CheckBox, whose IsChecked is null, leaves IsUserDefined unchanged.
        /// </summary>
        private void IsUserDefined_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is CheckBox s))
                return;
            if (s.IsChecked.HasValue)
            {
                IsUserDefined = s.IsChecked.Value;
            }
        }
    }
}
