/*
 * A list box item that shows an icon beside a single text and carries an integer item ID, with
 * every value exposed as a dependency property for binding from XAML. The icon's display width is
 * configurable, and the layout itself is defined in the paired XAML, which the constructor loads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace IxveTor.Controls.ListBoxItems
{
    /// <summary>
    /// Interaction logic for IconTextListBoxItem.xaml
    /// </summary>
    public partial class IconTextListBoxItem : ListBoxItem
    {
        public double IconWidth
        {
            get { return (double)GetValue(IconWidthProperty); }
            set { SetValue(IconWidthProperty, value); }
        }
        public int ItemID
        {
            get { return (int)GetValue(ItemIDProperty); }
            set { SetValue(ItemIDProperty, value); }
        }
        public BitmapImage Icon
        {
            get { return (BitmapImage)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// The icon width defaults to 50 device-independent units. The ID defaults to 0 and the
        /// text to an empty string.
        /// </summary>
        public static readonly DependencyProperty IconWidthProperty = DependencyProperty.Register(nameof(IconWidth), typeof(double), typeof(IconTextListBoxItem), new PropertyMetadata(50.0));
        public static readonly DependencyProperty ItemIDProperty = DependencyProperty.Register(nameof(ItemID), typeof(int), typeof(IconTextListBoxItem), new PropertyMetadata(0));
        /// <summary>
        /// Without metadata the icon is null until it is assigned.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(BitmapImage), typeof(IconTextListBoxItem));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(IconTextListBoxItem), new PropertyMetadata(""));

        public IconTextListBoxItem()
        {
            InitializeComponent();
        }
    }
}
