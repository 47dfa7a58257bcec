// Stand-in for MahApps.Metro's NumericUpDown: a text box with up/down buttons that holds a double? value.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// What may be typed: Numbers takes whole numbers only.
    /// </summary>
    public enum NumericInput
    {
        /// <summary>
        /// The stub filters nothing while typing: Numbers only makes CoerceValue round the
        /// committed value, whereas MahApps' NumericUpDown rejects characters the mode does not
        /// allow as they are typed.
        /// </summary>
        Numbers,
        Decimal,
        All
    }

    /// <summary>
    /// Value is clamped to Minimum..Maximum, stepped by Interval with the buttons or the arrow keys,
    /// shown with StringFormat and taken from the text when it loses focus or on Enter.
    /// </summary>
    public class NumericUpDown : UserControl
    {
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(ValueChanged), RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double?>), typeof(NumericUpDown));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double?), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            nameof(Minimum), typeof(double), typeof(NumericUpDown), new PropertyMetadata(double.MinValue, OnLimitChanged));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            nameof(Maximum), typeof(double), typeof(NumericUpDown), new PropertyMetadata(double.MaxValue, OnLimitChanged));
        public static readonly DependencyProperty IntervalProperty = DependencyProperty.Register(
            nameof(Interval), typeof(double), typeof(NumericUpDown), new PropertyMetadata(1.0));
        public static readonly DependencyProperty StringFormatProperty = DependencyProperty.Register(
            nameof(StringFormat), typeof(string), typeof(NumericUpDown), new PropertyMetadata(string.Empty, OnFormatChanged));
        public static readonly DependencyProperty HasDecimalsProperty = DependencyProperty.Register(
            nameof(HasDecimals), typeof(bool), typeof(NumericUpDown), new PropertyMetadata(true, OnLimitChanged));
        public static readonly DependencyProperty NumericInputModeProperty = DependencyProperty.Register(
            nameof(NumericInputMode), typeof(NumericInput), typeof(NumericUpDown), new PropertyMetadata(NumericInput.All, OnLimitChanged));
        public static readonly DependencyProperty HideUpDownButtonsProperty = DependencyProperty.Register(
            nameof(HideUpDownButtons), typeof(bool), typeof(NumericUpDown),
            new PropertyMetadata(false, (d, e) => ((NumericUpDown)d).buttons.Visibility = (bool)e.NewValue ? Visibility.Collapsed : Visibility.Visible));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly), typeof(bool), typeof(NumericUpDown),
            new PropertyMetadata(false, (d, e) => ((NumericUpDown)d).UpdateReadOnly()));
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register(
            nameof(TextAlignment), typeof(TextAlignment), typeof(NumericUpDown),
            new PropertyMetadata(TextAlignment.Right, (d, e) => ((NumericUpDown)d).textBox.TextAlignment = (TextAlignment)e.NewValue));

        private readonly TextBox textBox;
        private readonly StackPanel buttons;
        private readonly RepeatButton up;
        private readonly RepeatButton down;

        /// <summary>
        /// The parts are built in code as Content rather than taken from a template. MahApps'
        /// NumericUpDown is a templated Control whose style supplies the text box and buttons, so
        /// styles written for that template do not apply here.
        /// </summary>
        public NumericUpDown()
        {
            textBox = new TextBox { TextAlignment = TextAlignment.Right, VerticalContentAlignment = VerticalAlignment.Center };
            textBox.LostKeyboardFocus += (s, e) => CommitText();
            textBox.PreviewKeyDown += TextBox_PreviewKeyDown;

            up = new RepeatButton { Content = "+", Width = 22 };
            down = new RepeatButton { Content = "-", Width = 22 };
            up.Click += (s, e) => Step(Interval);
            down.Click += (s, e) => Step(-Interval);

            buttons = new StackPanel { Orientation = Orientation.Horizontal };
            buttons.Children.Add(up);
            buttons.Children.Add(down);

            DockPanel panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Right);
            panel.Children.Add(buttons);
            panel.Children.Add(textBox);
            Content = panel;
        }

        public event RoutedPropertyChangedEventHandler<double?> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double Interval
        {
            get { return (double)GetValue(IntervalProperty); }
            set { SetValue(IntervalProperty, value); }
        }

        public string StringFormat
        {
            get { return (string)GetValue(StringFormatProperty); }
            set { SetValue(StringFormatProperty, value); }
        }

        public bool HasDecimals
        {
            get { return (bool)GetValue(HasDecimalsProperty); }
            set { SetValue(HasDecimalsProperty, value); }
        }

        public NumericInput NumericInputMode
        {
            get { return (NumericInput)GetValue(NumericInputModeProperty); }
            set { SetValue(NumericInputModeProperty, value); }
        }

        public bool HideUpDownButtons
        {
            get { return (bool)GetValue(HideUpDownButtonsProperty); }
            set { SetValue(HideUpDownButtonsProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            NumericUpDown box = (NumericUpDown)d;
            double? value = (double?)baseValue;
            if (!value.HasValue) return null;

            double v = value.Value;
            if (!box.HasDecimals || box.NumericInputMode == NumericInput.Numbers) v = Math.Round(v);
            return Math.Max(box.Minimum, Math.Min(box.Maximum, v));
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown box = (NumericUpDown)d;
            box.ShowValue();
            box.RaiseEvent(new RoutedPropertyChangedEventArgs<double?>((double?)e.OldValue, (double?)e.NewValue, ValueChangedEvent));
        }

        private static void OnLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static void OnFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDown)d).ShowValue();
        }

        private void UpdateReadOnly()
        {
            textBox.IsReadOnly = IsReadOnly;
            up.IsEnabled = !IsReadOnly;
            down.IsEnabled = !IsReadOnly;
        }

        private void Step(double delta)
        {
            if (IsReadOnly) return;
            Value = (Value ?? 0) + delta;
        }

        private void ShowValue()
        {
            textBox.Text = Format(Value);
        }

        private string Format(double? value)
        {
            if (!value.HasValue) return string.Empty;

            string format = StringFormat ?? string.Empty;
            if (format.StartsWith("{}")) format = format.Substring(2);
            if (format.Contains("{0")) return string.Format(CultureInfo.CurrentCulture, format, value.Value);
            return value.Value.ToString(format, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Takes the first number in the text, so a unit the format added is ignored; text with no
        /// number clears the value, and the box then shows the value it holds.
        /// </summary>
        private void CommitText()
        {
            if (IsReadOnly) return;

            NumberFormatInfo numberFormat = CultureInfo.CurrentCulture.NumberFormat;
            string text = textBox.Text.Replace(numberFormat.NumberGroupSeparator, string.Empty);
            Match number = Regex.Match(text, @"[-+]?\d+(" + Regex.Escape(numberFormat.NumberDecimalSeparator) + @"\d+)?");
            double parsed;
            if (!number.Success)
                Value = null;
            else if (double.TryParse(number.Value, NumberStyles.Float, CultureInfo.CurrentCulture, out parsed))
                Value = parsed;
            ShowValue();
        }

        /// <summary>
        /// Only Enter and the Up and Down keys are handled, and the mouse wheel does nothing here,
        /// whereas MahApps' NumericUpDown can step the value on the mouse wheel.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter) CommitText();
            else if (e.Key == Key.Up) Step(Interval);
            else if (e.Key == Key.Down) Step(-Interval);
            else return;
            e.Handled = true;
        }
    }
}
