/*
 * Turns event-aggregator messages into bindable main-window state. Each subscription runs on the
 * UI thread, so the property changes it raises reach the bindings there even when the event is
 * published from a worker thread. Information requests are shown as a message box owned by the
 * main window.
 */
using System.Windows;
using Prism.Events;
using Prism.Mvvm;
using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;

namespace Telranix.SolneVo.PhotoStudio.Shell.ViewModels
{
    /// <summary>
    /// What the modules show through the main window: the busy overlay of a long-running
    /// operation, the blackout behind a dialog, the artboard's zoom and information messages.
    /// </summary>
    public class MainWindowViewModel : BindableBase
    {
        private bool _isBusy;
        private string _busyMessage;
        private bool _isIndeterminate;
        private int _progressPercentage;
        private bool _isBlackout;
        /// <summary>
        /// Starts at 1.0, the unzoomed scale, until the artboard publishes a zoom factor.
        /// </summary>
        private double _zoomFactor = 1.0;

        public MainWindowViewModel(IEventAggregator eventAggregator)
        {
            eventAggregator.GetEvent<LongRunningOperationStartedEvent>().Subscribe(p =>
            {
                BusyMessage = p.Message;
                IsIndeterminate = p.IsIndeterminate;
                // Progress is reset to 0 and the new message is set before IsBusy turns on, so the
                // overlay never appears with the previous operation's text.
                ProgressPercentage = 0;
                IsBusy = true;
            }, ThreadOption.UIThread);
            // Progress updates never set IsBusy; a progress event after the finished event changes
            // the values but does not show the overlay again.
            eventAggregator.GetEvent<LongRunningOperationProgressEvent>().Subscribe(p =>
            {
                BusyMessage = p.Message;
                IsIndeterminate = p.IsIndeterminate;
                ProgressPercentage = p.ProgressPercentage;
            }, ThreadOption.UIThread);
            eventAggregator.GetEvent<LongRunningOperationFinishedEvent>().Subscribe(_ => IsBusy = false, ThreadOption.UIThread);
            // Any action other than Show hides the blackout.
            eventAggregator.GetEvent<MainWindowBlackoutChangedEvent>().Subscribe(a => IsBlackout = a == MainWindowBlackoutAction.Show, ThreadOption.UIThread);
            eventAggregator.GetEvent<ArtboardZoomFactorChangedEvent>().Subscribe(p => ZoomFactor = p.ZoomFactor, ThreadOption.UIThread);
            // The message box is modal, so this handler waits on the UI thread until it is closed.
            eventAggregator.GetEvent<InformationDialogRequestedEvent>().Subscribe(p =>
                MessageBox.Show(Application.Current.MainWindow, p.Message, p.Title), ThreadOption.UIThread);
        }

        public bool IsBusy { get => _isBusy; set => SetProperty(ref _isBusy, value); }

        public string BusyMessage { get => _busyMessage; set => SetProperty(ref _busyMessage, value); }

        public bool IsIndeterminate { get => _isIndeterminate; set => SetProperty(ref _isIndeterminate, value); }

        public int ProgressPercentage { get => _progressPercentage; set => SetProperty(ref _progressPercentage, value); }

        public bool IsBlackout { get => _isBlackout; set => SetProperty(ref _isBlackout, value); }

        public double ZoomFactor { get => _zoomFactor; set => SetProperty(ref _zoomFactor, value); }
    }
}
