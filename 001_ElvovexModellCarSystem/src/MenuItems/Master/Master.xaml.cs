/*
 * Edits 480 numeric entries held by the RF master controller, plus a mode chosen in cbMode. The 30
 * groups of 16 text boxes are built in code the first time the page becomes visible; box N is
 * registered as tbVal_N, carries N in its Tag and maps to hsiMapping[N]. ReadMapping fills the
 * boxes from 120 controller records of four 12-bit values each, and the text-changed handler keeps
 * hsiMapping in step with the boxes. Save_Click writes all 120 records on a background task,
 * stores the mode, asks the controller to save and reads everything back.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IxveTor.Controls.Dialogs;
using IxveTor;
using IxveTor.Communication;
using System.Collections.Generic;
using System.Linq;

namespace _Elvovex_Modell__Car_System.MenuItems.Master
{
    public partial class Master : UserControl, IMenuItem
    {
        /// <summary>
        /// One entry per box, at index record * 4 + slot; null means unassigned or invalid. It is
        /// allocated by the first ReadMapping.
        /// </summary>
        private int?[] hsiMapping;
        /// <summary>
        /// Mode index mirrored in cbMode.SelectedIndex; it is read from and written to the
        /// controller along with the mapping.
        /// </summary>
        private int hsiMode;

        /// <summary>
        /// Set by any key press in a value box, by Reset, auto-fill and a mode change, and cleared
        /// after a save; Back_Click uses it to offer saving before leaving.
        /// </summary>
        private bool savePending = false;

        public Master()
        {
            InitializeComponent();

            CarSystem.UI.Master.Main = this;
        }

        /// <summary>
        /// Rereads the controller only when the boxes already exist; on the first visit
        /// HSI_IsVisibleChanged builds and fills them instead.
        /// </summary>
        public void Load()
        {
            savePending = false;

            if(FindName("tbVal_0") != null)
            {
                ReadMapping();
            }
        }

        private async void HSI_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Checks the page's own IsVisible rather than the event value; the tbVal_0 lookup
            // makes the build run once, since SetupUI registers that name.
            if (IsVisible)
			{
                if(FindName("tbVal_0") == null)
				{
                    // Each awaited empty operation lets work already queued on the dispatcher run
                    // before the code continues.
                    await Dispatcher.InvokeAsync(() =>
                    {
                        return;
                    });

                    await Dispatcher.InvokeAsync(() =>
                    {
                        // ugSettings is shown only after the boxes are built and filled.
                        SetupUI();
                        ReadMapping();
                        ugSettings.Visibility = Visibility.Visible;
                    });

                    await Dispatcher.InvokeAsync(() =>
                    {
                        return;
                    });
                }
			}
        }

        /// <summary>
        /// Creates 6 rows by 5 columns of group boxes, each a 4 by 4 grid of label and box pairs
        /// over 8 columns, with the half-width columns holding labels. nr runs on across all
        /// groups, so the zero-based group g holds boxes 16g to 16g + 15.
        /// </summary>
        private void SetupUI()
        {
            int nr = 0;

            for (int y = 0; y < 6; y++)
			{
                for (int x = 0; x < 5; x++)
				{
                    GroupBox gbOutput = new GroupBox() { Margin = new Thickness(2) };
                    Grid grid = new Grid();
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(.5, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(.5, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(.5, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(.5, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    gbOutput.Content = grid;

                    for (int i = 0; i < 16; i++)
                    {
                        TextBox tb = new TextBox()
                        {
                            TextAlignment = TextAlignment.Center,
                            HorizontalAlignment = HorizontalAlignment.Stretch,
                            MinWidth = 50,
                            Text = "-",
                            MaxLength = 4,
                            Margin = new Thickness(0, 1, 0, 1),
                            Name = "tbVal_" + nr,
                            Tag = nr
                        };
                        // The handlers are attached after the initializer sets Text to "-", so
                        // creating the box raises no TextChanged before hsiMapping exists.
                        tb.TextChanged += ValueTextBox_TextChanged;
                        tb.KeyDown += ValueTextBox_KeyDown;
                        tb.GotKeyboardFocus += ValueTextBox_GotKeyboardFocus;
                        tb.LostKeyboardFocus += ValueTextBox_LostKeyboardFocus;
                        nr++;

                        TextBlock tbNr = new TextBlock()
                        {
                            Text = $"({(i + 1).ToString("00")})",
                            VerticalAlignment = VerticalAlignment.Center,
                            Margin = new Thickness(4, 0, 2, 0),
                            TextAlignment = TextAlignment.Center
                        };
                        // Pair i sits in row i / 4, with its label at column (i % 4) * 2 and its
                        // box just right of it; i = 5 goes to row 1, label column 2, box column 3,
                        // labelled (06).
                        Grid.SetColumn(tbNr, (i % 4) * 2);
                        Grid.SetRow(tbNr, i / 4);
                        Grid.SetColumn(tb, (i % 4) * 2 + 1);
                        Grid.SetRow(tb, i / 4);

                        // Elements created in code get no name registration of their own;
                        // RegisterName is what lets FindName("tbVal_N") find them later.
                        RegisterName(tb.Name, tb);
                        grid.Children.Add(tbNr);
                        grid.Children.Add(tb);
                    }

                    int nrHeader = ((y * 5) + x + 1);
                    // Header numbers run from 1 to 30; rows 0 to 2 (boxes 0 to 239) get the state
                    // text and rows 3 to 5 (boxes 240 to 479) get the battery text.
                    gbOutput.Header = $"{TryFindResource("MasterSettings_HSI_Module_Title")} {nrHeader} - {(y < 3 ? TryFindResource("MasterSettings_HSI_Module_State") : TryFindResource("MasterSettings_HSI_Module_Battery"))}";
                    ugHSI.Children.Add(gbOutput);
                }
			}
        }

        /// <summary>
        /// Anything that is not a whole number, an empty box included, goes back to "-" when focus
        /// leaves, and the text change then marks the entry unassigned.
        /// </summary>
        private void ValueTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;

            int val;
            if (tb != null && !Int32.TryParse(tb.Text, out val))
            {
                tb.Text = "-";
            }
        }

        /// <summary>
        /// Clears the "-" placeholder so typing starts in an empty box; the empty text counts as
        /// invalid until a number is typed.
        /// </summary>
        private void ValueTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;

            if (tb != null && tb.Text == "-")
            {
                tb.Text = "";
            }
        }

        private void ReadMapping()
        {
            // The array is kept from an earlier read, so a record whose read fails keeps the
            // values its boxes still show.
            hsiMapping ??= new int?[480];

            for (int i = 0; i < 120; i++)
            {
                byte[] data = CarSystem.Master.RF.Settings.HSI_Mapping(DataDir.Get, i);
                if (data != null)
                {
                    // Bytes 2 to 7 of the reply are joined little-endian into a 48-bit value
                    // holding four 12-bit slots. Example: bytes 2 and 3 of 0x34 and 0x12, with the
                    // rest 0, give slot 0 = 0x234 (564) and slot 1 = 1, which is below 3 and shows
                    // as "-".
                    ulong mapVal = 0;

                    for (int pos = 0; pos < 6; pos++)
                    {
                        mapVal |= (((ulong)data[pos + 2]) << (pos * 8));
                    }
                    for (int slot = 0; slot < 4; slot++)
                    {
                        int index = i * 4 + slot;

                        hsiMapping[index] = (int)((mapVal >> (slot * 12)) & 0xFFF);

                        // Dispatcher.Invoke is needed because ReadMapping also runs on the
                        // background task of Save_Click; on the UI thread the action runs
                        // directly.
                        Dispatcher.Invoke(() =>
                        {
                            TextBox tb = (TextBox)ugHSI.FindName("tbVal_" + index);
                            if (hsiMapping[index] < 3 || hsiMapping[index] > 0xFFE)
                            {
                                hsiMapping[index] = null;
                                tb.Text = "-";
                            }
                            else
                            {
                                tb.Text = $"{hsiMapping[index].Value}";
                            }

                            // Called directly because setting Text to the value it already holds
                            // raises no TextChanged; this keeps the border colour in step.
                            ValueTextBox_TextChanged(tb, null);
                        });
                    }
                }
            }
            // The mode is the first byte of the reply; with no reply it stays as it was. A value
            // with no matching combo entry falls back to entry 0.
            hsiMode = CarSystem.Master.RF.Settings.HSI_Mode(DataDir.Get, 0)?[0] ?? hsiMode;
            Dispatcher.Invoke(() =>
            {
                cbMode.SelectedIndex = hsiMode >= cbMode.Items.Count ? 0 : hsiMode;
            });
        }

        /// <summary>
        /// Return moves focus to the next control, which also runs the lost-focus check. Any key
        /// counts as an edit, even one that changes nothing.
        /// </summary>
        private void ValueTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            { 
                (sender as TextBox).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }

            savePending = true;
        }

        /// <summary>
        /// Keeps hsiMapping in step with the box text. Green means a number from 3 to 0xFFE, orange
        /// means "-" (unassigned), and red means anything else; every non-green case stores null.
        /// Called with null event args from ReadMapping and Reset_Click.
        /// </summary>
        private void ValueTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            int index = (int)tb.Tag;

            if (int.TryParse(tb.Text, out int val))
            {
                if(val < 3 || val > 0xFFE)
				{
                    tb.BorderBrush = Brushes.Red;
                    hsiMapping[index] = null;
                }
                else
				{
                    tb.BorderBrush = Brushes.Lime;
                    hsiMapping[index] = val;
                }
            }
            else
			{
                switch(tb.Text)
				{
                    case "-":
                        tb.BorderBrush = Brushes.Orange;
                        hsiMapping[index] = null;
                        break;
                    default:
                        tb.BorderBrush = Brushes.Red;
                        hsiMapping[index] = null;
                        break;
				}
			}
        }

        /// <summary>
        /// Only hides the page; the boxes, hsiMapping and hsiMode stay, and the next Load rereads
        /// the controller.
        /// </summary>
        public void Unload()
        {
            Visibility = Visibility.Collapsed;
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            // Only the negative button cancels; any other result clears all 480 boxes to
            // unassigned.
            if (OverlayDialog.Display(Application.Current.MainWindow, (OverlayDialogConfig)TryFindResource("DecoderSettings_ErrorDialog_ResetConfirmation")) == ControlButton.Negative)
            {
                return;
            }

            for(int i = 0; i < 480; i++)
			{
                TextBox tb = (TextBox)FindName("tbVal_" + i);
                tb.Text = "-";
                // Explicit call for boxes already showing "-", whose text does not change.
                ValueTextBox_TextChanged(tb, null);
            }
            savePending = true;
        }

        private bool Verify()
        {
            return true;
        }

        /// <summary>
        /// Each of the 120 records gets up to three write attempts, and a reply of exactly 8 bytes
        /// counts as success; unassigned entries are sent as 0.
        /// </summary>
        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            bool written = true;
            await Task.Run(() =>
            {
                for (int i = 0; i < 120; i++)
                {
                    int errCnt = 0;
                    do
                    {
                        ushort[] ids = new ushort[4];
                        for (int j = 0; j < 4; j++)
                            ids[j] = (ushort)(hsiMapping[i * 4 + j] != null ? hsiMapping[i * 4 + j] : 0);

                        byte[] recv = CarSystem.Master.RF.Settings.HSI_Mapping(DataDir.Set, i, ids);

                        if (recv == null || recv.Length != 8)
                        {
                            errCnt++;
                        }
                        else
                        {
                            // -1 marks success and ends the loop, while three failures leave
                            // errCnt at 3; fail, fail, succeed passes errCnt 0, 1 and 2 before the
                            // success.
                            errCnt = -1;
                            break;
                        }
                    } while (errCnt < 3);
                    // One failed record makes written false, but the remaining records are still
                    // sent.
                    written &= errCnt == -1;
                }

                // The mode, the controller save and the read-back run whether or not every record
                // was written; the read-back refreshes the boxes from what the controller now
                // holds.
                CarSystem.Master.RF.Settings.HSI_Mode(DataDir.Set, hsiMode);

                CarSystem.Master.RF.Settings.Save(IxveTor.Communication.Controller_RF_Settings.Settings.HSI_Mapping);

                ReadMapping();
            });
            // Runs after the background task completes, back on the calling thread. A record that
            // was not written leaves the page unsaved and shows no success.
            if (!written)
                return;
            savePending = false;

            CarSystem.UI.MainWindow.ShowNotification((string)TryFindResource("MasterSettings_Notification_SaveDone_Title"),
                                      (string)TryFindResource("MasterSettings_Notification_SaveDone_Content"),
                                                   (BitmapImage)Application.Current.Resources["Icon_OK_Green"],
                                                                                            300,
                                                                                             75,
                                                                                             20,
                                                                                             80,
                                                                                           2000, 1000);
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            if(savePending)
            {
                // The Neutral button on this dialog means "save and leave"; any other choice leaves
                // without saving.
                if (OverlayDialog.Display(Application.Current.MainWindow, (OverlayDialogConfig)TryFindResource("DecoderSettings_ErrorDialog_SavePending")) == ControlButton.Neutral)
                {
                    if (Verify())
                    {
                        // Save_Click is async void and returns at its first await, so Unload hides
                        // the page while the writes are still running; any success notice comes
                        // later.
                        Save_Click(new object(), new RoutedEventArgs());
                        Unload();
                    }
                    return;
                }
            }

            Unload();
        }

        private void AutoFillState_Click(object sender, RoutedEventArgs e)
        {
            // The car keys are sorted ascending and placed in boxes 0 to 239; boxes past the
            // number of cars become "-", and only the first 240 keys fit.
            List<int> keys = CarSystem.Garage.Cars.Keys.ToList();
            keys.Sort();

            for (int i = 0; i < 240; i++)
            {
                if (i < CarSystem.Garage.Cars.Count)
                {
                    ((TextBox)FindName("tbVal_" + i)).Text = keys[i].ToString();
                    hsiMapping[i] = keys[i];
                }
                else
                {
                    ((TextBox)FindName("tbVal_" + i)).Text = "-";
                    hsiMapping[i] = null;
                }
            }
            savePending = true;
        }

        /// <summary>
        /// Puts the same sorted key list into boxes 240 to 479, so a car holds the same position in
        /// both halves; the key at sorted position 0 lands in boxes 0 and 240.
        /// </summary>
        private void AutoFillBattery_Click(object sender, RoutedEventArgs e)
        {
            List<int> keys = CarSystem.Garage.Cars.Keys.ToList();
            keys.Sort();

            for (int i = 0; i < 240; i++)
            {
                if (i < CarSystem.Garage.Cars.Count)
                {
                    ((TextBox)FindName("tbVal_" + (i + 240))).Text = keys[i].ToString();
                    hsiMapping[i + 240] = keys[i];
                }
                else
                {
                    ((TextBox)FindName("tbVal_" + (i + 240))).Text = "-";
                    hsiMapping[i + 240] = null;
                }
            }
            savePending = true;
        }

        private void HSIMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbMode != null)
            {
                // SelectedIndex is -1 when nothing is selected; that case keeps the previous mode.
                // Showing the mode just read changes nothing, so only another mode is pending.
                if (cbMode.SelectedIndex >= 0)
                {
                    savePending |= hsiMode != cbMode.SelectedIndex;
                    hsiMode = cbMode.SelectedIndex;
                }
            }
        }
    }
}
