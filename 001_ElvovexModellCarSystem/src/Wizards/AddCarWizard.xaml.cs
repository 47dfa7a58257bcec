/*
 * Collects a new car's decoder address, name, description and icon in one window and hands them
 * back through CarData only when the wizard is accepted. The constructor builds a blank CarData
 * and a scanner on the master's RF port. ScanControl_Click starts or stops that scanner, and its
 * events fill a progress bar and a list of found decoders through the dispatcher. Picking a found
 * decoder stops the scan and fills the text boxes and the address; text edits and icon choices
 * write straight into the same CarData. Accept runs Verify before setting DialogResult, and
 * OnClosed stops the scanner and drops CarData on every other way out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using MahApps.Metro.Controls;

using IxveTor.Communication;
using IxveTor.Data;
using IxveTor.Data.Car;
using IxveTor.Controls.Dialogs;
using IxveTor.Controls.Text;

namespace _Elvovex_Modell__Car_System.Wizards
{
    public partial class AddCarWizard : MetroWindow
    {
        #region Property
        /// <summary>
        /// Null unless the wizard was accepted (after Cancel and after the window's own close), so
        /// callers can tell an aborted wizard from an accepted one by this property.
        /// </summary>
        public CarData CarData { get; private set; }

        /// <summary>
        /// Created once per window and stopped on every close path, so one scan never outlives the
        /// wizard.
        /// </summary>
        private AddCarWizard_Scanner Scanner { get; set; }

        #endregion

        #region Constructor

        public AddCarWizard()
        {
            InitializeComponent();

            // CarData
            CarData = new CarData();
            // Settings must exist before the fields below are set and before InitIcons, which
            // reads IconName for the first preview.
            CarData.Settings = new CarData_Settings(true);

            // Address 0 is below the minimum Verify accepts, so a car cannot be accepted until a
            // found decoder has been selected.
            CarData.Address = 0;
            CarData.Settings.General.Name = "";
            CarData.Settings.General.Description = "";
            CarData.Settings.General.IconName = "";

            // Scannner
            Scanner = new AddCarWizard_Scanner(CarSystem.Master.RFPort);
            // Both handlers are attached before any Start call, so no found decoder or progress
            // value is missed.
            Scanner.DecoderFound += Scanner_DecoderFound;
            Scanner.ProgressChanged += Scanner_ProgressChanged;

            InitIcons();
        }

        /// <summary>
        /// Rebuilds the icon menu: the first entry opens a file dialog, and each later entry is one
        /// category submenu holding that category's preset icons.
        /// </summary>
        private void InitIcons()
        {
            iconsView.Items.Clear();

            StackPanel selectCustomIconPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center
            };
            selectCustomIconPanel.Children.Add(new Image
            {
                Source = (BitmapImage)FindResource("Icon_FileBlue"),
                Height = 30,
                VerticalAlignment = VerticalAlignment.Center
            });
            selectCustomIconPanel.Children.Add(new TextBlock
            {
                Text = (string)TryFindResource("AddCarWizard_Label_IconSelection_Custom"),
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            });

            MenuItem selectCustomIcon = new MenuItem
            {
                Header = selectCustomIconPanel,
                Height = 40
            };
            selectCustomIcon.Click += SelectCustomIcon_Click;
            iconsView.Items.Add(selectCustomIcon);

            // Every category must hold at least one icon, because First() below throws
            // InvalidOperationException on an empty category.
            foreach (KeyValuePair<string, Dictionary<string, BitmapImage>> categorie in IxveTor.Resources.Graphics.CarIcons.CarIcons.Standard)
            {
                StackPanel categorieIconPanel = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    VerticalAlignment = VerticalAlignment.Center
                };
                categorieIconPanel.Children.Add(new Image
                {
                    Source = categorie.Value.First().Value,
                    Height = 30,
                    VerticalAlignment = VerticalAlignment.Center
                });
                categorieIconPanel.Children.Add(new TextBlock
                {
                    Text = categorie.Key,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(10, 0, 0, 0)
                });

                MenuItem categorieIcons = new MenuItem
                {
                    Header = categorieIconPanel,
                    Height = 40
                };

                foreach (KeyValuePair<string, BitmapImage> icon in categorie.Value)
                {
                    // The Tag joins "CarIcon_", the category key and the icon key with no
                    // separator, for example category "Bus" and icon "2" give "CarIcon_Bus2";
                    // PresetIcon_Click stores this string as IconName.
                    MenuItem selectIcon = new MenuItem
                    {
                        Header = new Image
                        {
                            HorizontalAlignment = HorizontalAlignment.Stretch,
                            Source = icon.Value,
                            Tag = "CarIcon_" + categorie.Key + icon.Key
                        },
                        Height = 60
                    };
                    selectIcon.Click += PresetIcon_Click;
                    RenderOptions.SetBitmapScalingMode((Image)selectIcon.Header, BitmapScalingMode.HighQuality);

                    categorieIcons.Items.Add(selectIcon);
                }
                iconsView.Items.Add(categorieIcons);
                // The preview shows the icon stored under the current IconName, which is empty
                // right after construction, and the library is collapsed again.
                iconPreview.Source = StorageManager.Icons.Get(CarData.Settings.General.IconName);
                CloseSelection_Click(null, null);
            }
        }

        #endregion

        #region EventHandling

        /// <summary>
        /// Methode wird aufgerufen, wenn der Benutzer ein benutzerdefiniertes Autosymbol aus dem Dateisystem auswählen möchte.
        /// </summary>
        private void SelectCustomIcon_Click(object sender, RoutedEventArgs e)
        {
            // Sanity check
            if (CarData.Settings.General == null) return;

            // The WinForms dialog is disposed when the using block ends, whether or not a file was
            // chosen.
            using (System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog())
            {
                openFileDialog.Filter = (string)TryFindResource("AddCarWizard_IconSelection_FileFilter");
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Holen Sie sich den eingebetteten Dateinamen des Symbols
                    CarData.Settings.General.IconName = StorageManager.Icons.Add(openFileDialog.FileName);

                    // Preview aktualisieren
                    CloseSelection_Click(null, null);
                }
                else
                {
                    // Setzen Sie IconName auf leer, um das Standardsymbol zu verwenden
                    CarData.Settings.General.IconName = "";
                }
                // Runs for both outcomes, so after a cancelled dialog the preview falls back to
                // the icon for an empty name.
                iconPreview.Source = StorageManager.Icons.Get(CarData.Settings.General.IconName);
            }
        }

        /// <summary>
        /// Methode wird aufgerufen, wenn der Benutzer ein Autosymbol aus der Konfigurationsbibliothek auswählen möchte.
        /// </summary>
        private void OpenSelection_Click(object sender, RoutedEventArgs e)
        {
            // Open and close swap the same two buttons and the same two views, so exactly one of
            // preview and library is visible at a time.
            btOpenSelection.Visibility = Visibility.Collapsed;
            btCloseSelection.Visibility = Visibility.Visible;

            iconPreview.Visibility = Visibility.Collapsed;
            iconsViewHost.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Methode blendet die Symbolbibliothek aus und zeigt wieder die Vorschau an.
        /// </summary>
        private void CloseSelection_Click(object sender, RoutedEventArgs e)
        {
            btOpenSelection.Visibility = Visibility.Visible;
            btCloseSelection.Visibility = Visibility.Collapsed;

            iconPreview.Visibility = Visibility.Visible;
            iconsViewHost.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Methode wird aufgerufen, sobald ein neues Symbol für das Auto ausgewählt wurde, und versteckt die Icon-Bibliothek vor der Vorschau neu.
        /// </summary>
        private void PresetIcon_Click(object sender, RoutedEventArgs e)
        {
            // Only preset menu items whose Header is an Image with a string Tag get here; any
            // other sender is ignored and IconName stays unchanged.
            MenuItem mi = sender as MenuItem;
            if (mi != null)
            {
                // Abrufen der ausgewählten Symbolinformationen aus dem Tag der übergeordneten Symbolleiste (der eigentliche Schaltflächeninhalt)
                Image imageSrc = mi.Header as Image;
                if (imageSrc != null)
                {
                    string iconTag = (string)imageSrc.Tag;
                    string groupName = IxveTor.Resources.Graphics.CarIcons.CarIcons.GetGroup(iconTag);
                    string iconName = IxveTor.Resources.Graphics.CarIcons.CarIcons.GetIndex(iconTag);

                    // Schreiben Sie ausgewählte Symbolinformationen in die CarData-Datei
                    CarData.Settings.General.IconName = iconTag;

                    // Vorschau aktualisieren
                    iconPreview.Source = StorageManager.Icons.Get(CarData.Settings.General.IconName);
                    CloseSelection_Click(null, null);
                }
            }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Name and Description reach CarData only through this handler, matched by control name; a
        /// box with any other name, including tbGroup, changes nothing here.
        /// </summary>
        private void TextProperty_Changed(object sender, TextChangedEventArgs e)
        {
            LabeledTextBox senderTextBox = sender as LabeledTextBox;
            if (senderTextBox != null)
            {
                switch (senderTextBox.Name)
                {
                    case "tbName":
                        CarData.Settings.General.Name = senderTextBox.Text;
                        break;
                    case "tbDescription":
                        CarData.Settings.General.Description = senderTextBox.Text;
                        break;
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// Methode wird aufgerufen, wenn ein Dialog-Button betätigt wurde. Bei Abbrechen werden keine Daten zurückgegeben, bei Übernehmen wird der Datensatz vor dem Schließen geprüft.
        /// </summary>
        private void DialogControls_ControlClicked(ControlButton button)
        {
            // Any dialog button stops a running scan first and resets the scan button, so the
            // scanner is never left running behind a closed or verifying window.
            if (Scanner.IsActive)
            {
                // Setze die Suche zurück
                btScanControl.Text = (string)TryFindResource("AddCarWizard_Label_ScanControl_Start");
                btScanControl.Icon = (BitmapImage)FindResource("Icon_Search");
                Scanner.Stop();
            }
            switch (button)
            {
                case ControlButton.Cancel:
                    // Cancel clears CarData before closing; OnClosed would clear it too, because
                    // DialogResult stays unset.
                    CarData = null;
                    Close();
                    break;
                case ControlButton.Accept:
                    // Checken, ob plausibler Datensatz
                    if (Verify() == false) return;
                    // Setting DialogResult on a window shown with ShowDialog closes it, and
                    // OnClosed then keeps CarData because the result is true.
                    DialogResult = true;
                    break;
                default:
                    Close();
                    break;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, so only one error overlay is
        /// shown: an address of 0, 1 or 2 is rejected before duplicates are looked up, and a
        /// duplicate is reported before a missing name.
        /// </summary>
        public bool Verify()
        {
            if (CarData.Address < 3)
            {
                OverlayDialog.Display(this, (OverlayDialogConfig)TryFindResource("AddCarWizard_ErrorDialog_AddressInvalid"));
                return false;

            }
            if (CarSystem.Garage.Contains(CarData.Address))
            {
                OverlayDialog.Display(this, (OverlayDialogConfig)TryFindResource("AddCarWizard_ErrorDialog_AddressDuplicate"));
                return false;
            }
            if (CarData.Settings.General.Name == "")
            {
                OverlayDialog.Display(this, (OverlayDialogConfig)TryFindResource("AddCarWizard_ErrorDialog_NameMissing"));
                return false;
            }

            return true;
        }

        /// <summary>
        /// However the window closes, the scan stops; unless it was accepted, no car is returned.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            Scanner.Stop();
            if (DialogResult != true)
                CarData = null;

            base.OnClosed(e);
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Acts as a toggle: a running scan is stopped, otherwise the list, the progress display
        /// and all CarData fields are cleared before a new scan starts.
        /// </summary>
        private void ScanControl_Click(object sender, RoutedEventArgs e)
        {
            if (Scanner.IsActive)
            {
                btScanControl.Text = (string)TryFindResource("AddCarWizard_Label_ScanControl_Start");
                btScanControl.Icon = (BitmapImage)FindResource("Icon_Search");
                Scanner.Stop();
            }
            else
            {
                // Prepare User Interface
                scanProgressBar.Value = 0;
                scanProgressText.Text = "";
                // Clearing the list also clears its selection, and FoundCars_SelectionChanged
                // returns early on index -1, so the reset does not refill the fields.
                foundCars.Items.Clear();

                // Prepared CarData
                CarData.Address = 0;
                CarData.Settings.General.Name = "";
                CarData.Settings.General.Description = "";
                CarData.Settings.General.IconName = "";

                // Clearing tbName and tbDescription also reaches CarData through
                // TextProperty_Changed, matching the reset fields above.
                tbName.Text = "";
                tbDescription.Text = "";
                tbGroup.Text = "";

                btScanControl.Text = (string)TryFindResource("AddCarWizard_Label_ScanControl_Stop");
                btScanControl.Icon = (BitmapImage)FindResource("Icon_Offline");
                Scanner.Start();
            }
        }

        private void Scanner_ProgressChanged(int progress)
        {
            // Invoke runs the update on the window's thread and waits for it, so the handler can
            // be raised from any thread without touching the controls directly.
            this.Dispatcher.Invoke(() =>
            {
                scanProgressBar.Value = progress;
                scanProgressText.Text = progress + " / 4094";

                // The last address ends the scan: the button stops it and offers a new one.
                if (progress == 4093 && Scanner.IsActive)
                    ScanControl_Click(null, null);
            });
        }

        private void Scanner_DecoderFound(ushort address, string name)
        {
            // The address is stored as a boxed ushort in Tag, and FoundCars_SelectionChanged
            // unboxes it as exactly that type; storing any other integer type would make that cast
            // throw InvalidCastException.
            this.Dispatcher.Invoke(() =>
            {
                ListBoxItem item = new ListBoxItem();
                item.Content = name;
                item.FontSize = 14;
                item.FontFamily = new System.Windows.Media.FontFamily(new Uri("pack://application:,,,/"), "./Fonts/#Audi Type Screen");
                item.Tag = address;
                foundCars.Items.Add(item);
            });
        }

        private void FoundCars_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Also guards against the selection reset that Items.Clear causes when a new scan
            // starts.
            if (foundCars.SelectedIndex < 0 || foundCars.SelectedItem == null) return;
            // Choosing a car ends the search, so later scan results cannot add to the list behind
            // the selection.
            if (Scanner.IsActive)
            {
                btScanControl.Text = (string)TryFindResource("AddCarWizard_Label_ScanControl_Start");
                btScanControl.Icon = (BitmapImage)FindResource("Icon_Search");
                Scanner.Stop();
            }

            ListBoxItem selected = foundCars.SelectedItem as ListBoxItem;
            if (selected != null)
            {
                // Setting the boxes' text also updates Name and Description in CarData through
                // TextProperty_Changed; only the address is written directly.
                tbName.Text = (string)selected.Content;
                tbDescription.Text = "Fahrzeug mit Decoderadresse [" + (ushort)selected.Tag + "]";
                tbGroup.Text = "PKW";
                CarData.Address = (ushort)selected.Tag;
            }
        }

        #endregion
    }
}
