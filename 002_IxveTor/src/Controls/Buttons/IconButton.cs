using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace IxveTor.Controls.Buttons
{
    /// <summary>
    /// A button that shows its icon.
    /// </summary>
    public class IconButton : Button
    {
        #region Bindings

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon",
                typeof(BitmapImage), typeof(IconButton), new PropertyMetadata(null));

        public BitmapImage Icon
        {
            get { return (BitmapImage)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
        #endregion

        /// <summary>
        /// Set in XAML; the click handlers cast it to the page, tab or port the button stands for.
        /// </summary>
        public int ID { get; set; }

        public IconButton()
        {
            Image image = new Image();
            image.SetBinding(Image.SourceProperty, new Binding("Icon") { Source = this });
            this.Content = image;
        }
    }
}
