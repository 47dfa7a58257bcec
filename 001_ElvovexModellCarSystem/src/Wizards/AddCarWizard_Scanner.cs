using IxveTor.Communication;
using System.Threading;
using System.Threading.Tasks;

namespace _Elvovex_Modell__Car_System.Wizards
{
    /// <summary>
    /// AddCarWizard scanner
    /// </summary>
    public class AddCarWizard_Scanner
    {
        /// <summary>
        /// Gets or sets the communication port.
        /// </summary>
        /// <value>
        /// The communication port.
        /// </value>
        private PortManager Port { get; set; }

        /// <summary>
        /// Gets or sets the scan cancel token.
        /// </summary>
        /// <value>
        /// The scan cancel token.
        /// </value>
        private CancellationTokenSource ScanCancelToken { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is active.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        public bool IsActive { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AddCarWizard_Scanner"/> class.
        /// </summary>
        /// <param name="port">The communication port.</param>
        public AddCarWizard_Scanner(PortManager port)
        {
            Port = port;
        }

        /// <summary>
        /// Starts this instance.
        /// </summary>
        public void Start()
        {
            // A new token is made on every Start. Stop cancels only the most recent scan.
            ScanCancelToken = new CancellationTokenSource();

            Task.Run(() =>
            {
                Scan(ScanCancelToken);
            });

            // IsActive is set right after the scan task is queued. A scan that runs to completion
            // leaves it to the wizard, which calls Stop at the last address.
            IsActive = true;
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        public void Stop()
        {
            ScanCancelToken?.Cancel();
            IsActive = false;
        }

        /// <summary>
        /// Scans the specified cancel token.
        /// </summary>
        /// <param name="cancelToken">The cancel token.</param>
        private async void Scan(CancellationTokenSource cancelToken)
        {
            // Probes addresses 3 to 4093 one at a time. Each address waits for its Identify call,
            // so a full pass makes 4091 sequential requests.
            for (int i = 3; i < 4094; i++)
            {
                // Cancellation is checked only between addresses, so an Identify already in flight
                // still finishes.
                if (cancelToken.IsCancellationRequested) return;

                var decoder = new Controller((ushort)i, Port, ControllerID.DEC);
                var result = await Task.Run(() => decoder.General.Identify());

                // An address counts as a car decoder only if its Identify reply contains "D-RF".
                if (result.Contains("D-RF"))
                {
                    DecoderFound?.Invoke((ushort)i, "Decoder [" + i + "]");
                }

                // Reports the address just probed, not a percentage. Listeners must scale it
                // against the 3 to 4093 range, and both events are raised from a background
                // thread.
                ProgressChanged?.Invoke(i);
            }
        }

        /// <summary>
        /// Called when [decoder found].
        /// </summary>
        /// <param name="address">The decoder address.</param>
        /// <param name="name">The name.</param>
        public delegate void DecoderFoundEvent(ushort address, string name);

        /// <summary>
        /// Occurs when a decoder was found.
        /// </summary>
        public event DecoderFoundEvent DecoderFound;

        /// <summary>
        /// Called when [progess changed].
        /// </summary>
        /// <param name="progress">The progress.</param>
        public delegate void ProgessChangedEvent(int progress);

        /// <summary>
        /// Occurs when progress changed.
        /// </summary>
        public event ProgessChangedEvent ProgressChanged;
    }
}
