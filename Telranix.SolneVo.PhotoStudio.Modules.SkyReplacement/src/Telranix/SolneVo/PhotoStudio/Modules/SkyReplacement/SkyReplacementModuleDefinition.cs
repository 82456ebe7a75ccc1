/*
 * Describes the sky-replacement feature to the host: a fixed id, a localized name and description,
 * the DSLR feature type, the navigation names of its three host views, and its commands. It also
 * builds the DesignerService that creates its documents and tools.
 */
using Telranix.SolneVo.PhotoStudio.Core;
using Telranix.SolneVo.PhotoStudio.Core.Commands;
using Telranix.SolneVo.PhotoStudio.Core.Enums;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Properties;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement;

public class SkyReplacementModuleDefinition : ModuleDefinition
{
	private readonly IServiceProvider _serviceProvider;

	private readonly string _name;

	private readonly string _description;

	private readonly FeatureType _type;

	private readonly ModuleViewNames _moduleViewNames;

	/// <summary>
	/// The id is a constant string, the same for every instance.
	/// </summary>
	public override string Id => "f51355ab-d96f-4aeb-a995-2d32093eea3a";

	public override string Name => this._name;

	public override string Description => this._description;

	public override bool NeedsApplyPopup => true;

	public override FeatureType Type => this._type;

	public override ModuleViewNames ModuleViewNames => this._moduleViewNames;

	public override IEnumerable<RoutedUICommand> AllCommands
	{
		get
		{
			// A new list is built on each read, so callers can add to or remove from it without
			// changing ViewCommands.AllCommands.
			List<RoutedUICommand> commands = new List<RoutedUICommand>();
			commands.AddRange(ViewCommands.AllCommands);
			return commands;
		}
	}

	public SkyReplacementModuleDefinition(IServiceProvider serviceProvider)
	{
		this._name = StringTable.SkyReplacement_Name;
		this._description = StringTable.SkyReplacement_Description;
		this._type = FeatureType.DSLR;
		// These names must match the ones used in SkyReplacementModule's navigation registrations.
		this._moduleViewNames = new ModuleViewNames
		{
			ImageNavigatorView = "SkyReplacement_ImageNavigatorView",
			ToolbarView = "SkyReplacement_ToolbarView",
			ArtboardView = "SkyReplacement_ArtboardView"
		};
		this._serviceProvider = serviceProvider;
	}

	protected override IDesignerService CreateDesignerService()
	{
		return new DesignerService(this._serviceProvider);
	}
}
