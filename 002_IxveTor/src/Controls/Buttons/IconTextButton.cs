/*
 * Builds, once in the constructor, a horizontal panel holding an Image bound to Icon followed by a
 * TextBlock bound to Text. Both bindings use the button itself as Source, so they follow these
 * properties whatever the DataContext is.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace IxveTor.Controls.Buttons
{
    /// <summary>
    /// A button that shows its icon followed by its text. Content set by a caller replaces both.
    /// </summary>
    public class IconTextButton : Button
    {
        #region Bindings

        /// <summary>
        /// Defaults to an empty string, so the text block shows nothing rather than null until Text
        /// is set.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text",
                typeof(string), typeof(IconTextButton), new PropertyMetadata(""));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }


        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon",
                typeof(BitmapImage), typeof(IconTextButton), new PropertyMetadata(null));

        public BitmapImage Icon
        {
            get { return (BitmapImage)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
        #endregion

        public IconTextButton()
        {
            Image image = new Image();
            image.SetBinding(Image.SourceProperty, new Binding("Icon") { Source = this });
            // Centered vertically, so a text shorter than the icon sits level with the icon's
            // middle.
            TextBlock text = new TextBlock() { VerticalAlignment = VerticalAlignment.Center };
            text.SetBinding(TextBlock.TextProperty, new Binding("Text") { Source = this });

            StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal };
            panel.Children.Add(image);
            panel.Children.Add(text);
            this.Content = panel;
        }
    }
}
