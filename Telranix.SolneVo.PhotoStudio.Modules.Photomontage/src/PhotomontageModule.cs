using Prism.Ioc;
using Prism.Modularity;
using PhotomontageSupport;
using Telranix.SolneVo.PhotoStudio.Core;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage
{
    /// <summary>
    /// Module class (for Prism)
    /// </summary>
    public class PhotomontageModule : IModule
    {
        #region IModule implementation

        /// <summary>
        /// Registers the module definition, the three views the host navigates to under the names
        /// in the definition's ModuleViewNames, and the tab views the pane and the More Items tab
        /// navigate to under ViewNames, each with its view model.
        /// </summary>
        /// <param name="containerRegistry">Container registry</param>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IModuleDefinition, PhotomontageModuleDefinition>(nameof(PhotomontageModuleDefinition));

            // Host regions; the pane view is the module's toolbar.
            containerRegistry.RegisterForNavigation<ImageNavigatorView, PhotomontageViewModelLoadedUnloaded>("PhotomontageImageNavigatorView");
            containerRegistry.RegisterForNavigation<PaneView, PaneViewModel>("PhotomontageToolbarView");
            containerRegistry.RegisterForNavigation<ArtboardView, ArtboardViewModel>("PhotomontageArtboardView");

            // Top tabs (PaneModel.TopTabsContentRegion): templates and the More Items tab.
            containerRegistry.RegisterForNavigation<TemplatesAiView, PhotomontageTemplatesViewModel>(ViewNames.TemplatesAiView);
            containerRegistry.RegisterForNavigation<MoreItemsView, MoreItemsViewModel>(ViewNames.MoreItemsView);

            // More Items tabs (PaneModel.MoreItemsContentRegion): texts, images and graphics.
            containerRegistry.RegisterForNavigation<TextView, TextLibraryViewModel>(ViewNames.TextView);
            containerRegistry.RegisterForNavigation<ImagesView, PropsViewModel>(ViewNames.ImagesView);
            containerRegistry.RegisterForNavigation<GraphicsView, NewFromSourceViewModel>(ViewNames.GraphicsView);
        }

        /// <summary>
        /// Load merge.
        /// </summary>
        /// <param name="containerProvider">Container provider</param>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
        #endregion
    }
}
