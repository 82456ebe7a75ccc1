/*
 * Resets the default view's artboard to actual size, ignoring the command parameter and keeping
 * the base class's CanExecute.
 */
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Commands
{
    public class ActualSizeCommand : SkyReplacementCommand
    {
        public ActualSizeCommand(SkyReplacementViewModel vm)
            : base(vm)
        {
        }

        public override void Execute(object parameter)
        {
            View.Artboard.ActualSize();
        }
    }
}
