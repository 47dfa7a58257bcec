/*
 * Builds and drives a WPF grid editor for an LED timing configuration. The grid holds 8 LED rows
 * by 16 state columns of cells, and each cell draws a line whose height follows that LED's on and
 * off PWM levels and whose shape follows the state's sequence. The constructor creates every cell,
 * separator, label and state-time box once, in code. After that, RefreshView only resizes grid
 * rows and columns to match the active LED and state counts and redraws the lines.
 * RefreshSelection recolours the selected and hovered cells and moves the LED config panel under
 * the selected row. Edits write straight into the loaded config object, so LoadSettings must run
 * first; the handlers that edit the config return early while none is loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using IxveTor.Data.Car.Settings;
using MahApps.Metro.Controls;

namespace FenveTra
{
    /// <summary>
    ///     Interaction logic for FxxEditor.xaml
    /// </summary>
    public partial class FxxEditor
    {
        /// <summary>
        /// Indexed [LED, state]: the first index is the LED row (0–7) and the second is the state
        /// column (0–15). StateBorder, StateLine and GuideLines use the same order.
        /// </summary>
        private readonly Canvas[,] StateCanvas;
        /// <summary>
        /// Mouse targets laid over each cell. Black at 0.01 opacity makes them nearly invisible,
        /// but unlike a null background they still receive hit tests.
        /// </summary>
        private readonly Border[,] StateBorder;
        /// <summary>
        /// Nine horizontal separators on the even grid rows 2 to 18, above, between and below the
        /// eight cell rows.
        /// </summary>
        private readonly Rectangle[] StateLimitH;
        /// <summary>
        /// Seventeen vertical separators on the odd grid columns 1 to 33, around the sixteen state
        /// columns.
        /// </summary>
        private readonly Rectangle[] StateLimitV;
        private readonly Border[] LabelFrameH;
        private readonly Border[] LabelFrameV;
        /// <summary>
        /// One state-time box per state column, all in grid row 1; every LED shares each state's
        /// duration.
        /// </summary>
        private readonly Border[] StateTimeFrame;
        private readonly NumericUpDown[] StateTime;
        /// <summary>
        /// One line per cell. Its vertical position comes from the LED's PWM levels and its slope
        /// from the state's sequence.
        /// </summary>
        private readonly Line[,] StateLine;
        private readonly Grid[,] GuideLines;

        /// <summary>
        /// Assigned in the constructor and afterwards only ever set to cell tuples, so the handlers
        /// read it without null checks.
        /// </summary>
        private Tuple<int, int> selectedState;

        /// <summary>
        /// The cell under the pointer, or null once the pointer leaves every cell.
        /// </summary>
        private Tuple<int, int> highlightedState;

        /// <summary>
        /// Falls back to 1 when no config is loaded. With no config the setter drops the value, but
        /// it still calls RefreshView, which then returns early.
        /// </summary>
        public int ActiveStates
        {
            get { return FxxConfig?.ActiveStates ?? 1; }
            set
            {
                if (FxxConfig != null) FxxConfig.ActiveStates = value;
                RefreshView();
            }
        }

        public int ActiveLEDs
        {
            get { return FxxConfig?.ActiveLEDs ?? 1; }
            set
            {
                if (FxxConfig != null) FxxConfig.ActiveLEDs = value;
                RefreshView();
            }
        }

        /// <summary>
        /// Setting either tuple repaints through RefreshSelection; callers that also change counts
        /// refresh again themselves.
        /// </summary>
        private Tuple<int, int> SelectedState
        {
            get { return selectedState; }
            set
            {
                selectedState = value;
                RefreshSelection();
            }
        }

        private Tuple<int, int> HighlightedState
        {
            get { return highlightedState; }
            set
            {
                highlightedState = value;
                RefreshSelection();
            }
        }

        private CarData_Settings_FxxConfig FxxConfig { get; set; }

        private List<string> PortNames { get; set; }

        /// <summary>
        /// Each cell sits at column state*2+2 and row LED*2+3, which leaves the odd columns and
        /// even rows between cells for separators. For example, LED 1, state 2 lands at row 5,
        /// column 6.
        /// </summary>
        public FxxEditor()
        {
            InitializeComponent();

            StateCanvas = new Canvas[8, 16];
            StateBorder = new Border[8, 16];
            StateLine = new Line[8, 16];
            GuideLines = new Grid[8, 16];

            for (var x = 0; x < 8; ++x)
            {
                for (var y = 0; y < 16; ++y)
                {
                    StateCanvas[x, y] = new Canvas
                    {
                        SnapsToDevicePixels = true,
                        Tag = new Tuple<int, int>(x, y)
                    };
                    Grid.SetColumn(StateCanvas[x, y], (y * 2) + 2);
                    Grid.SetRow(StateCanvas[x, y], (x * 2) + 3);
                    // Children added later draw on top, so each canvas ends up below its border,
                    // line and guide grid.
                    editorGrid.Children.Add(StateCanvas[x, y]);

                    StateBorder[x, y] = new Border
                    {
                        SnapsToDevicePixels = true,
                        Tag = new Tuple<int, int>(x, y),
                        Background = Brushes.Black,
                        Opacity = 0.01
                    };
                    Grid.SetColumn(StateBorder[x, y], (y * 2) + 2);
                    Grid.SetRow(StateBorder[x, y], (x * 2) + 3);
                    editorGrid.Children.Add(StateBorder[x, y]);

                    // Hover drives HighlightedState, and a press selects the cell or cycles its
                    // sequence.
                    StateBorder[x, y].MouseEnter += StateBorder_MouseEnter;
                    StateBorder[x, y].MouseLeave += StateBorder_MouseLeave;
                    StateBorder[x, y].PreviewMouseDown += StateBorder_PreviewMouseDown;

                    StateLine[x, y] = new Line
                    {
                        Stroke = EditorConfig.StateLineBrush,
                        StrokeThickness = EditorConfig.StateLineThickness,
                        Opacity = EditorConfig.StateLineOpacity,
                        SnapsToDevicePixels = true,
                        Tag = new Tuple<int, int>(x, y)
                    };
                    Grid.SetColumn(StateLine[x, y], (y*2)+2);
                    Grid.SetRow(StateLine[x, y], (x*2)+3);
                    editorGrid.Children.Add(StateLine[x, y]);

                    // A 7×7 grid of equal stars; bars centred in rows and columns 1, 3 and 5 fall
                    // at 3/14, 7/14 and 11/14 of the cell.
                    GuideLines[x, y] = new Grid();
                    for (var i = 0; i < 7; ++i)
                    {
                        GuideLines[x, y].RowDefinitions.Add(new RowDefinition
                        {
                            Height = new GridLength(1, GridUnitType.Star)
                        });
                        GuideLines[x, y].ColumnDefinitions.Add(new ColumnDefinition
                        {
                            Width = new GridLength(1, GridUnitType.Star)
                        });
                    }

                    for (var i = 0; i < 3; ++i)
                    {
                        var linex = new Rectangle
                        {
                            Height = EditorConfig.GuideThickness,
                            Fill = EditorConfig.GuideBrush,
                            Opacity = EditorConfig.GuideOpacity,
                            VerticalAlignment = VerticalAlignment.Center,
                            SnapsToDevicePixels = true
                        };
                        Grid.SetRow(linex, (i * 2) + 1);
                        Grid.SetColumnSpan(linex, 7);
                        GuideLines[x, y].Children.Add(linex);

                        var liney = new Rectangle
                        {
                            Width = EditorConfig.GuideThickness,
                            Fill = EditorConfig.GuideBrush,
                            Opacity = EditorConfig.GuideOpacity,
                            HorizontalAlignment = HorizontalAlignment.Center,
                            SnapsToDevicePixels = true
                        };
                        Grid.SetColumn(liney, (i * 2) + 1);
                        Grid.SetRowSpan(liney, 7);
                        GuideLines[x, y].Children.Add(liney);
                    }

                    Grid.SetColumn(GuideLines[x, y], (y * 2) + 2);
                    Grid.SetRow(GuideLines[x, y], (x * 2) + 3);
                    editorGrid.Children.Add(GuideLines[x, y]);
                }
            }

            // Separator x sits in row x*2+2, so separator 0 is in row 2 above LED 0 and separator
            // 8 is in row 18 below LED 7.
            StateLimitH = new Rectangle[9];
            for (var x = 0; x < 9; ++x)
            {
                StateLimitH[x] = new Rectangle
                {
                    Height = EditorConfig.StateLimitThickness,
                    Fill = EditorConfig.StateLimitBrush,
                    Opacity = EditorConfig.StateLimitOpacity,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    SnapsToDevicePixels = true,
                    Tag = "H" + x
                };
                Grid.SetColumn(StateLimitH[x], 0);
                // Spanning columns 0 to 33 covers the LED label column and every state column and
                // separator.
                Grid.SetColumnSpan(StateLimitH[x], 34);
                Grid.SetRow(StateLimitH[x], (x * 2) + 2);
                editorGrid.Children.Add(StateLimitH[x]);
            }

            StateLimitV = new Rectangle[17];
            for (var y = 0; y < 17; ++y)
            {
                StateLimitV[y] = new Rectangle
                {
                    Width = EditorConfig.StateLimitThickness,
                    Fill = EditorConfig.StateLimitBrush,
                    Opacity = EditorConfig.StateLimitOpacity,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    SnapsToDevicePixels = true,
                    Tag = "V" + y
                };
                Grid.SetColumn(StateLimitV[y], (y*2)+1);
                Grid.SetRow(StateLimitV[y], 1);
                // Spanning rows 1 to 18 runs from the state-time row down to the last horizontal
                // separator.
                Grid.SetRowSpan(StateLimitV[y], 18);
                editorGrid.Children.Add(StateLimitV[y]);
            }

            LabelFrameH = new Border[16];
            for (var y = 0; y < 16; ++y)
            {
                LabelFrameH[y] = new Border
                {
                    Child = new TextBlock
                    {
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                        Foreground = EditorConfig.LabelFrameForegroud,
                        FontFamily = new FontFamily(new Uri("pack://application:,,,/Fonts/#Audi Type Screen"), "Audi Type Screen"),
                        FontSize = EditorConfig.LabelFrameFontSize,
                        FontWeight = FontWeights.DemiBold,
                        Text = $"[ {y+1} ]"
                    },
                    SnapsToDevicePixels = true,
                    BorderThickness = EditorConfig.LabelFrameHBorderThickness,
                    BorderBrush = EditorConfig.LabelFrameBorderBrush,
                    Background = EditorConfig.LabelFrameBackground
                };
                // The label starts one column left of its cell and spans three, so state 0 covers
                // columns 1–3: the cell and both separators beside it.
                Grid.SetColumn(LabelFrameH[y], (y * 2) + 2 - 1);
                Grid.SetColumnSpan(LabelFrameH[y], 3);
                Grid.SetRow(LabelFrameH[y], 0);
                editorGrid.Children.Add(LabelFrameH[y]);
            }

            LabelFrameV = new Border[8];
            for (var x = 0; x < 8; ++x)
            {
                LabelFrameV[x] = new Border
                {
                    Child = new TextBlock
                    {
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                        Foreground = EditorConfig.LabelFrameForegroud,
                        FontFamily = new FontFamily(new Uri("pack://application:,,,/Fonts/#Audi Type Screen"), "Audi Type Screen"),
                        FontSize = EditorConfig.LabelFrameFontSize,
                        FontWeight = FontWeights.DemiBold,
                        Text = $"[ {x+1} ]"
                    },
                    SnapsToDevicePixels = true,
                    BorderThickness = EditorConfig.LabelFrameVBorderThickness,
                    BorderBrush = EditorConfig.LabelFrameBorderBrush,
                    Background = EditorConfig.LabelFrameBackground
                };
                Grid.SetColumn(LabelFrameV[x], 0);
                // By default LED x's label covers rows x*2+2 to x*2+4, both separators included.
                // RefreshSelection narrows this for the selected LED.
                Grid.SetRow(LabelFrameV[x], (x * 2) + 3 - 1);
                Grid.SetRowSpan(LabelFrameV[x], 3);
                editorGrid.Children.Add(LabelFrameV[x]);
            }

            StateTimeFrame = new Border[16];
            StateTime = new NumericUpDown[16];
            for (var y = 0; y < 16; ++y)
            {
                // Limited to 40–10000 ms in steps of 10. Tag holds the state index that
                // StateTime_ValueChanged reads back.
                StateTime[y] = new NumericUpDown
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(4),
                    Foreground = EditorConfig.LabelFrameForegroud,
                    FontFamily = new FontFamily(new Uri("pack://application:,,,/Fonts/#Audi Type Screen"), "Audi Type Screen"),
                    FontSize = EditorConfig.LabelFrameFontSize,
                    FontWeight = FontWeights.DemiBold,
                    MaxWidth = 100,
                    MinWidth = 32,
                    TextAlignment = TextAlignment.Center,
                    BorderBrush = EditorConfig.StateTimeBoxBorderBrush,
                    BorderThickness = EditorConfig.StateTimeBoxBorderThickness,
                    Minimum = 40,
                    Maximum = 10000,
                    Interval = 10,
                    NumericInputMode = NumericInput.Numbers,
                    Tag = y,
                    StringFormat = "{}{0:N0} ms",
                    Style = (Style) TryFindResource("NumericUpDownCustomStyle")
                };
                StateTime[y].ValueChanged += StateTime_ValueChanged;
                
                StateTimeFrame[y] = new Border
                {
                    Child = StateTime[y],
                    SnapsToDevicePixels = true,
                    BorderThickness = EditorConfig.StateTimeFrameBorderThickness,
                    BorderBrush = EditorConfig.LabelFrameBorderBrush,
                    Background = EditorConfig.LabelFrameBackground
                };
                Grid.SetColumn(StateTimeFrame[y], (y * 2) + 2 - 1);
                Grid.SetColumnSpan(StateTimeFrame[y], 3);
                Grid.SetRow(StateTimeFrame[y], 1);
                editorGrid.Children.Add(StateTimeFrame[y]);
            }

            // RefreshSelection returns at once here, because no config is loaded yet.
            SelectedState = new Tuple<int, int>(0, 0);
        }

        public void RefreshView()
        {
            // Nothing can be drawn until the XAML grid exists and a config is loaded.
            if (editorGrid == null || SelectedState == null || FxxConfig == null) return;

            // Pairs each separator column i with the cell column i+1. With ActiveStates = 3, i =
            // 1, 3 and 5 pass (0, 2, 4 < 6) and open columns 1–6; i = 7 fails (6 < 6), so it and
            // every later pair collapse to zero width.
            for (var i = 1; i < editorGrid.ColumnDefinitions.Count - 2; i += 2)
            {
                if (i - 1 < ActiveStates * 2)
                {
                    editorGrid.ColumnDefinitions[i].Width = new GridLength(1, GridUnitType.Auto);
                    editorGrid.ColumnDefinitions[i + 1].Width = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    editorGrid.ColumnDefinitions[i].Width = new GridLength(0);
                    editorGrid.ColumnDefinitions[i + 1].Width = new GridLength(0);
                }
            }
            // Pairs each separator row i with the cell row i+1. With ActiveLEDs = 2, i = 2 and 4
            // open rows 2–5, and i = 6 collapses. Open cell rows are also capped at RowMaxHeight.
            for (var i = 2; i < editorGrid.RowDefinitions.Count - 2; i += 2)
            {
                if (i - 2 < ActiveLEDs * 2)
                {
                    editorGrid.RowDefinitions[i].Height = new GridLength(1, GridUnitType.Auto);
                    editorGrid.RowDefinitions[i + 1].Height = new GridLength(1, GridUnitType.Star);
                    editorGrid.RowDefinitions[i + 1].MaxHeight = EditorConfig.RowMaxHeight;
                }
                else
                {
                    editorGrid.RowDefinitions[i].Height = new GridLength(0);
                    editorGrid.RowDefinitions[i + 1].Height = new GridLength(0);
                }
            }
            // Row 4+LED*2 is the one that RefreshSelection gives ledConfigGrid. It stays Auto even
            // when it lies past the active LEDs; for example, selecting LED 7 keeps row 18 open.
            if (SelectedState != null) editorGrid.RowDefinitions[4 + SelectedState.Item1 * 2].Height = new GridLength(1, GridUnitType.Auto);

            for (var i = 0; i < 8; ++i)
            {
                LabelFrameV[i].Visibility = (i < ActiveLEDs) ? Visibility.Visible : Visibility.Collapsed;
            }
            for (var i = 0; i < 16; ++i)
            {
                LabelFrameH[i].Visibility = (i < ActiveStates) ? Visibility.Visible : Visibility.Collapsed;
                StateTimeFrame[i].Visibility = (i < ActiveStates) ? Visibility.Visible : Visibility.Collapsed;
            }

            // Forces a layout pass so the ActualWidth and ActualHeight values read below reflect
            // the row and column sizes just set.
            editorGrid.UpdateLayout();

            //Draw State Lines
            for (var y = 0; y < ActiveLEDs; ++y)
            {
                for (var x = 0; x < ActiveStates; ++x)
                {
                    StateCanvas[y, x].UpdateLayout();
                    var width = StateCanvas[y, x].ActualWidth;
                    // Maps PWM 0–255 onto the canvas from bottom to top. With a height of 100, PWM
                    // 255 gives 0 (top), PWM 0 gives 100 (bottom), and PWM 51 gives 80.
                    var heightOff = StateCanvas[y, x].ActualHeight - (StateCanvas[y, x].ActualHeight/255)*FxxConfig.LED[y].PWM_Off;
                    var heightOn = StateCanvas[y, x].ActualHeight - (StateCanvas[y, x].ActualHeight/255)*FxxConfig.LED[y].PWM_On;

                    StateLine[y, x].X1 = 0;
                    StateLine[y, x].X2 = width;

                    // StrokeThickness/2*2 equals the thickness. On levels shift down by it and off
                    // levels shift up by it. Off2On and On2Off draw flat lines, and the two
                    // three-step sequences draw a slope between the levels. Any other value keeps
                    // the line's previous Y coordinates.
                    switch (FxxConfig.LED[y].State[x].Sequence)
                    {
                        case StateSequence.Off2On:
                            StateLine[y, x].Y1 = heightOn + StateLine[y, x].StrokeThickness/2*2;
                            StateLine[y, x].Y2 = heightOn + StateLine[y, x].StrokeThickness/2*2;
                            break;
                        case StateSequence.On2Off:
                            StateLine[y, x].Y1 = heightOff - StateLine[y, x].StrokeThickness/2*2;
                            StateLine[y, x].Y2 = heightOff - StateLine[y, x].StrokeThickness/2*2;
                            break;
                        case StateSequence.Off2On2Off:
                            StateLine[y, x].Y1 = heightOff - StateLine[y, x].StrokeThickness/2*2;
                            StateLine[y, x].Y2 = heightOn + StateLine[y, x].StrokeThickness/2*2;
                            break;
                        case StateSequence.On2Off2On:
                            StateLine[y, x].Y1 = heightOn + StateLine[y, x].StrokeThickness/2*2;
                            StateLine[y, x].Y2 = heightOff - StateLine[y, x].StrokeThickness/2*2;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Resets every cell, label and separator to idle, then applies the hover and selection
        /// styling on top.
        /// </summary>
        private void RefreshSelection()
        {
            if (FxxConfig == null) return;

            //Clear selections and highlights
            for (var y = 0; y < 8; ++y)
            {
                for (var x = 0; x < 16; ++x)
                {
                    StateCanvas[y, x].Background = EditorConfig.StateIdleBrush;
                }
            }

            for (var x = 0; x < 8; ++x)
            {
                LabelFrameV[x].BorderBrush = EditorConfig.FrameIdleBrush;
                Panel.SetZIndex(LabelFrameV[x], 0);
                // Restores the default label rows, because an earlier selection may have narrowed
                // and moved them.
                Grid.SetRow(LabelFrameV[x], (x * 2) + 3 - 1);
                Grid.SetRowSpan(LabelFrameV[x], 3);
                // Resets separators 1 to 8; separator 0 is never touched here.
                StateLimitH[x+1].Height = EditorConfig.StateLimitThickness;
            }

            for (var y = 0; y < 16; ++y)
            {
                LabelFrameH[y].BorderBrush = EditorConfig.FrameIdleBrush;
                StateTimeFrame[y].BorderBrush = EditorConfig.FrameIdleBrush;
                Panel.SetZIndex(LabelFrameH[y], 0);
                Panel.SetZIndex(StateTimeFrame[y], 0);
            }

            if (SelectedState != null)
            {
                if (HighlightedState != null)
                {
                    // Highlights only when the pointer is over a cell other than the selected one;
                    // the selection brush below wins anyway.
                    if (SelectedState.Item1 != HighlightedState.Item1 || SelectedState.Item2 != HighlightedState.Item2)
                        StateCanvas[HighlightedState.Item1, HighlightedState.Item2].Background =
                            EditorConfig.StateHighlightBrush;
                }

                StateCanvas[SelectedState.Item1, SelectedState.Item2].Background = EditorConfig.StateSelectionBrush;

                LabelFrameV[SelectedState.Item1].BorderBrush = EditorConfig.FrameSelectionBrush;
                LabelFrameH[SelectedState.Item2].BorderBrush = EditorConfig.FrameSelectionBrush;
                StateTimeFrame[SelectedState.Item2].BorderBrush = EditorConfig.FrameSelectionBrush;
                Panel.SetZIndex(LabelFrameV[SelectedState.Item1], 1);
                Panel.SetZIndex(LabelFrameH[SelectedState.Item2], 1);
                Panel.SetZIndex(StateTimeFrame[SelectedState.Item2], 1);

                // With LED 2 selected, its label covers rows 6–7 and LED 3's label moves to rows
                // 9–10. That leaves row 8 free for ledConfigGrid.
                Grid.SetRow(LabelFrameV[SelectedState.Item1], (SelectedState.Item1 * 2) + 3 - 1);
                Grid.SetRowSpan(LabelFrameV[SelectedState.Item1], 2);
                if (SelectedState.Item1 < 7)
                {
                    Grid.SetRow(LabelFrameV[SelectedState.Item1+1], ((SelectedState.Item1 + 1) * 2) + 3);
                    Grid.SetRowSpan(LabelFrameV[SelectedState.Item1+1], 2);
                }
                Grid.SetRow(ledConfigGrid, 4 + SelectedState.Item1 * 2);

                // The PWM boxes and the port box always show the selected LED's values.
                tbPWM_Off.Value = FxxConfig.LED[SelectedState.Item1].PWM_Off;
                tbPWM_On.Value = FxxConfig.LED[SelectedState.Item1].PWM_On;
                // Unhooking the handler stops the programmatic index change from writing back into
                // the config.
                cbPorts.SelectionChanged -= Ports_SelectionChanged;
                // A null AttachedPort becomes -1, which shows no port selected.
                cbPorts.SelectedIndex = FxxConfig.LED[SelectedState.Item1].AttachedPort ?? -1;
                cbPorts.SelectionChanged += Ports_SelectionChanged;
            }
        }

        /// <summary>
        /// Requires a loaded config and at most 16 StateTimes. Setting Value to a different number
        /// raises StateTime_ValueChanged.
        /// </summary>
        private void RefreshStateTimes()
        {
            for (var i = 0; i < FxxConfig.StateTimes.Length; i++)
            {
                StateTime[i].Value = FxxConfig.StateTimes[i];
            }
        }

        private void PWM_On_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            if (FxxConfig == null) return;

            // Compares against OldValue ?? 0, so a first value of 0 that arrives after null is not
            // written. The cast truncates fractional values.
            if (sender is NumericUpDown && e.NewValue != null && e.NewValue.Value != (e.OldValue ?? 0))
            {
                FxxConfig.LED[SelectedState.Item1].PWM_On = (int)e.NewValue.Value;
                RefreshView();
            }
        }

        private void PWM_Off_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            if (FxxConfig == null) return;

            if (sender is NumericUpDown && e.NewValue != null && e.NewValue.Value != (e.OldValue ?? 0))
            {
                FxxConfig.LED[SelectedState.Item1].PWM_Off = (int)e.NewValue.Value;
                RefreshView();
            }
        }

        /// <summary>
        /// Edits go to FxxConfig.StateTimes at the index held in the box's Tag; boxes without an
        /// int Tag are ignored.
        /// </summary>
        private void StateTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            if (FxxConfig == null) return;

            var numericUpDown = sender as NumericUpDown;
            if (numericUpDown != null)
            {
                var state = 0;
                if (numericUpDown.Tag is int)
                {
                    state = (int)numericUpDown.Tag;
                    if (e.NewValue != null && e.NewValue.Value != (e.OldValue ?? 0))
                    {
                        FxxConfig.StateTimes[state] = (int)e.NewValue.Value;
                        // Copies the new time into every LED's matching state, so all LEDs keep
                        // identical durations per state.
                        for (var i = 0; i < FxxConfig.LED.Length; ++i)
                        {
                            FxxConfig.LED[i].State[state].Duration = FxxConfig.StateTimes[state];
                        }
                        // Re-syncs every box with the config. Boxes already showing their value do
                        // not pass the NewValue/OldValue check.
                        RefreshStateTimes();
                    }
                }
            }
        }

        private void StateBorder_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (FxxConfig == null) return;

            var index = (Tuple<int, int>)((Border)sender).Tag;
            // Pressing the already-selected cell advances its sequence to the next of four values,
            // wrapping from 3 back to 0; pressing any other cell only selects it.
            if (SelectedState.Item1 == index.Item1 && SelectedState.Item2 == index.Item2)
                FxxConfig.LED[index.Item1].State[index.Item2].Sequence = (StateSequence) (((int) FxxConfig.LED[index.Item1].State[index.Item2].Sequence + 1) % 4);
            else 
                SelectedState = index;

            // Redraws the lines for both outcomes, since a sequence change moves that cell's line.
            RefreshView();
        }

        /// <summary>
        /// Line endpoints are set in absolute pixels from the canvas sizes, so any resize requires
        /// a redraw.
        /// </summary>
        private void FxxEditor_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RefreshView();
        }

        private void AddLED_Click(object sender, RoutedEventArgs e)
        {
            // Capped at 8 LEDs, the size of the built arrays. The ActiveLEDs setter already runs
            // RefreshView, and resetting the selection already runs RefreshSelection before the
            // explicit call.
            ActiveLEDs += (ActiveLEDs < 8) ? 1 : 0;
            SelectedState = new Tuple<int, int>(0, 0);
            RefreshSelection();
        }

        private void AddState_Click(object sender, RoutedEventArgs e)
        {
            // Capped at 12 states, although 16 state columns and time boxes are built.
            ActiveStates += (ActiveStates < 12) ? 1 : 0;
            SelectedState = new Tuple<int, int>(0, 0);
            RefreshSelection();
        }

        private void DeleteLED_Click(object sender, RoutedEventArgs e)
        {
            // The selection moves to the first cell before the LED count changes, so the refresh
            // that the change runs keeps the row under LED 0 open for the config panel.
            SelectedState = new Tuple<int, int>(0, 0);
            ActiveLEDs -= (ActiveLEDs > 1) ? 1 : 0;
            RefreshSelection();
        }

        private void DeleteState_Click(object sender, RoutedEventArgs e)
        {
            // Unlike DeleteLED, the count shrinks before the selection resets, so the refresh run
            // by the setter still uses the old selection row.
            ActiveStates -= (ActiveStates > 1) ? 1 : 0;
            SelectedState = new Tuple<int, int>(0, 0);
            RefreshSelection();
        }

        /// <summary>
        /// Hover feedback only; it never touches the config.
        /// </summary>
        private void ControlButton_MouseEnter(object sender, MouseEventArgs e)
        {
            ((Button) sender).Background = EditorConfig.ControlButtonHighlightBrush;
        }

        private void ControlButton_MouseLeave(object sender, MouseEventArgs e)
        {
            ((Button)sender).Background = EditorConfig.ControlButtonIdleBrush;
        }

        private void StateBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            HighlightedState = null;
        }

        private void StateBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            HighlightedState = (Tuple<int, int>)((Border)sender).Tag;
        }

        /// <summary>
        /// Same hover swap as the control buttons, using the state-time button brushes.
        /// </summary>
        private void StateTimeButton_MouseEnter(object sender, MouseEventArgs e)
        {
            ((Button) sender).Background = EditorConfig.StateTimeButtonHighlightBrush;
        }

        private void StateTimeButton_MouseLeave(object sender, MouseEventArgs e)
        {
            ((Button)sender).Background = EditorConfig.StateTimeButtonIdleBrush;
        }

        /// <summary>
        /// The port list is rebuilt first. The config is then assigned, and the selection, state
        /// times, view and selection are refreshed in that order.
        /// </summary>
        public void LoadSettings(CarData_Settings_FxxConfig settings, List<string> portNames)
        {
            // Clearing the selection before the items means Ports_SelectionChanged sees -1 and
            // ignores it.
            cbPorts.SelectedIndex = -1;
            cbPorts.Items.Clear();
            foreach (var name in portNames)
            {
                cbPorts.Items.Add(name);
            }

            // Assigned before SelectedState, so the RefreshSelection that the setter triggers
            // reads the new config's LED 0.
            FxxConfig = settings;
            SelectedState = new Tuple<int, int>(0, 0);
            // Any stored time that differs from what a box showed raises StateTime_ValueChanged.
            // That handler writes the time back and copies it into every LED's duration for that
            // state.
            RefreshStateTimes();
            RefreshView();
            RefreshSelection();
        }

        public void UnloadSettings()
        {
            // After this, ActiveStates and ActiveLEDs report 1, and the refresh methods and
            // editing handlers return early.
            FxxConfig = null;
        }

        private void Ports_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An index of -1 comes from clearing or loading an LED with no port, and it must not
            // overwrite AttachedPort.
            if (cbPorts.SelectedIndex < 0 || FxxConfig == null) return;
            FxxConfig.LED[SelectedState.Item1].AttachedPort = cbPorts.SelectedIndex;
        }
    }
}
