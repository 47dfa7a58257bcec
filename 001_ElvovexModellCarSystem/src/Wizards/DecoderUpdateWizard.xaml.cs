/*
 * Checks a car's decoder firmware when the window loads, then either reports it as up to date or
 * runs a firmware update while showing the updater's progress. Loaded looks up the decoder
 * controller by the car's address in CarSystem.Master.Decoder and compares its checksum against
 * FWData. StartUpdate runs Controller_Updater on a worker task. Updater state events drive three
 * text lines, two arcs and an icon through Dispatcher-marshalled helpers. The caller reads
 * UpdaterResult after the window closes.
 */
using IxveTor.Communication;
using IxveTor.Data.Car;
using IxveTor.Firmware;
using MahApps.Metro.Controls;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace _Elvovex_Modell__Car_System.Wizards
{
    /// <summary>
    /// Interaktionslogik für DecoderUpdateWizard.xaml
    /// </summary>
    public partial class DecoderUpdateWizard : MetroWindow
    {
        /// <summary>
        /// Gets or sets the car
        /// </summary>
        /// <value>
        /// The car
        /// </value>
        private CarData CarData { get; set; }

        /// <summary>
        /// Gets or sets the decoder.
        /// </summary>
        /// <value>
        /// The decoder controller.
        /// </value>
        private Controller_DEC Decoder { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DecoderUpdateWizard"/> class.
        /// </summary>
        /// <param name="carData">The car data.</param>
        public DecoderUpdateWizard(CarData carData)
        {
            InitializeComponent();
            CarData = carData;
            header.Header = CarData.Settings.General.Name;
        }

        /// <summary>
        /// Sets the progress arc.
        /// </summary>
        /// <param name="id">The arc id.</param>
        /// <param name="value">The value.</param>
        private void SetProgressArc(int id, double value)
        {
            // Dispatcher.Invoke runs the change synchronously on the UI thread, so updater
            // callbacks can call this from the worker task. Arc 0 steps through the phases and arc
            // 1 shows progress within a phase; any id other than 0 or 1 changes nothing.
            Dispatcher.Invoke(() =>
            {
                switch (id)
                {
                    case 0: arc_0.EndAngle = value; break;
                    case 1: arc_1.EndAngle = value; break;
                }
            });
        }

        /// <summary>
        /// Sets the progress text.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <param name="text">The text.</param>
        private void SetProgressText(int line, string text)
        {
            // Line indexes 0, 1 and 2 map to tbLine1, tbLine2 and tbLine3; any other index is
            // ignored.
            Dispatcher.Invoke(() =>
            {
                switch (line)
                {
                    case 0: tbLine1.Text = text; break;
                    case 1: tbLine2.Text = text; break;
                    case 2: tbLine3.Text = text; break;
                }
            });
        }

        /// <summary>
        /// Sets the icon source.
        /// </summary>
        /// <param name="name">The name.</param>
        private void SetIconSource(string name)
        {
            Dispatcher.Invoke(() =>
            {
                // An empty name clears the icon. Any other name must be an existing BitmapImage
                // resource, because FindResource throws for a missing key.
                icon.Source = name != "" ? (BitmapImage)FindResource(name) : null;
            });
        }

        /// <summary>
        /// Handles the Loaded event of the UpdaterWizard control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void UpdaterWizard_Loaded(object sender, RoutedEventArgs e)
        {
            // With no decoder controller registered under this address, the window closes at once
            // and UpdaterResult keeps its default value.
            if (!CarSystem.Master.Decoder.ContainsKey(CarData.Address))
            {
                Close();
                return;
            }

            Decoder = CarSystem.Master.Decoder[CarData.Address];

            string version = Decoder.Status.Version;
            string checksum = Decoder.Status.Checksum;

            // A checksum that FWData does not accept for decoder firmware starts the update right
            // away. The display is blanked with full arcs until the updater reports its first
            // state.
            if (!FWData.ChecksumValid(ControllerID.DEC, checksum))
            {
                SetProgressText(0, "");
                SetProgressText(1, "");
                SetProgressText(2, "");
                SetProgressArc(0, 360.0);
                SetProgressArc(1, 360.0);
                SetIconSource("Icon_Update");
                // StartUpdate is async void, so Loaded returns while the update is still running.
                StartUpdate();
            }
            else
            {
                SetProgressText(0, (string)TryFindResource("DecoderUpdateWizard_Label_Result_UpToDate"));
                SetProgressText(1, (string)TryFindResource("DecoderUpdateWizard_Label_Result_VersionPrefix") + version);
                SetProgressText(2, "");
                SetProgressArc(0, 360.0);
                SetProgressArc(1, 360.0);
                SetIconSource("Icon_OK_Green");
                // The caller reads this result: the decoder is up to date.
                UpdaterResult = UpdaterResult.Success_UpToDate;
            }
        }

        /// <summary>
        /// Gets the updater result.
        /// </summary>
        public UpdaterResult UpdaterResult { get; private set; }

        /// <summary>
        /// Starts the update.
        /// </summary>
        private async void StartUpdate()
        {
            // The dialog buttons stay disabled until a result is shown, so they cannot close the
            // window during the update.
            controls.IsEnabled = false;

            // The supervisor is switched off before the updater starts and is switched back on
            // only after the result display is set.
            CarSystem.Master.SetSupervisor(false);

            if (Decoder == null) this.Close();

            var updater = new Controller_Updater(Decoder);
            // The handler is attached before Run is called, so the first state the updater raises
            // already reaches the UI.
            updater.UpdaterStateChanged += Updater_UpdaterStateChanged;

            // Run blocks a thread-pool thread. The await then resumes in this UI context, so the
            // switch below may touch controls directly.
            UpdaterResult = await Task.Run(() => updater.Run());

            // Only Success_UpToDate counts as a success. Every other result shows the failed text,
            // empty arcs and the delete icon.
            switch (UpdaterResult)
            {
                case UpdaterResult.Success_UpToDate:
                    {
                        SetProgressText(0, (string)TryFindResource("DecoderUpdateWizard_Label_Result_UpToDate"));
                        SetProgressText(1, (string)TryFindResource("DecoderUpdateWizard_Label_Result_VersionPrefix") + Decoder.Status.Version);
                        SetProgressText(2, "");
                        SetProgressArc(0, 360.0);
                        SetProgressArc(1, 360.0);
                        SetIconSource("Icon_OK_Green");
                    }
                    break;

                default:
                    {
                        SetProgressText(0, "");
                        SetProgressText(1, (string)TryFindResource("DecoderUpdateWizard_Label_Result_Failed"));
                        SetProgressText(2, "");
                        SetProgressArc(0, 0.0);
                        SetProgressArc(1, 0.0);
                        SetIconSource("Icon_Delete");
                    }
                    break;
            }

            CarSystem.Master.SetSupervisor(true);

            // Re-enabling the controls lets the user close the window once the outcome is visible.
            controls.IsEnabled = true;
        }

        /// <summary>
        /// Handles the Clicked event of the DialogControls control.
        /// </summary>
        /// <param name="button">The button.</param>
        private void DialogControls_Clicked(IxveTor.Controls.Dialogs.ControlButton button)
        {
            // Every button only closes the window; UpdaterResult keeps whatever Loaded or
            // StartUpdate set.
            Close();
        }

        /// <summary>
        /// Handles the UpdaterStateChanged event of the Updater.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="timestamp">The timestamp.</param>
        /// <param name="progress">The progress.</param>
        private void Updater_UpdaterStateChanged(UpdaterState state, DateTime timestamp, double progress = 0)
        {
            switch (state)
            {
                // Each waiting or working phase advances arc 0 by a quarter turn and resets arc 1.
                // Waiting_Erase sets 0°, Erase 90°, Wait_Save 180° and Wait_Verify 270°.
                case UpdaterState.Waiting_Erase:
                    {
                        SetProgressText(0, (string)TryFindResource("DecoderUpdateWizard_Step_1_Line_0"));
                        SetProgressText(1, (string)TryFindResource("DecoderUpdateWizard_Step_1_Line_1"));
                        SetProgressText(2, (string)TryFindResource("DecoderUpdateWizard_Step_1_Line_2"));
                        SetProgressArc(0, 0.0);
                        SetProgressArc(1, 0.0);
                        SetIconSource("Icon_DecoderUpdate_Start");
                    }
                    break;

                case UpdaterState.Erase:
                    {
                        SetProgressText(0, (string)TryFindResource("DecoderUpdateWizard_Step_2_Line_0"));
                        SetProgressText(1, (string)TryFindResource("DecoderUpdateWizard_Step_2_Line_1"));
                        SetProgressText(2, (string)TryFindResource("DecoderUpdateWizard_Step_2_Line_2"));
                        SetProgressArc(0, 90.0);
                        SetProgressArc(1, 0.0);
                        SetIconSource("Icon_DecoderUpdate_Erase");
                    }
                    break;

                case UpdaterState.Wait_Save:
                    {
                        SetProgressText(0, (string)TryFindResource("DecoderUpdateWizard_Step_3_Line_0"));
                        SetProgressText(1, (string)TryFindResource("DecoderUpdateWizard_Step_3_Line_1"));
                        SetProgressText(2, (string)TryFindResource("DecoderUpdateWizard_Step_3_Line_2"));
                        SetProgressArc(0, 180.0);
                        SetProgressArc(1, 0.0);
                        SetIconSource("Icon_DecoderUpdate_Save");
                    }
                    break;

                case UpdaterState.Save:
                    {
                        SetProgressArc(1, 360.0 * (progress / 100.0));
                        SetProgressText(2, progress.ToString() + "%");
                    }
                    break;

                case UpdaterState.Wait_Verify:
                    {
                        SetProgressText(0, (string)TryFindResource("DecoderUpdateWizard_Step_4_Line_0"));
                        SetProgressText(1, (string)TryFindResource("DecoderUpdateWizard_Step_4_Line_1"));
                        SetProgressText(2, (string)TryFindResource("DecoderUpdateWizard_Step_4_Line_2"));
                        SetProgressArc(0, 270.0);
                        SetProgressArc(1, 0.0);
                        SetIconSource("Icon_DecoderUpdate_Verify");
                    }
                    break;

                // Finished blanks all lines, both arcs and the icon. The visible outcome is then
                // written by the result switch in StartUpdate.
                case UpdaterState.Finished:
                    {
                        SetProgressText(0, "");
                        SetProgressText(1, "");
                        SetProgressText(2, "");
                        SetProgressArc(0, 0.0);
                        SetProgressArc(1, 0.0);
                        SetIconSource("");
                    }
                    break;
            }
        }
    }
}
