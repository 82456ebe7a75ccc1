/*
 * Shares the active Erase view, its view model and document, plus the tool manager, with bindings
 * across the Erase main views. The constructor subscribes to active-view changes, then records the
 * current tool before subscribing to tool changes. The handlers only raise change notifications,
 * since the Active* properties are computed from the view service on each read.
 */
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels
{
    /// <summary>
    /// View model for shared main view properties
    /// </summary>
    public class SharedViewModel : NotificationObject
    {
        #region Fields

        private readonly IViewService viewService;
        private readonly ToolManager toolManager;
        private ITool activeTool = null;

        #endregion

        #region Lifecycle

        public SharedViewModel(IViewService viewService, ToolManager toolManager)
        {
            this.viewService = viewService;
            this.toolManager = toolManager;

            this.viewService.ActiveViewChanged += OnActiveViewChanged;

            // Captured before the tool subscription, so the first ActiveToolChanged compares
            // against the real current tool.
            activeTool = this.toolManager.ActiveTool;
            this.toolManager.ActiveToolChanged += OnActiveToolChanged;
        }

        #endregion

        #region Events

        /// <summary>
        /// For a real change, raises Is{TypeName} and {TypeName} for the outgoing tool and then for
        /// the incoming one, so bindings on either tool's properties re-read; a repeat of the
        /// current tool raises nothing.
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

        /// <summary>
        /// Unlike EraseMainViewModel, this handler only raises the three Active* properties again
        /// and does not touch any tools service.
        /// </summary>
        private void OnActiveViewChanged(object sender, ViewChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(ActiveView));
            RaisePropertyChanged(nameof(ActiveViewModel));
            RaisePropertyChanged(nameof(ActiveDocument));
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

        /// <summary>
        /// Gets the tool manager
        /// </summary>
        public ToolManager ToolManager => toolManager;

        #endregion
    }
}
