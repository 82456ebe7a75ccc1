/*
 * Prism module that registers the sky-replacement module definition as a named singleton and binds
 * each view to its view model for region navigation.
 */
using Prism.Ioc;
using Prism.Modularity;
using Licensing;
using Telranix.SolneVo.PhotoStudio.Core;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement;

public class SkyReplacementModule : IModule
{
	/// <summary>
	/// Registers the module definition and the views the host and the tab view models navigate to,
	/// each under its region navigation name and with its view model.
	/// </summary>
	public void RegisterTypes(IContainerRegistry containerRegistry)
	{
		// The definition is registered under its class name, so a single shared instance is
		// resolved by that key.
		containerRegistry.RegisterSingleton<IModuleDefinition, SkyReplacementModuleDefinition>(nameof(SkyReplacementModuleDefinition));

		containerRegistry.RegisterForNavigation<ImageNavigatorView, SharedViewModel>("SkyReplacement_ImageNavigatorView");
		// PaneView is registered under the toolbar navigation name, which matches the ToolbarView
		// name that the module definition hands to the host.
		containerRegistry.RegisterForNavigation<PaneView, PaneViewModel>("SkyReplacement_ToolbarView");
		containerRegistry.RegisterForNavigation<ArtboardView, ArtboardViewModel>("SkyReplacement_ArtboardView");
		containerRegistry.RegisterForNavigation<AutoAiView, SkyLibraryViewModel>("SkyReplacement_AutoAiView");
		containerRegistry.RegisterForNavigation<AdjustmentsView, AdjustmentsTabsViewModel>("SkyReplacement_AdjustmentsView");
		containerRegistry.RegisterForNavigation<SkyView, SkySettingsViewModel>("SkyReplacement_SkyView");
		containerRegistry.RegisterForNavigation<EdgeView, EdgeViewModel>("SkyReplacement_EdgeView");
		containerRegistry.RegisterForNavigation<SelectionView, TrimapViewModel>("SkyReplacement_SelectionView");
	}

	/// <summary>
	/// Nothing runs at initialization; all setup happens through the registrations above.
	/// </summary>
	public void OnInitialized(IContainerProvider containerProvider)
	{
	}
}
