/*
 * Describes the erase feature: the name and description come from the string table, the feature is
 * filed under Retouch, and ModuleViewNames holds the three navigation names that EraseModule
 * registers. The constructor fixes every value, and the properties only return them.
 * CreateDesignerService builds a DesignerService with the same service provider.
 */
using Telranix.SolneVo.Core;
using Telranix.SolneVo.DesignSurface;
using Telranix.SolneVo.PhotoStudio.Core;
using Telranix.SolneVo.PhotoStudio.Core.Commands;
using Telranix.SolneVo.PhotoStudio.Core.Enums;
using Telranix.SolneVo.PhotoStudio.Core.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Views;
using Prism.Ioc;
using Prism.Modularity;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase;

public class EraseModuleDefinition : ModuleDefinition
{

    private readonly IServiceProvider _serviceProvider;
    private readonly string _name;
    private readonly FeatureType _type;
    private readonly string _description;
    private readonly ModuleViewNames _moduleViewNames;

    public EraseModuleDefinition(IServiceProvider serviceProvider)
    {
        _name = Properties.StringTable.EraseObjects;
        _type = FeatureType.Retouch;
        _description = Properties.StringTable.Erase_Description;
        // These names must match those passed to RegisterForNavigation in EraseModule, or
        // navigation to these regions finds no view.
        _moduleViewNames = new ModuleViewNames
        {
            ImageNavigatorView = "EraseImageNavigatorView",
            ToolbarView = "Erase_EraseToolbarView",
            ArtboardView = "Erase_EraseArtboardView"
        };
        _serviceProvider = serviceProvider;
    }

    public override string Id
    {
        // A fixed identifier, returned unchanged on every call.
        get { return "3ab5fa82-38ff-4226-97ce-d0f1bacef59d"; }
    }

    public override string Name
    {
        get { return _name; }
    }

    public override FeatureType Type
    {
        get { return _type; }
    }

    public override string Description
    {
        get { return _description; }
    }

    public override ModuleViewNames ModuleViewNames
    {
        get { return _moduleViewNames; }
    }

    protected override IDesignerService CreateDesignerService()
    {
        // Each call builds a new service that shares the definition's provider.
        return new DesignerService(_serviceProvider);
    }

    public override IEnumerable<RoutedUICommand> AllCommands
    {
        get
        {
            // A new list is built on every get, so a caller that changes it leaves the base
            // command set untouched.
            List<RoutedUICommand> commands = new List<RoutedUICommand>();
            commands.AddRange(BaseCommands<ViewCommands, StringTable>.AllCommands);
            return commands;
        }
    }
}
