using Prism.Ioc;
using Prism.Modularity;
using EditViewModels;
using Telranix.SolneVo.PhotoStudio.Core;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Services;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Views;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Views.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Views.Tools.GraduatedBlur;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit
{
    /// <summary>
    /// Prism module entry point; the editing workspace itself is described by EditModuleDefinition.
    /// </summary>
    public class EditModule : IModule
    {
        /// <summary>
        /// Registers the module definition (the start collects every named IModuleDefinition), the
        /// frame colours service, and every view the module's region names reach, each with the
        /// view model its panel binds to.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IModuleDefinition, EditModuleDefinition>(nameof(EditModuleDefinition));
            containerRegistry.RegisterSingleton<FramesRecentColorsService>();

            // Host regions: the names EditModuleDefinition gives for navigator, toolbar and artboard.
            containerRegistry.RegisterForNavigation<EditImageNavigatorView, ArtboardViewModel>(nameof(EditImageNavigatorView));
            containerRegistry.RegisterForNavigation<Edit_EditToolbarView, PaneViewModel>(nameof(Edit_EditToolbarView));
            containerRegistry.RegisterForNavigation<Edit_EditArtboardView, ArtboardViewModel>(nameof(Edit_EditArtboardView));

            // Top tabs of the pane (region Edit_TopTabsContentRegion).
            containerRegistry.RegisterForNavigation<AutoAiView, LutFilterViewModel>("Edit_AutoAiView");
            containerRegistry.RegisterForNavigation<CropView, CropToolViewModel>("Edit_CropView");
            containerRegistry.RegisterForNavigation<ToolsView, ToolsTabNavigator>("Edit_ToolsView");

            // Panels of the tools tab (region Edit_ToolsContentRegion).
            containerRegistry.RegisterForNavigation<CorrectionView, EditAdjustmentsViewModel>(ViewNames.CorrectionView);
            containerRegistry.RegisterForNavigation<EffectView, EffectsSettingsViewModel>(ViewNames.EffectView);
            containerRegistry.RegisterForNavigation<CreativeView, EditViewModel2>(ViewNames.CreativeView);

            // Graduated blur shapes of the effects panel (region Edit_ToolsEffectGraduatedBlurContent).
            containerRegistry.RegisterForNavigation<LinearBlurView, GraduatedBlurViewModel>("Edit_LinearBlurView");
            containerRegistry.RegisterForNavigation<RadialBlurView, GraduatedBlurSecondaryViewModel>("Edit_RadialBlurView");
            containerRegistry.RegisterForNavigation<CustomBlurView, GraduatedBlurAlternateViewModel>("Edit_CustomBlurView");
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {

        }
    }
}
