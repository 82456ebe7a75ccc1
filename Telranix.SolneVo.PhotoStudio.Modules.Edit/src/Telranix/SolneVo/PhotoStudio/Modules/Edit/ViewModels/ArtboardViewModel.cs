/*
 * Exposes the active edit view, its view model, its document and that document's settings, each
 * derived on every read from the view service's current active view. Whenever the active view
 * changes, change notifications for all four are raised so bindings re-read them. Each value is
 * null when the active view is not an EditView, and the document and settings are also null when
 * the document is not an EditDocument.
 */
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels
{
    public class ArtboardViewModel : NotificationObject
    {
        #region Private Data

        private readonly IViewService _viewService;

        #endregion

        #region Constructors

        public ArtboardViewModel(IViewService viewService)
        {
            _viewService = viewService;
            _viewService.ActiveViewChanged += ViewService_ActiveViewChanged;
        }

        #endregion

        #region Callbacks

        private void ViewService_ActiveViewChanged(object sender, ViewChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(ActiveView));
            RaisePropertyChanged(nameof(ActiveViewModel));
            RaisePropertyChanged(nameof(ActiveDocument));
            RaisePropertyChanged(nameof(Settings));
        }

        #endregion

        #region Properties

        /// <summary>
        /// The "as" cast yields null for other view types, and the null then flows through the
        /// three properties below.
        /// </summary>
        public EditView ActiveView => _viewService.ActiveView as EditView;
        public EditViewModel ActiveViewModel => ActiveView?.ViewModel;
        public EditDocument ActiveDocument => ActiveView?.Document as EditDocument;
        public EditSettings Settings => ActiveDocument?.Settings;

        #endregion
    }
}
