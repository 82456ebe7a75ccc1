/*
 * Exposes a single Image for the Erase workspace, taken from the active Erase view model. After
 * initialization it raises Image once, then raises it again whenever that view model reports an
 * Image or Thumbnail change. Both listeners are removed on uninitialization, before the base class
 * tears down.
 */
using System.Linq;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.PhotoStudio.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Views;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;
using System.ComponentModel;
using System.Windows.Media;

namespace CloneStampViewModels
{
    internal class EraseWorkspaceViewModel : PhotoStudioLoadedUnloadedViewModel<EraseDocument, EraseView, EraseViewModel>
    {
        #region Lifecycle

        public EraseWorkspaceViewModel(IViewService viewService)
            : base(viewService)
        {
        }

        #endregion

        #region Events

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Update from the start
            OnPropertyChanged(nameof(Image));
            // These are weak listeners, so the view model's PropertyChanged does not keep this
            // workspace alive; only the two named properties are forwarded.
            PropertyChangedEventManager.AddListener(ActiveViewModel, this, nameof(EraseViewModel.Image));
            PropertyChangedEventManager.AddListener(ActiveViewModel, this, nameof(EraseViewModel.Thumbnail));
        }

        protected override void OnUninitialized()
        {
            PropertyChangedEventManager.RemoveListener(ActiveViewModel, this, nameof(EraseViewModel.Image));
            PropertyChangedEventManager.RemoveListener(ActiveViewModel, this, nameof(EraseViewModel.Thumbnail));

            base.OnUninitialized();
        }

        protected override bool OnReceivePropertyChanged(object sender, string propertyName)
        {
            // If any of view model property changed, update our bindings
            if (sender == ActiveViewModel)
            {
                // Which of the two properties changed does not matter, since Image depends on
                // both; returning true marks the notification as handled.
                OnPropertyChanged(nameof(Image));
                return true;
            }

            return base.OnReceivePropertyChanged(sender, propertyName);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Prefers the full image and falls back to the thumbnail; the cast gives ?? a common
        /// ImageSource type for both operands.
        /// </summary>
        public ImageSource Image => (ActiveViewModel != null) ? ((ImageSource)ActiveViewModel.Image ?? ActiveViewModel.Thumbnail) : null;

        #endregion
    }
}
