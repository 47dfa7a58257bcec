/*
 * Shows one integer value as a span with arrows. The Value setter copies the number into a tooltip
 * text. When the control is narrower than 85 units, the arrows and content are hidden and an
 * overflow border is shown instead.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxveTor.Controls.FxxEditor
{
    /// <summary>
    /// Interaction logic for LEDStateTime.xaml
    /// </summary>
    public partial class LEDStateTime : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(LEDStateTime), new PropertyMetadata(0));
        public static readonly DependencyProperty IDProperty = DependencyProperty.Register("ID", typeof(int), typeof(LEDStateTime), new PropertyMetadata(0));

        /// <summary>
        /// The tooltip updates only through this CLR setter. A binding or a direct SetValue skips
        /// the wrapper and leaves tooltipText unchanged.
        /// </summary>
        public int Value { get => (int)GetValue(ValueProperty); set { SetValue(ValueProperty, value); tooltipText.Text = value.ToString(); } }
        public int ID { get => (int)GetValue(IDProperty); set => SetValue(IDProperty, value); }

        public LEDStateTime()
        {
            InitializeComponent();
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Width 84 switches to the compact overflow view, while width 85 or more shows the
            // arrows and content again.
            if(this.ActualWidth < 85)
            {
                arrowHead_L.Visibility = Visibility.Hidden;
                arrowHead_R.Visibility = Visibility.Hidden;

                arrowLine_L.Visibility = Visibility.Hidden;
                arrowLine_R.Visibility = Visibility.Hidden;

                content.Visibility = Visibility.Hidden;
                overflowBorder.Visibility = Visibility.Visible;
            }else
            {
                arrowHead_L.Visibility = Visibility.Visible;
                arrowHead_R.Visibility = Visibility.Visible;

                arrowLine_L.Visibility = Visibility.Visible;
                arrowLine_R.Visibility = Visibility.Visible;

                content.Visibility = Visibility.Visible;
                overflowBorder.Visibility = Visibility.Hidden;
            }
        }
    }
}
