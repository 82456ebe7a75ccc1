/*
 * Backs the Erase tools panel with a single command. Given a view name, it passes the choice to
 * the tools service while an EraseView is the active view, and it always navigates the tools
 * content region to that view. ActiveView is read fresh from the view service on every access and
 * raises no change notifications.
 */
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Views;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools;
using Prism.Commands;
using Prism.Regions;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

namespace CloneStampViewModels
{
    /// <summary>
    /// View model for tools view
    /// </summary>
    internal class EraseToolsViewModel 
    {
        #region Fields

        private readonly IRegionManager regionManager;
        private readonly ToolManager toolManager;
        private readonly ToolsService toolsService;
        private readonly IViewService viewService;

        /// <summary>
        /// Created on the first read of TabNavigateCommand and reused afterwards, so every binding
        /// gets the same command instance.
        /// </summary>
        private DelegateCommand<string> tabNavigateCommand;

        #endregion

        #region Lifecycle

        public EraseToolsViewModel(IRegionManager regionManager, ToolManager toolManager, ToolsService toolsService, IViewService viewService)
        {
            this.regionManager = regionManager;
            this.toolManager = toolManager;
            this.toolsService = toolsService;
            this.viewService = viewService;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Change tool command
        /// </summary>
        public DelegateCommand<string> TabNavigateCommand => tabNavigateCommand ?? (tabNavigateCommand = new DelegateCommand<string>(OnTabNavigate));

        /// <summary>
        /// Retrieves the active view
        /// </summary>
        public Telranix.SolneVo.PhotoStudio.Modules.Erase.Views.EraseView ActiveView => viewService.ActiveView as Telranix.SolneVo.PhotoStudio.Modules.Erase.Views.EraseView;

        #endregion

        #region Events

        /// <summary>
        /// Event handler for tool navigation command
        /// </summary>
        /// <param name="viewName"></param>
        private void OnTabNavigate(string viewName)
        {
            // Without an active EraseView the tools service is left unchanged, but the navigation
            // below still runs.
            if (ActiveView != null)
            {
                toolsService.Set(viewName);
            }
            // Follows the same pattern as the top tab command in EraseMainViewModel, but targets
            // the tools content region.
            regionManager.RequestNavigate("Erase_ToolsContentRegion", viewName);
        }

        #endregion
    }
}
