/*
 * Exposes the view service's current view as a photomontage view, its view model and its document,
 * and passes on view switches. When the service reports a new active view, it raises change
 * notifications for all three properties and then forwards the same event args to its own
 * ViewChanged subscribers.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels
{
    using Telranix.SolneVo.Core.Mvvm;
    using Telranix.SolneVo.DesignSurface.Views;
    using Telranix.SolneVo.Documents;
    using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
    using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views;

    public class ArtboardViewModel : NotificationObject
    {
        private readonly IViewService _viewService;

        public ArtboardViewModel(IViewService viewService)
        {
            _viewService = viewService;

            _viewService.ActiveViewChanged += OnActiveViewChanged;
        }

        /// <summary>
        /// Handles the ActiveViewChanged event of the ViewService control.
        /// </summary>
        private void OnActiveViewChanged(object sender, ViewChangedEventArgs e)
        {
            RaisePropertyChanged("ActiveView");
            RaisePropertyChanged("ActiveViewModel");
            RaisePropertyChanged("ActiveDocument");

            ViewChanged?.Invoke(this, e);
        }

        public event ViewChangedEventHandler ViewChanged;

        /// <summary>
        /// Null when no view is active or the active view is not a PhotomontageView; the two
        /// properties below then also yield null.
        /// </summary>
        public PhotomontageView ActiveView => _viewService.ActiveView as PhotomontageView;
        public PhotomontageViewModel ActiveViewModel => ActiveView?.ViewModel;
        public PhotomontageDocument ActiveDocument => ActiveView?.Document as PhotomontageDocument;
    }
}
