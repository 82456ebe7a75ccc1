#region Imports

using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel;
using Telranix.SolneVo.PhotoStudio.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Core.Services;
using Telranix.SolneVo.PhotoStudio.Core;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
#endregion

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels
{
    /// <summary>
    /// Class MoreItemsViewModel.
    /// Implements the <see cref="Prism.Mvvm.BindableBase" />
    /// </summary>
    /// <seealso cref="Prism.Mvvm.BindableBase" />
    class MoreItemsViewModel : BindableBase
    {
        readonly IRegionManager _regionManager;

        DelegateCommand<string> _tabNavigateCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="MoreItemsViewModel"/> class.
        /// </summary>
        /// <param name="regionManager">The region manager.</param>
        public MoreItemsViewModel(IRegionManager regionManager)
        {
            Trace.PublicMember();

            _regionManager = regionManager;
        }

        /// <summary>
        /// Gets the tab navigate command.
        /// </summary>
        /// <value>The tab navigate command.</value>
        public DelegateCommand<string> TabNavigateCommand => _tabNavigateCommand
            ?? (_tabNavigateCommand = new DelegateCommand<string>(OnTabNavigate));

        /// <summary>
        /// Called when [tab navigate].
        /// </summary>
        /// <param name="viewPath">The view path.</param>
        void OnTabNavigate(string viewPath)
        {
            // Navigation targets the inner content region of the More Items tab, separate from the
            // pane's top tab region.
            _regionManager.RequestNavigate(PaneModel.MoreItemsContentRegion, viewPath);
        }
    }
}
