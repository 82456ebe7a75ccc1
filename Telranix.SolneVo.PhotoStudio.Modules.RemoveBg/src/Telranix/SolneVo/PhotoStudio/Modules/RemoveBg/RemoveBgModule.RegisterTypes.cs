using System;
using System.Net.Http;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.PhotoStudio.Core;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Views;
using Prism.Ioc;
using Refit;
using RemoveBgViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg;

public partial class RemoveBgModule
{
	/// <summary>
	/// Registers the module's services (singletons where they hold the state of the open image or
	/// of the user's choices), the views its region names reach with their view models, and the
	/// module definition.
	/// </summary>
	public void RegisterTypes(IContainerRegistry containerRegistry)
	{
		// Folder for the user's settings files and imported backgrounds.
		containerRegistry.RegisterSingleton<FileServiceSettings>(() => new FileServiceSettings
		{
			Path = DirectoryHelper.GetUserDirectory("RemoveBg")
		});
		containerRegistry.RegisterSingleton<FileStorageSettings>(() => new FileStorageSettings
		{
			DerectoryPath = DirectoryHelper.GetUserDirectory("RemoveBg")
		});
		containerRegistry.RegisterSingleton<IFileService, FileService>();
		containerRegistry.RegisterSingleton<IEmbeddedResourcesService, EmbeddedResourcesService>();
		containerRegistry.RegisterSingleton<IArtBoardImageStorage, InMemoryArtBoardImageStorage>();
		containerRegistry.RegisterSingleton<IImageProcessor, ImageProcessor>();

		// The settings of the open image live as long as the program; the recent colours are kept
		// on disk.
		containerRegistry.RegisterSingleton<ISettingsStorage<ImageSettings>, InMemorySettingsStorage<ImageSettings>>();
		containerRegistry.RegisterSingleton<ISettingsStorage<RecentColorSettings>, JsonFileSettingsStorage<RecentColorSettings>>();

		// The artboard resolves the concrete type, so both names give one instance.
		containerRegistry.RegisterSingleton<ImageSettingsService>();
		containerRegistry.RegisterSingleton<IImageSettingsService>(c => c.Resolve<ImageSettingsService>());

		containerRegistry.RegisterSingleton<IHistoryService<ImageHistoryItem>, HistoryService<ImageHistoryItem>>();
		containerRegistry.RegisterSingleton<RemoveBgUndoService>();
		containerRegistry.RegisterSingleton<IImageService, ImageService>();

		// The local model is used when it is installed beside the module, else the web API.
		containerRegistry.RegisterSingleton<ArtificialIntelligenceSettings>(() => new ArtificialIntelligenceSettings
		{
			ModelsDirectoryPath = CutoutHelper.RemoveBgModelPath
		});
		containerRegistry.RegisterSingleton<ISolnevoWebApi>(c => RestService.For<ISolnevoWebApi>(new HttpClient
		{
			BaseAddress = new Uri(c.Resolve<ArtificialIntelligenceSettings>().WebApiBaseAddress)
		}));
		containerRegistry.RegisterSingleton<IArtificialIntelligenceService, ArtificialIntelligenceService>();
		containerRegistry.RegisterSingleton<IWebArtificialIntelligenceService, WebArtificialIntelligenceService>();
		containerRegistry.RegisterSingleton<IArtificialIntelligenceFactory, ArtificialIntelligenceFactory>();

		containerRegistry.RegisterSingleton<IModuleDefinition, RemoveBgModuleDefinition>(nameof(RemoveBgModuleDefinition));

		// Host regions.
		containerRegistry.RegisterForNavigation<ImageNavigatorView, ImageNavigatorViewModel>("RemoveBg_ImageNavigatorView");
		containerRegistry.RegisterForNavigation<ToolbarView, PaneViewModel>("RemoveBg_ToolbarView");
		containerRegistry.RegisterForNavigation<ArtboardView, RemoveBgEditorViewModel>("RemoveBg_ArtboardView");

		// Top tabs: automatic backgrounds and manual adjustments.
		containerRegistry.RegisterForNavigation<AutoAiView, TabSelectorViewModel>(ViewNames.AutoAiView);
		containerRegistry.RegisterForNavigation<ColorView, BackgroundColorViewModel2>(ViewNames.ColorView);
		containerRegistry.RegisterForNavigation<ImagesView, BackgroundPickerViewModel>(ViewNames.ImagesView);
		containerRegistry.RegisterForNavigation<BlurView, BlurViewModel>(ViewNames.BlurView);
		containerRegistry.RegisterForNavigation<AdjustmentsView, RemoveBgViewModels.AdjustmentsViewModel>(ViewNames.AdjustmentsView);

		// Adjustment tabs: background, edge and selection brush.
		containerRegistry.RegisterForNavigation<BackgroundView, BackgroundContentViewModel>(ViewNames.BackgroundView);
		containerRegistry.RegisterForNavigation<EdgeView, EdgeSettingsViewModel>(ViewNames.EdgeView);
		containerRegistry.RegisterForNavigation<SelectionView, BrushToolViewModel>(ViewNames.SelectionView);

		// Background kinds and, for colours, solid, linear and radial.
		containerRegistry.RegisterForNavigation<BackgroundByColorView, BackgroundColorViewModel3>(ViewNames.BackgroundByColorView);
		containerRegistry.RegisterForNavigation<BackgroundByBlurView, BackgroundBlurViewModel>(ViewNames.BackgroundByBlurView);
		containerRegistry.RegisterForNavigation<BackgroundByImageView, BackgroundSettingsViewModel>(ViewNames.BackgroundByImageView);
		containerRegistry.RegisterForNavigation<BackgroundColorView, RecentColorsViewModel>(ViewNames.BackgroundColorView);
		containerRegistry.RegisterForNavigation<LinearGradientView, GradientBackgroundViewModel>(ViewNames.BackgroundLinearGradientView);
		containerRegistry.RegisterForNavigation<RadialGradientView, RemoveBgViewModels.BackgroundColorViewModel>(ViewNames.BackgroundRadialGradientView);
	}
}
