/*
 * Measures a decoder's offset and crosstalk in two button-driven steps and exposes both as
 * nullable results. Loading looks up the car's decoder in the master and closes at once if none is
 * registered. Each step pauses the master's updates for that decoder, runs the adjustment request,
 * resumes updates and then decodes the reply. A null reply closes the wizard, and the second step
 * ends with a decoder reset and a close.
 */
using System;
using System.Windows;

using IxveTor.Communication;
using IxveTor.Data;
using IxveTor.Data.Car;
using IxveTor.Controls.Dialogs;

namespace _Elvovex_Modell__Car_System.Wizards
{
    public partial class RangeCalibrationWizard
    {
        #region Property

        private CarData CarData { get; set; }
        private Controller_DEC Decoder { get; set; }

        /// <summary>
        /// Counts the step that the next button press runs: 0 runs the offset measurement and 1
        /// runs the crosstalk measurement.
        /// </summary>
        private Int32 CalibrationStep { get; set; }

        /// <summary>
        /// Offset and CrossTalk stay null until their own step succeeds, so callers can tell after
        /// closing how far the calibration got.
        /// </summary>
        public Int32? Offset { get; set; }
        public Int32? CrossTalk { get; set; }

        #endregion

        #region Constructor

        public RangeCalibrationWizard(CarData carData)
        {
            InitializeComponent();

            CarData = carData;
            header.Header = CarData.Settings.General.Name;
        }

        #endregion

        #region Event Handling

        private void Wizard_Loaded(Object sender, RoutedEventArgs e)
        {
            // Ensure that involved Decoder CarData is present
            if (!CarSystem.Master.Decoder.ContainsKey(CarData.Address))
            {
                Close();
                return;
            }
            Decoder = CarSystem.Master.Decoder[CarData.Address];

            // Prepare wizard
            CalibrationStep = 0;
            Offset = null;
            CrossTalk = null;
        }

        /// <summary>
        /// Controls are disabled while a step runs, so a second click cannot start another step
        /// before the awaited calls finish.
        /// </summary>
        private async void DialogControls_ControlClicked(ControlButton button)
        {
            switch (CalibrationStep)
            {
                // Offset
                case 0:
                    {
                        controls.IsEnabled = false;
                        // The master's updates are paused for this decoder on a pool thread before
                        // the request and resumed after it, whether or not it returned data.
                        await System.Threading.Tasks.Task.Run(() => CarSystem.Master.SetUpdateState(Decoder.Address, false, 200));
                        Byte[] baOffset = Decoder.Control.ACC(Decoder_DecoderControl_Service.AdjustmentMode.Offset);
                        await System.Threading.Tasks.Task.Run(() => CarSystem.Master.SetUpdateState(Decoder.Address, true, 200));
                        if (baOffset == null)
                        {
                            // Calibration failed, abort wizard.
                            Close();
                            return;
                        }
                        // The first reply byte is read as signed, so 0xFE gives an offset of -2.
                        Offset = (SByte)baOffset[0];
                        controls.IsEnabled = true;

                        // Fortsetzung des Kalibrier Assistenten
                        CalibrationStep++;
                        stepPanel.SelectedIndex = 1;

                        break;
                    }
                // Crosstalk
                case 1:
                    {
                        controls.IsEnabled = false;
                        await System.Threading.Tasks.Task.Run(() => CarSystem.Master.SetUpdateState(Decoder.Address, false, 200));
                        Byte[] baCrosstalk = Decoder.Control.ACC(Decoder_DecoderControl_Service.AdjustmentMode.Crosstalk);
                        await System.Threading.Tasks.Task.Run(() => CarSystem.Master.SetUpdateState(Decoder.Address, true, 200));
                        if (baCrosstalk == null)
                        {
                            // Kalibrierung fehlgeschlagen, bitte Kalibrier Assistenten abbrechen.
                            Close();
                            return;
                        }
                        // The two reply bytes are read low byte first as a signed 16-bit value,
                        // for example [0x10, 0xFF] gives 0xFF10, which is -240.
                        CrossTalk = (Int16)((baCrosstalk[1] << 8) | baCrosstalk[0]);
                        controls.IsEnabled = true;

                        // Fortsetzung des Kalibrier Assistenten
                        Decoder.General.Reset();
                        Close();

                        break;
                    }
            }
        }

        #endregion
    }
}
