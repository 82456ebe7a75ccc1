/*
 * Registers the background-removal feature with the host. RemoveBgModule is the Prism module entry
 * and does nothing on initialization, while RemoveBgModuleDefinition describes the feature and
 * builds its designer. The definition receives the services through its constructor and hands each
 * one unchanged to every DesignerService it creates, so all designers share the same storage,
 * undo, history and dual-view instances. Its properties report fixed identity text, view names and
 * the command list.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Windows;
using System.Windows.Input;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Controls.Helpers;
using Telranix.SolneVo.PhotoStudio.Core;
using Telranix.SolneVo.PhotoStudio.Core.Commands;
using Telranix.SolneVo.PhotoStudio.Core.Enums;
using Telranix.SolneVo.PhotoStudio.Core.Services;
using Telranix.SolneVo.PhotoStudio.Core.ViewModels;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Refit;
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg;
public partial class RemoveBgModule : IModule
{
	public void OnInitialized(IContainerProvider containerProvider)
	{
	}
}
public class RemoveBgModuleDefinition : ModuleDefinition
{
	private readonly IArtBoardImageStorage _artBoardImageStorage;

	private readonly IFileService _fileService;

	private readonly IImageProcessor _imageProcessor;

	private readonly IEventAggregator _eventAggregator;

	private readonly IImageSettingsService _imageSettingsService;

	private readonly IServiceProvider _serviceProvider;

	private readonly RemoveBgUndoService _undoService;

	private readonly IHistoryService<ImageHistoryItem> _historyService;

	private readonly IArtificialIntelligenceFactory _artificialIntelligenceFactory;

	private readonly DualViewService _dualViewService;

	private readonly FeatureType _featureType;

	/// <summary>
	/// A fixed identifier string that does not change with the localized name.
	/// </summary>
	public override string Id => "e4b0680a-0d27-42a5-8f32-5e8d515ad0b6";

	public override string Name => StringTable.Module_Name;

	public override FeatureType Type => _featureType;

	public override string Description => StringTable.Module_Description;

	public override bool NeedsApplyPopup => true;

	/// <summary>
	/// Builds a new object on each read, so a caller that alters it does not affect later reads.
	/// </summary>
	public override ModuleViewNames ModuleViewNames => new ModuleViewNames
	{
		ImageNavigatorView = "RemoveBg_ImageNavigatorView",
		ToolbarView = "RemoveBg_ToolbarView",
		ArtboardView = "RemoveBg_ArtboardView"
	};

	/// <summary>
	/// Creates a new list on each read, holding only the shared ViewCommands set from the core
	/// StringTable; the module adds no commands of its own.
	/// </summary>
	public override IEnumerable<RoutedUICommand> AllCommands
	{
		get
		{
			List<RoutedUICommand> commands = new List<RoutedUICommand>();
			commands.AddRange(BaseCommands<ViewCommands, Telranix.SolneVo.PhotoStudio.Core.Properties.StringTable>.AllCommands);
			return commands;
		}
	}

	/// <summary>
	/// Parameters follow the same order as the DesignerService constructor, so
	/// CreateDesignerService can forward them directly.
	/// </summary>
	public RemoveBgModuleDefinition(IServiceProvider serviceProvider, IArtBoardImageStorage artBoardImageStorage, IFileService fileService, IImageProcessor imageProcessor, IEventAggregator eventAggregator, IImageSettingsService imageSettingsService, RemoveBgUndoService undoService, IHistoryService<ImageHistoryItem> historyService, IArtificialIntelligenceFactory artificialIntelligenceFactory, DualViewService dualViewService)
	{
		_serviceProvider = serviceProvider;
		_artBoardImageStorage = artBoardImageStorage;
		_fileService = fileService;
		_imageProcessor = imageProcessor;
		_eventAggregator = eventAggregator;
		_imageSettingsService = imageSettingsService;
		_undoService = undoService;
		_historyService = historyService;
		_artificialIntelligenceFactory = artificialIntelligenceFactory;
		_dualViewService = dualViewService;
	}

	/// <summary>
	/// Each call yields a fresh DesignerService, but the services passed in are the same instances
	/// each time, so state kept in storage, undo or history is not per designer.
	/// </summary>
	protected override IDesignerService CreateDesignerService()
	{
		return new DesignerService(_serviceProvider, _artBoardImageStorage, _fileService, _imageProcessor, _eventAggregator, _imageSettingsService, _undoService, _historyService, _artificialIntelligenceFactory, _dualViewService);
	}
}
