using Telranix.SolneVo.PhotoStudio.Modules.Erase.Views;
using Prism.Ioc;
using Prism.Modularity;
using Telranix.SolneVo.DesignSurface;
using Telranix.SolneVo.PhotoStudio.Core.Enums;
using Telranix.SolneVo.PhotoStudio.Core;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Views.Tools;
using CloneStampViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase;

/// <summary>
/// Prism module with no initialization work; the views and services come from the module
/// definition.
/// </summary>
public class EraseModule : IModule
{
    /// <summary>
    /// Registers the module definition, the tools service shared by the panels, and each view under
    /// the name the host (EraseModuleDefinition) or the tab commands (EraseViewNames) navigate to,
    /// with its view model.
    /// </summary>
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterSingleton<IModuleDefinition, EraseModuleDefinition>(nameof(EraseModuleDefinition));

        // One tools service, so the tab panels and the pane share the last chosen tab.
        containerRegistry.RegisterSingleton<ToolsService>();

        // Host regions.
        containerRegistry.RegisterForNavigation<ImageNavigatorView, EraseWorkspaceViewModel>("EraseImageNavigatorView");
        containerRegistry.RegisterForNavigation<PaneView, PaneViewModel>("Erase_EraseToolbarView");
        containerRegistry.RegisterForNavigation<ArtboardView, ArtboardViewModel>("Erase_EraseArtboardView");

        // Top tabs (Erase_TopTabsContentRegion) and tool tabs (Erase_ToolsContentRegion).
        containerRegistry.RegisterForNavigation<AutoAiView, ToolSelectionViewModel>(EraseViewNames.AutoAiView);
        containerRegistry.RegisterForNavigation<ToolsView, EraseToolsViewModel>(EraseViewNames.ToolsView);
        containerRegistry.RegisterForNavigation<CloneView, CloneStampViewModel>(EraseViewNames.CloneView);
        containerRegistry.RegisterForNavigation<PatchView, PatchToolViewModel>(EraseViewNames.PatchView);
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
    }
}
