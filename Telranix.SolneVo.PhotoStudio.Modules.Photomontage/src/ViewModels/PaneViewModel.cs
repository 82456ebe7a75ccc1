#region Imports

using System.Windows;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using Telranix.SolneVo.PhotoStudio.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Core;
using Telranix.SolneVo.PhotoStudio.Core.Services;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

#endregion

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels
{
    /// <summary>
    /// Class PaneViewModel.
    /// Implements the <see cref="Telranix.SolneVo.Core.Mvvm.NotificationObject" />
    /// </summary>
    /// <seealso cref="Telranix.SolneVo.Core.Mvvm.NotificationObject" />
    public class PaneViewModel : Telranix.SolneVo.Core.Mvvm.NotificationObject
    {
        readonly IRegionManager _regionManager;
        readonly IViewService _viewService;

        DelegateCommand _viewLoadedCommand;
        DelegateCommand _viewUnloadedCommand;

        /// <summary>
        /// Gets the view loaded command.
        /// </summary>
        /// <value>The view loaded command.</value>
        public DelegateCommand ViewLoadedCommand => _viewLoadedCommand
            ?? (_viewLoadedCommand = new DelegateCommand(OnViewLoaded));

        /// <summary>
        /// Gets the view unloaded command.
        /// </summary>
        /// <value>The view unloaded command.</value>
        public DelegateCommand ViewUnloadedCommand => _viewUnloadedCommand
            ?? (_viewUnloadedCommand = new DelegateCommand(OnViewUnloaded));

        /// <summary>
        /// Called when [view loaded].
        /// </summary>
        private void OnViewLoaded()
        {
            // Every load resets the pane to the AI templates tab.
            IsTemplateAiTabSelected = true;
        }

        /// <summary>
        /// Called when [view unloaded].
        /// </summary>
        private void OnViewUnloaded()
        {

        }

        #region Fields

        private bool _isTemplateAiTabSelected;
        private bool _isMoreItemsTabSelected;

        #endregion Fields

        #region .ctor

        /// <summary>
        /// .ctor
        /// </summary>
        public PaneViewModel(IViewService viewService, IRegionManager regionManager)
        {
            Trace.PublicMember();

            _isTemplateAiTabSelected = true;

            _viewService = viewService;
            _regionManager = regionManager;
            // The pane subscribes for its whole lifetime; nothing shown unsubscribes.
            _viewService.ActiveViewChanged += ViewServiceOnActiveViewChanged;
        }

        #endregion .ctor

        /// <summary>
        /// Called when [active view changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ViewChangedEventArgs"/> instance containing the event data.</param>
        private void ViewServiceOnActiveViewChanged(object sender, ViewChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(ActiveView));
            RaisePropertyChanged(nameof(ActiveViewModel));
            // Switching documents returns the pane to the AI templates tab.
            IsTemplateAiTabSelected = true;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is template ai tab selected.
        /// </summary>
        /// <value><c>true</c> if this instance is template ai tab selected; otherwise, <c>false</c>.</value>
        public bool IsTemplateAiTabSelected
        {
            get => _isTemplateAiTabSelected;
            set
            {
                // Navigation runs only when the value actually changes to true, so setting it
                // to false does not navigate.
                if (SetAndRaisePropertyChanged(ref _isTemplateAiTabSelected, value) && value)
                {
                    TabNavigateCommand.Execute(ViewNames.TemplatesAiView);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is more items tab selected.
        /// </summary>
        /// <value><c>true</c> if this instance is more items tab selected; otherwise, <c>false</c>.</value>
        public bool IsMoreItemsTabSelected
        {
            get => _isMoreItemsTabSelected;
            set
            {
                // As with the templates flag, navigation runs only on a real change to true; the
                // two flags are not kept mutually exclusive here.
                if (SetAndRaisePropertyChanged(ref _isMoreItemsTabSelected, value) && value)
                {
                    TabNavigateCommand.Execute(ViewNames.MoreItemsView);
                }
            }
        }

        /// <summary>
        /// Gets the photomontage view.
        /// </summary>
        /// <value>The photomontage view.</value>
        public PhotomontageView ActiveView => _viewService.ActiveView as PhotomontageView;

        public PhotomontageViewModel ActiveViewModel => ActiveView?.ViewModel;

        #region Commands

        DelegateCommand<string> _tabNavigateCommand;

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
            // Switches the pane's top tab content; the More Items view navigates its own inner
            // region separately.
            _regionManager.RequestNavigate(PaneModel.TopTabsContentRegion, viewPath);
        }

        #endregion
    }
}
