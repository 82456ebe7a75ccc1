/*
 * Centers the default view's artboard, ignoring the parameter and keeping the base class's
 * CanExecute.
 */
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Commands
{
    public class CenterCommand : SkyReplacementCommand
    {
        public CenterCommand(SkyReplacementViewModel vm)
            : base(vm)
        {
        }

        public override void Execute(object parameter)
        {
            View.Artboard.CenterView();
        }
    }
}
