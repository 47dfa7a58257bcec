/*
 * A dialog header that holds an icon, a title and a subtitle, plus the icon's width and height, as
 * dependency properties for its markup to bind to. It has no logic beyond loading that markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace IxveTor.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for DialogHeader.xaml
    /// </summary>
    public partial class DialogHeader : UserControl
    {
        #region Bindings
        /// <summary>
        /// Null by default, so the header starts with no image.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon",
                typeof(BitmapImage), typeof(DialogHeader), new PropertyMetadata(null));

        public BitmapImage Icon
        {

            get { return (BitmapImage)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }


        /// <summary>
        /// Header and SubHeader both default to empty strings, not null.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header",
                typeof(string), typeof(DialogHeader), new PropertyMetadata(""));

        public string Header
        {

            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }


        public static readonly DependencyProperty SubHeaderProperty =
        DependencyProperty.Register("SubHeader",
            typeof(string), typeof(DialogHeader), new PropertyMetadata(""));

        public string SubHeader
        {

            get { return (string)GetValue(SubHeaderProperty); }
            set { SetValue(SubHeaderProperty, value); }
        }



        /// <summary>
        /// The default is written as 70.0 because the property is registered as double. WPF rejects
        /// a default whose type doesn't match the registered type, so an int literal would fail
        /// when the class is first used.
        /// </summary>
        public static readonly DependencyProperty IconWidthProperty =
            DependencyProperty.Register("IconWidth",
                typeof(double), typeof(DialogHeader), new PropertyMetadata(70.0));

        public double IconWidth
        {

            get { return (double)GetValue(IconWidthProperty); }
            set { SetValue(IconWidthProperty, value); }
        }


        /// <summary>
        /// Together with IconWidth, this gives a 70 by 70 icon area when neither dimension is set.
        /// </summary>
        public static readonly DependencyProperty IconHeightProperty =
            DependencyProperty.Register("IconHeight",
                typeof(double), typeof(DialogHeader), new PropertyMetadata(70.0));

        public double IconHeight
        {

            get { return (double)GetValue(IconHeightProperty); }
            set { SetValue(IconHeightProperty, value); }
        }
        #endregion

        public DialogHeader()
        {
            InitializeComponent();
        }
    }
}
