/*
 * Edits a car's general settings (name, description, scale, LED mode and icon) on a working copy
 * and writes that copy back to the selected car on save. Load clones the selected car's general
 * settings into UserData and fills the controls. LED mode and icon clicks change that copy at
 * once, while the three text boxes reach it only in Verify. SavePending compares the copy and the
 * text boxes with the stored settings. Save puts a clone of the copy back on the selected car and
 * persists the General section, so callers need Load first and Verify before Save, and Unload
 * drops the copy.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MahApps.Metro.Controls;
using _Elvovex_Modell__Car_System;
using IxveTor.Controls.Buttons;
using IxveTor.Controls.Dialogs;
using IxveTor.Data.Car;
using IxveTor.Data.Car.Settings;
using IxveTor.Resources.Graphics.CarIcons;

namespace _Elvovex_Modell__Car_System.MenuItems.Decoder
{
    public class Settings_PortMapping_UserData
    {
        public int CarAddress { get; set; }

        public CarData_Settings_PortMapping[] PortMapping { get; set; }
        public CarData_Settings_PortMappingE[] PortMappingE { get; set; }
    }

    public partial class Settings_General : UserControl, ICarSettings_UI
    {
        /// <summary>
        /// Working copy created by Load and set to null by Unload. Verify, Save, SavePending,
        /// PresetIcon_Click and LEDMode_Click use it without a null check, so they rely on Load
        /// having run; SelectCustomIcon_Click checks it first.
        /// </summary>
        private Settings_General_UserData UserData { get; set; }

        public Settings_General()
        {
            this.InitializeComponent();
        }

        #region ICarSettings_UI Implementation

        public bool SavePending
        {
            get
            {
                var storedData = CarSystem.Garage.SelectedCar;
                // With no selected car there is nothing to save. Otherwise scale is compared as
                // text, so typing "08" over a stored 8 counts as pending, because "08" differs
                // from "8".
                if (storedData == null) return false;

                // The text boxes reach UserData only in Verify, so they are compared with it here.
                return !CarData_Settings_General.Compare(UserData.GeneralSettings, CarSystem.Garage.SelectedCar.Settings.General)
                    || tbName.Text != UserData.GeneralSettings.Name || tbDescription.Text != UserData.GeneralSettings.Description
                    || tbScale.Text != UserData.GeneralSettings.Scale.ToString();
            }
        }

        public void Load()
        {
            CarData selectedCar = CarSystem.Garage.SelectedCar;

            UserData = new Settings_General_UserData()
            {
                CarAddress = selectedCar.Address,
                GeneralSettings = selectedCar.Settings.General.Clone()
            };

            tbName.Text = UserData.GeneralSettings.Name;
            tbDescription.Text = UserData.GeneralSettings.Description;
            tbScale.Text = UserData.GeneralSettings.Scale.ToString();

            // Only the radio button whose index equals the stored mode is checked, so a mode
            // outside 0-3 leaves all four unchecked. Each rbLEDMode_ name must exist, or the cast
            // yields null and setting IsChecked throws.
            int mode = UserData.GeneralSettings.LEDMode;
            for (int i = 0; i < 4; ++i)
            {
                ((RadioButton)this.FindName("rbLEDMode_" + i)).IsChecked = (i == mode);
            }

            // Clearing first keeps repeated Load calls from stacking duplicate menus.
            iconsView.Items.Clear();

            StackPanel headerPanel = new StackPanel() { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };

            headerPanel.Children.Add(new Image() { Source = (BitmapImage)this.FindResource("Icon_FileBlue"), Height = 30, VerticalAlignment = VerticalAlignment.Center });
            headerPanel.Children.Add(new TextBlock() { Text = (string)this.TryFindResource("DecoderSettings_General_CarIcon_Custom"), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(10, 0, 0, 0) });

            // The first entry opens the file dialog for a custom icon instead of a preset list.
            MenuItem main = new MenuItem() { Header = headerPanel, Height = 40 };
            main.Click += this.SelectCustomIcon_Click;

            iconsView.Items.Add(main);

            foreach (var category in CarIcons.Standard)
            {
                headerPanel = new StackPanel() { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };

                // Each category header shows its first icon, so First() throws for a category with
                // no icons.
                headerPanel.Children.Add(new Image() { Source = category.Value.First().Value, Height = 30, VerticalAlignment = VerticalAlignment.Center });
                headerPanel.Children.Add(new TextBlock() { Text = category.Key, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(10, 0, 0, 0) });

                main = new MenuItem() { Header = headerPanel, Height = 40 };

                foreach (var icon in category.Value)
                {
                    // The tag becomes the stored icon name in PresetIcon_Click; category key "A"
                    // and icon key "1" give "CarIcon_A1".
                    MenuItem content = new MenuItem() { Header = new Image() { HorizontalAlignment = HorizontalAlignment.Stretch, Source = icon.Value, Tag = "CarIcon_" + category.Key + icon.Key }, Height = 60 };
                    content.Click += this.PresetIcon_Click;
                    RenderOptions.SetBitmapScalingMode((Image)content.Header, BitmapScalingMode.HighQuality);

                    main.Items.Add(content);
                }

                iconsView.Items.Add(main);

                // These two calls sit inside the loop, so they run once per category and not at
                // all when CarIcons.Standard is empty; the last run leaves the preview visible and
                // the list hidden.
                iconPreview.Source = StorageManager.Icons.Get(UserData.GeneralSettings.IconName);
                CloseSelection_Click(null, null);
            }
        }

        private void PresetIcon_Click(object sender, RoutedEventArgs e)
        {
            MenuItem sel;
            if ((sel = sender as MenuItem) != null)
            {
                Image header;

                if ((header = sel.Header as Image) != null)
                {
                    string name = (string)header.Tag;
                    
                    CarIcons.GetGroup(name);
                    CarIcons.GetIndex(name);

                    // Written straight into UserData, so SavePending sees the change without
                    // Verify; the preview then reloads from the name and the list closes.
                    UserData.GeneralSettings.IconName = name;

                    iconPreview.Source = StorageManager.Icons.Get(UserData.GeneralSettings.IconName);
                    CloseSelection_Click(null, null);
                }
            }
        }

        public void Unload()
        {
            // After clearing the fields and dropping the working copy, Load must run again before
            // the control is used.
            tbName.Text = "";
            tbDescription.Text = "";
            tbGroup.Text = "";
            tbScale.Text = "";

            UserData = null;
        }

        public bool Verify()
        {
            #region Do Field Checks
            // Checks run in order and return at the first failure, showing one overlay dialog on
            // the main window. UserData is written only after all of them pass, so a failed Verify
            // leaves it unchanged.
            if (tbName.Text == "")
            {
                OverlayDialog.Display((MetroWindow)Application.Current.MainWindow, (OverlayDialogConfig)this.TryFindResource("DecoderSettings_General_ErrorDialog_NameNull"));
                return false;
            }

            if (tbDescription.Text == "")
            {
                OverlayDialog.Display((MetroWindow)Application.Current.MainWindow, (OverlayDialogConfig)this.TryFindResource("DecoderSettings_General_ErrorDialog_DescriptionNull"));
                return false;
            }

            if (tbGroup.Text == "")
            {
                OverlayDialog.Display((MetroWindow)Application.Current.MainWindow, (OverlayDialogConfig)this.TryFindResource("DecoderSettings_General_ErrorDialog_GroupNull"));
                return false;
            }

            if (tbScale.Text == "")
            {
                OverlayDialog.Display((MetroWindow)Application.Current.MainWindow, (OverlayDialogConfig)this.TryFindResource("DecoderSettings_General_ErrorDialog_ScaleNull"));
                return false;
            }

            int scale;
            // Non-numeric text or text outside the Int32 range fails TryParse and gets the same
            // range dialog as a parsed value outside 1-120. For example, "0" and "121" are
            // rejected, while "1" and "120" are accepted.
            if (Int32.TryParse(tbScale.Text, out scale))
            {
                if (scale < 1 || scale > 120)
                {
                    OverlayDialog.Display((MetroWindow)Application.Current.MainWindow, (OverlayDialogConfig)this.TryFindResource("DecoderSettings_General_ErrorDialog_ScaleRange"));
                    return false;
                }
            }
            else
            {
                OverlayDialog.Display((MetroWindow)Application.Current.MainWindow, (OverlayDialogConfig)this.TryFindResource("DecoderSettings_General_ErrorDialog_ScaleRange"));
                return false;
            }
            #endregion

            UserData.GeneralSettings.Name = tbName.Text;
            UserData.GeneralSettings.Description = tbDescription.Text;
            // The text already parsed above, so this conversion gives the same value.
            UserData.GeneralSettings.Scale = Convert.ToInt32(tbScale.Text);

            return true;
        }

        public void Save()
        {
            // Takes UserData as it stands, so text box edits are kept only if Verify ran first.
            // The clone is placed on the selected car before SaveCarSettings persists the General
            // section.
            CarSystem.Garage.SelectedCar.Settings.General = UserData.GeneralSettings.Clone();
            CarSystem.Garage.SaveCarSettings(CarSettings.General);
        }

        #endregion

        private void SelectCustomIcon_Click(object sender, RoutedEventArgs e)
        {
            // Clicks after Unload find UserData null and do nothing.
            if (UserData != null && UserData.GeneralSettings != null)
            {
                using (System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog())
                {
                    ofd.Filter = "Bilddateien(*.BMP; *.JPG; *.PNG)|*.BMP;*.JPG;*.PNG";
                    // The overlay covers the main window while the modal WinForms dialog is open
                    // and is removed whatever the result.
                    CarSystem.UI.MainWindow.OverlayEnabled = true;
                    
                    System.Windows.Forms.DialogResult result = ofd.ShowDialog();

                    CarSystem.UI.MainWindow.OverlayEnabled = false;

                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        // Stores the name Icons.Add returns for the chosen file, not the file
                        // path.
                        UserData.GeneralSettings.IconName = StorageManager.Icons.Add(ofd.FileName);
                        this.CloseSelection_Click(null, null);
                    }
                    else
                    {
                        // Cancelling drops any previously chosen icon and leaves the selection
                        // list open.
                        UserData.GeneralSettings.IconName = "";
                    }

                    // In both cases the preview is refreshed from the new IconName.
                    iconPreview.Source = StorageManager.Icons.Get(UserData.GeneralSettings.IconName);
                }
            }
        }

        private void OpenSelection_Click(object sender, RoutedEventArgs e)
        {
            // Swaps the two buttons and shows the icon list in place of the preview;
            // CloseSelection_Click does the exact reverse.
            btOpenSelection.Visibility = Visibility.Hidden;
            btCloseSelection.Visibility = Visibility.Visible;

            iconPreview.Visibility = Visibility.Hidden;
            iconsViewHost.Visibility = Visibility.Visible;
        }

        private void CloseSelection_Click(object sender, RoutedEventArgs e)
        {
            btOpenSelection.Visibility = Visibility.Visible;
            btCloseSelection.Visibility = Visibility.Hidden;

            iconPreview.Visibility = Visibility.Visible;
            iconsViewHost.Visibility = Visibility.Hidden;
        }

        private void LEDMode_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag must hold the mode number as a string, and a tag that isn't a
            // string converts to 0. The mode goes into UserData at once, so SavePending sees it
            // without Verify.
            int mode = Convert.ToInt32((sender as RadioButton).Tag as string);

            UserData.GeneralSettings.LEDMode = mode;
        }
    }
}
