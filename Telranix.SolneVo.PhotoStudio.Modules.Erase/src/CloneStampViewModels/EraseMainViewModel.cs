/*
 * Coordinates the Erase module's top-level view with the shared view service, tool manager and
 * region navigation. The constructor captures the current tool and subscribes to active-view and
 * active-tool changes. Those handlers re-raise change notifications for the Active* properties and
 * for names derived from the tool types, so bindings refresh even though these properties store
 * nothing. When an EraseView becomes active the tools service's Last is called. The generated
 * TabNavigate command passes the chosen view to the tools service, only while an EraseView is
 * active, and then navigates the top tabs region.
 */
using System.Windows;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Views;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools;
using Prism.Commands;
using Prism.Regions;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;

using Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

namespace CloneStampViewModels
{
    /// <summary>
    /// View model for top view
    /// </summary>
    internal partial class EraseMainViewModel : NotificationObject
    {
        #region Fields

        private readonly IViewService viewService;
        private readonly IRegionManager regionManager;
        private readonly ToolManager toolManager;
        private readonly ToolsService toolsService;
        private ITool activeTool = null;

        private DelegateCommand viewLoadedCommand = null;

        #endregion

        #region Lifecycle

        public EraseMainViewModel(IViewService viewService, ToolManager toolManager, IRegionManager regionManager, ToolsService toolsService)
        {
            this.viewService = viewService;
            this.toolManager = toolManager;
            this.regionManager = regionManager;
            this.toolsService = toolsService;

            // Seeded before subscribing, so the first ActiveToolChanged compares against the real
            // current tool rather than against null.
            activeTool = this.toolManager.ActiveTool;

            this.viewService.ActiveViewChanged += OnActiveViewChanged;
            this.toolManager.ActiveToolChanged += OnActiveToolChanged;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Null unless the active tool is a BrushSelectionTool; bindings re-read it through the
        /// tool-name notification raised in OnActiveToolChanged.
        /// </summary>
        public BrushSelectionTool BrushSelectionTool
        {
            get { return toolManager.ActiveTool as BrushSelectionTool; }
        }

        /// <summary>
        /// View readiness notification.
        /// </summary>
        public DelegateCommand ViewLoadedCommand => viewLoadedCommand ?? (viewLoadedCommand = new DelegateCommand(OnViewLoaded));

        #endregion

        #region Events

        /// <summary>
        /// Event handler for View loaded
        /// </summary>
        private void OnViewLoaded()
        {
        }

        /// <summary>
        /// Raises two names for the outgoing tool and two for the incoming one, built from the
        /// runtime type name: switching from a BrushSelectionTool to a tool of type XTool raises
        /// IsBrushSelectionTool, BrushSelectionTool, IsXTool and XTool. A repeat of the current
        /// tool raises nothing, and a null old or new tool skips its half.
        /// </summary>
        private void OnActiveToolChanged(object sender, ToolEventArgs e)
        {
            if (e.Tool != activeTool)
            {
                if (activeTool != null)
                {
                    var oldToolName = activeTool.GetType().Name;
                    RaisePropertyChanged($"Is{oldToolName}");
                    RaisePropertyChanged(oldToolName);
                }

                activeTool = e.Tool;

                if (activeTool != null)
                {
                    var newToolName = activeTool.GetType().Name;
                    RaisePropertyChanged($"Is{newToolName}");
                    RaisePropertyChanged(newToolName);
                }
            }
        }

        private void OnActiveViewChanged(object sender, ViewChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(ActiveView));
            RaisePropertyChanged(nameof(ActiveViewModel));
            RaisePropertyChanged(nameof(ActiveDocument));

            // The null-conditional tolerates a null event argument; a null argument or any view
            // other than an EraseView skips the call.
            if (e?.NewView is Telranix.SolneVo.PhotoStudio.Modules.Erase.Views.EraseView)
            {
                toolsService.Last();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Retrieves the active view
        /// </summary>
        public Telranix.SolneVo.PhotoStudio.Modules.Erase.Views.EraseView ActiveView => viewService.ActiveView as Telranix.SolneVo.PhotoStudio.Modules.Erase.Views.EraseView;

        /// <summary>
        /// Retrieves the active view model
        /// </summary>
        public EraseViewModel ActiveViewModel => ActiveView?.ViewModel;

        /// <summary>
        /// Retrieves the active document
        /// </summary>
        public EraseDocument ActiveDocument => ActiveView?.Document as EraseDocument;

        #endregion

        #region Commands

        /// <summary>
        /// The CommunityToolkit generator turns this into a TabNavigateCommand property that takes
        /// the view name as its parameter. Navigation happens even with no active EraseView; only
        /// the tools service update is skipped.
        /// </summary>
        [RelayCommand]
        private void TabNavigate(string viewName)
        {
            if (ActiveView != null)
            {
                toolsService.Set(viewName);
            }
            regionManager.RequestNavigate("Erase_TopTabsContentRegion", viewName);
        }
        #endregion
    }
}
