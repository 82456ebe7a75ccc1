/*
 * Describes the photomontage feature to the host. It exposes a fixed id, a localized name and
 * description, the feature type, and the navigation names of its three host views, which match the
 * names PhotomontageModule registers for navigation. AllCommands merges the photomontage and view
 * command sets. CreateDesignerService builds a DesignerService from the service provider kept by
 * the constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Telranix.SolneVo.PhotoStudio.Core;
using Telranix.SolneVo.PhotoStudio.Core.Commands;
using Telranix.SolneVo.PhotoStudio.Core.Enums;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage
{
    /// <summary>
    /// Photomontage module definition
    /// </summary>
    public class PhotomontageModuleDefinition : ModuleDefinition
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly string _name;
        private readonly FeatureType _type;
        private readonly string _description;
        private readonly ModuleViewNames _moduleViewNames;

        public PhotomontageModuleDefinition(IServiceProvider serviceProvider)
        {
            // Name and description are read from StringTable once here and kept in fields, so the
            // properties return the values resolved when the definition was built.
            _name = StringTable.Photomontage_Name;
            _type = FeatureType.PhotomontageModule;
            _description = StringTable.Photomontage_Description;
            // These strings equal the names PhotomontageModule passes to RegisterForNavigation; if
            // either side changes alone, navigation to that name finds no view.
            _moduleViewNames = new ModuleViewNames
            {
                ImageNavigatorView = "PhotomontageImageNavigatorView",
                ToolbarView = "PhotomontageToolbarView",
                ArtboardView = "PhotomontageArtboardView",
            };

            // Kept only for CreateDesignerService, which hands it to each new DesignerService.
            _serviceProvider = serviceProvider;
        }
        #region ModuleDefinition overrides

        /// <summary>
        /// Unique identifier (GUID)
        /// </summary>
        public override string Id
        {
            // A fixed literal returned on every read, so every instance reports the same id.
            get { return "ab9bc71f-d8c3-44b1-8c7d-41b797756c84"; }
        }

        /// <summary>
        /// Name of a feature.
        /// </summary>
        public override string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Type of a feature.
        /// </summary>
        public override FeatureType Type
        {
            get { return _type; }
        }

        /// <summary>
        /// Description of the feature.
        /// </summary>
        public override string Description
        {
            get { return _description; }
        }

        /// <summary>
        /// Module view names
        /// </summary>
        public override ModuleViewNames ModuleViewNames
        {
            get { return _moduleViewNames; }
        }
        /// <summary>
        /// All Commands
        /// </summary>
        public override IEnumerable<RoutedUICommand> AllCommands
        {
            get
            {
                // A new list is built on each read, so callers never hold or change a shared
                // collection. PhotomontageCommands come first, then ViewCommands, and a command
                // present in both appears twice.
                var commands = new List<RoutedUICommand>();
                commands.AddRange(PhotomontageCommands.AllCommands);
                commands.AddRange(ViewCommands.AllCommands);
                return commands;
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Create designer service
        /// </summary>
        /// <returns>The service</returns>
        protected override IDesignerService CreateDesignerService()
        {
            // Each call returns a new service built with the provider given to this definition.
            return new DesignerService(_serviceProvider);
        }
        #endregion
    }
}
