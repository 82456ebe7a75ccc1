/*
 * Base view model for Prism dialogs. On opening, it asks the subclass whether to dim the main
 * window and, if so, publishes a Show blackout event before running the subclass open hook. On
 * closing, it publishes the matching Hide event before the close hook. The Close command builds a
 * result from the chosen button and the subclass's parameters, then raises RequestClose.
 */
using System;
using CommunityToolkit.Mvvm.Input;
using Prism.Events;
using Prism.Services.Dialogs;

namespace Telranix.SolneVo.PhotoStudio.Core.Mvvm
{
    public abstract partial class CommonDialogViewModel : IDialogAware
    {

        /// <summary>
        /// Captured at open so that closing hides the blackout only if opening showed it, even if
        /// the subclass would answer differently later.
        /// </summary>
        private bool _isUsingMainWindowBlackout;
        protected readonly IEventAggregator EventAggregator;
        private readonly string _title;
        /// <summary>
        /// Backing delegate for RequestClose; if nothing has subscribed, Close does nothing.
        /// </summary>
        private Action<IDialogResult> _requestCloseHd;

        public event Action<IDialogResult> RequestClose
        {
            add { _requestCloseHd += value; }
            remove { _requestCloseHd -= value; }
        }

        protected abstract bool UseMainWindowBlackoutOnOpen();

        protected CommonDialogViewModel(IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;
        }

        public virtual bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            _isUsingMainWindowBlackout = UseMainWindowBlackoutOnOpen();
            if (_isUsingMainWindowBlackout)
                EventAggregator.GetEvent<AggregationEvents.MainWindowBlackoutChangedEvent>().Publish(AggregationEvents.MainWindowBlackoutAction.Show);
            OnDialogOpenedInternal(parameters);
        }

        protected virtual void OnDialogOpenedInternal(IDialogParameters parameters)
        {
        }

        public void OnDialogClosed()
        {
            if (_isUsingMainWindowBlackout)
                EventAggregator.GetEvent<AggregationEvents.MainWindowBlackoutChangedEvent>().Publish(AggregationEvents.MainWindowBlackoutAction.Hide);
            OnDialogClosedInternal();
        }

        protected virtual void OnDialogClosedInternal()
        {
        }

        public virtual string Title => _title;

        [RelayCommand]
        protected void Close(ButtonResult? buttonResult = null)
        {
            // A null button, as when the command runs without a parameter, becomes
            // ButtonResult.None.
            var dialogResult = new DialogResult(buttonResult ?? ButtonResult.None, DialogResultParameters());
            _requestCloseHd?.Invoke(dialogResult);
        }

        protected virtual IDialogParameters DialogResultParameters()
        {
            return new DialogParameters();
        }
    }
}
