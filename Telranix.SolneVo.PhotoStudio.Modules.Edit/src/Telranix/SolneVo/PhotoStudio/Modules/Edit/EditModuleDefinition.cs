/*
 * Describes the edit feature to the host: a fixed Id, a localized name and description,
 * FeatureType.Edit, the three region view names and the routed commands it exposes. These values
 * are captured once in the constructor and returned by the overriding properties. The stored
 * service provider is passed on to a DesignerService when CreateDesignerService is called.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.PhotoStudio.Core;
using Telranix.SolneVo.PhotoStudio.Core.Commands;
using Telranix.SolneVo.PhotoStudio.Core.Enums;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Commands;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Properties;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit
{
    public class EditModuleDefinition : ModuleDefinition
    {
        #region Private Fields

        private readonly IServiceProvider _serviceProvider;
        private readonly string _name;
        private readonly FeatureType _type;
        private readonly string _description;
        private readonly ModuleViewNames _moduleViewNames;


        #endregion Private Fields

        #region Constructors

        public EditModuleDefinition( IServiceProvider serviceProvider )

        {
            // Name and description are read from the string table once, so later reads return the
            // text of that moment.
            _name = StringTable.Edit_Name;
            _type = FeatureType.Edit;
            _description = StringTable.Edit_Description;
            // These names equal the keys EditModule registers the views under, so a rename here
            // needs the same change there.
            _moduleViewNames = new ModuleViewNames
            {
                ImageNavigatorView = nameof( EditImageNavigatorView ) ,
                ToolbarView = nameof( Views.Edit_EditToolbarView ) ,
                ArtboardView = nameof( Views.Edit_EditArtboardView )
            };

            _serviceProvider = serviceProvider;
        }

        #endregion Constructors

        public override string Id
        {
            get { return "b6874064-2705-4660-8f70-41948230c292"; }
        }
        /// <inheritdoc />
        public override string Name
        {
            get
            {
                return _name;
            }
        }

        /// <inheritdoc />
        public override FeatureType Type
        {
            get
            {
                return _type;
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Returns the description of module
        /// </summary>
        public override string Description
        {
            get
            {
                return _description;
            }
        }

        /// <inheritdoc />
        public override ModuleViewNames ModuleViewNames
        {
            get
            {
                return _moduleViewNames;
            }
        }

        /// <inheritdoc />
        public override IEnumerable<RoutedUICommand> AllCommands
        {
            get
            {
                // A new list is built on each get, with image commands first and view commands
                // second. Each group gets its text from its own string table: the module's for
                // image commands and the core one for view commands.
                List<RoutedUICommand> result = new List<RoutedUICommand>();
                result.AddRange( BaseCommands<ImageCommands, Edit.Properties.StringTable>.AllCommands );
                result.AddRange( BaseCommands<ViewCommands, Core.Properties.StringTable>.AllCommands );
                return result;
            }
        }


        #region Member Functions

        /// <inheritdoc />
        protected override IDesignerService CreateDesignerService()
        {
            // Each call creates a separate DesignerService, which registers its own set of tools.
            return new DesignerService( _serviceProvider );
        }

        #endregion Member Functions
    }
}
