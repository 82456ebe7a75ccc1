using Telranix.SolneVo.Core;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.PhotoStudio.Core.Commands;
using Telranix.SolneVo.PhotoStudio.Core.Properties;
using Telranix.SolneVo.PhotoStudio.Core.Views;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Views;
using System;
using System.Windows.Input;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models
{
    /// <summary>
    ///     View used for the corrections
    /// </summary>
    public class RemoveBackgroundView : PhotoStudioView
    {
        /// <summary>
        ///     Creates the background view
        /// </summary>
        /// <param name="viewModel">The corrections view model</param>
        public RemoveBackgroundView(RemoveBackgroundViewModel viewModel)
            : base(viewModel)
        {
        }

        /// <summary>
        ///     Called to initialize the view commands
        /// </summary>
        protected override void InitializeCommands()
        {
            // Command classes are looked up in the namespace of RemoveBgCommand, taken as its
            // full name up to the last dot.
            var viewNamespace = typeof(Commands.RemoveBgCommand).FullName;
            viewNamespace = viewNamespace.Substring(0, viewNamespace.LastIndexOf('.'));

            // Iterate over all commands
            foreach (RoutedUICommand command in BaseCommands<ViewCommands, StringTable>.AllCommands)
            {
                // Type.GetType with a plain name only finds types in the calling assembly or
                // mscorlib, so commands elsewhere resolve to null and are skipped.
                var commandType = Type.GetType(viewNamespace + "." + command.Name + "Command");
                if (commandType != null)
                {
                    // Each command type needs a constructor taking the view model; types that are
                    // not SceneCommand are ignored.
                    if (Activator.CreateInstance(commandType, ViewModel) is SceneCommand sceneCommand)
                    {
                        // Add the command
                        AddCommand(command.Name, sceneCommand);
                    }
                }
            }

            // Base commands are added after the named ones found here.
            base.InitializeCommands();
        }
    }
}
