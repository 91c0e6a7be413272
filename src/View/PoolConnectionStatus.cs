/*
 * Per-coin row state for the connectivity view. State tracks the test's progress and Status its
 * outcome; changing either raises PropertyChanged for itself and for StatusColor, which the view
 * reads as a color name. TestAsync moves State from Running to Finished around one coin-wide test,
 * sets Status from the reports and then publishes each report.
 */
using BriteNo.Message;
using MediatR;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BriteNo.View
{
    public class PoolConnectionStatus : System.ComponentModel.INotifyPropertyChanged
    {
        private RunningState state;
        private ConnectionStatus status;
        private bool isSelected;

        public string Coin { get; private set; }

        /// <summary>
        /// A new row starts selected, in Init state with Unknown status, so it shows gray.
        /// </summary>
        public PoolConnectionStatus(string coin) {
            this.Coin = coin;
            this.state = RunningState.Init;
            this.status = ConnectionStatus.Unknown;
            this.isSelected = true;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when none is passed.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged" /> event directly.
        /// </summary>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        protected void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }


        public RunningState State
        {
            get { return state; }
            set
            {
                // Assigning the current value raises nothing.
                if (value != state)
                {
                    state = value;
                    OnPropertyChanged("State");
                    OnPropertyChanged("StatusColor");
                }
            }
        }

        public string StatusColor
        {
            get
            {
                var defaultColor = System.Drawing.Color.FromKnownColor(KnownColor.Gray).Name;

                // Gray until the test is Finished; then the status picks the color, e.g.
                // PartialSuccess gives "Orange". A status missing from statusColorMapping would
                // make the indexer throw KeyNotFoundException.
                return (this.State != RunningState.Finished)
                    ? defaultColor
                    : statusColorMapping[this.Status].Name;
            }
        }

        public ConnectionStatus Status
        {
            get { return status; }
            set
            {
                if (value != status)
                {
                    status = value;
                    OnPropertyChanged("Status");
                    OnPropertyChanged("StatusColor");
                }
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (value != isSelected)
                {
                    isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }


        /// <summary>
        /// Tests every pool of the coin. Status is Success when every pool answered Stratum on its
        /// port, Failed when none did, PartialSuccess in between and Unknown when the coin has no
        /// pools. Then each report is published for upload, which leaves Status as it is.
        /// </summary>
        public async Task<IList<ConnectivityReportDTO>> TestAsync(IMediator mediator, CancellationToken ct)
        {
            State = RunningState.Running;
            // Each coin test gets its own test ID, stamped on every report.
            var reports = (await new ConnectivityTestContext(mediator).GetConnectivityReportDTOsAsync(Coin, PridaBexConfig.GetUniqueTestID(), ct)).ToList();
            // A pool passes only when its port answered and the reply parsed as Stratum; ping
            // success is not counted. With 3 reports and 2 passing, Status becomes PartialSuccess.
            var passed = reports.Count(x => x.IsScanPortSuccess && x.IsMiningSupported);
            Status = reports.Count == 0 ? ConnectionStatus.Unknown
                : passed == reports.Count ? ConnectionStatus.Success
                : passed == 0 ? ConnectionStatus.Failed
                : ConnectionStatus.PartialSuccess;
            // Status is set while still Running, so the color changes only once State turns
            // Finished and is read with the final status.
            State = RunningState.Finished;
            foreach (var report in reports)
            {
                // Reports are published one at a time in completion order; an exception from a
                // handler ends the loop, leaving later reports unpublished, and propagates out of
                // TestAsync.
                await mediator.Publish(new UploadNotificationMessage() { Data = report }, ct);
            }
            return reports;
        }


        private static Dictionary<ConnectionStatus, Color> statusColorMapping = new Dictionary<ConnectionStatus, Color>()
        {
            {ConnectionStatus.Unknown, System.Drawing.Color.FromKnownColor(KnownColor.LightGray)},
            {ConnectionStatus.Success, System.Drawing.Color.FromKnownColor(KnownColor.Lime)},
            {ConnectionStatus.Failed, System.Drawing.Color.FromKnownColor(KnownColor.Red)},
            {ConnectionStatus.PartialSuccess, System.Drawing.Color.FromKnownColor(KnownColor.Orange)}
        };
    }
}
