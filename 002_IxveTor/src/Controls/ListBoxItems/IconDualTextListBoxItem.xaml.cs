/*
 * A list box item that shows an icon with a header line and a sub-header line, and carries an
 * integer item ID. Each value is a WPF dependency property, so the XAML template and outside
 * callers can bind to it, style it and get change notification. InitializeComponent in the
 * constructor loads the matching XAML, where the visual layout that uses these properties is
 * defined.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace IxveTor.Controls.ListBoxItems
{
    public partial class IconDualTextListBoxItem : ListBoxItem
    {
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
        public string HeaderText
        {
            get { return (string)GetValue(HeaderTextProperty); }
            set { SetValue(HeaderTextProperty, value); }
        }
        public string SubHeaderText
        {
            get { return (string)GetValue(SubHeaderTextProperty); }
            set { SetValue(SubHeaderTextProperty, value); }
        }
        public double HeaderFontSize
        {
            get { return (double)GetValue(HeaderFontSizeProperty); }
            set { SetValue(HeaderFontSizeProperty, value); }
        }
        public double SubHeaderFontSize
        {
            get { return (double)GetValue(SubHeaderFontSizeProperty); }
            set { SetValue(SubHeaderFontSizeProperty, value); }
        }

        /// <summary>
        /// The ID defaults to 0, so items created without one all share that value until a caller
        /// assigns a real one.
        /// </summary>
        public static readonly DependencyProperty ItemIDProperty = DependencyProperty.Register(nameof(ItemID), typeof(int), typeof(IconDualTextListBoxItem), new PropertyMetadata(0));
        /// <summary>
        /// No metadata is given, so the icon defaults to null and the template has to cope with a
        /// missing image.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(BitmapImage), typeof(IconDualTextListBoxItem));
        /// <summary>
        /// Both texts default to an empty string rather than null, so bindings render blank until a
        /// value is set.
        /// </summary>
        public static readonly DependencyProperty HeaderTextProperty = DependencyProperty.Register(nameof(HeaderText), typeof(string), typeof(IconDualTextListBoxItem), new PropertyMetadata(""));
        public static readonly DependencyProperty SubHeaderTextProperty = DependencyProperty.Register(nameof(SubHeaderText), typeof(string), typeof(IconDualTextListBoxItem), new PropertyMetadata(""));
        /// <summary>
        /// The header defaults to 14 and the sub-header to 12, keeping the first line larger unless
        /// a caller overrides either size.
        /// </summary>
        public static readonly DependencyProperty HeaderFontSizeProperty = DependencyProperty.Register(nameof(HeaderFontSize), typeof(double), typeof(IconDualTextListBoxItem), new PropertyMetadata(14.0));
        public static readonly DependencyProperty SubHeaderFontSizeProperty = DependencyProperty.Register(nameof(SubHeaderFontSize), typeof(double), typeof(IconDualTextListBoxItem), new PropertyMetadata(12.0));

        public IconDualTextListBoxItem()
        {
            InitializeComponent();
        }
    }
}
