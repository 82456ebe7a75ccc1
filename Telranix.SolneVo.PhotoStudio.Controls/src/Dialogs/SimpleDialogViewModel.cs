/*
 * A Yes/No dialog view model that shows a message taken from the dialog parameters and closes with
 * the button result the user picks.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Telranix.SolneVo.PhotoStudio.Core.Mvvm;
using Prism.Events;
using Prism.Services.Dialogs;

namespace Telranix.SolneVo.PhotoStudio.Controls.Dialogs
{
    [INotifyPropertyChanged]
    public partial class SimpleDialogViewModel : CommonDialogViewModel
    {
        /// <summary>
        /// The source generator creates the observable Message property the view binds to.
        /// </summary>
        [ObservableProperty]
        private string message;

        public SimpleDialogViewModel(IEventAggregator eventAggregator) : 
            base(eventAggregator)
        {
        }

        protected override bool UseMainWindowBlackoutOnOpen()
        {
            return true;
        }

        protected override void OnDialogOpenedInternal(IDialogParameters parameters)
        {
            string message;
            // When the "Message" key is missing, Message keeps its previous value.
            if (parameters.TryGetValue("Message", out message))
            {
                Message = message;
            }
        }

        #region Command

        /// <summary>
        /// The generator exposes YesCommand and NoCommand; each closes the dialog with its
        /// ButtonResult.
        /// </summary>
        [RelayCommand]
        private void Yes()
        {
            Close(ButtonResult.Yes);
        }

        [RelayCommand]
        private void No()
        {
            Close(ButtonResult.No);
        }

        #endregion
    }
}
