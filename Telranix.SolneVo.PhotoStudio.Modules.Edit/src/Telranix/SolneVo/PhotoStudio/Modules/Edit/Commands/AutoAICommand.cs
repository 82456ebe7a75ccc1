/*
 * Turns on automatic correction by setting the view model's IsAutoCorrection to true. The command
 * is offered only outside the crop tool, when the base check passes, and while that flag is not
 * already true.
 */
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Commands
{
    public sealed class AutoAICommand : EditCommand
    {
        public AutoAICommand(EditViewModel vm) : base(vm)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return !IsInCropTool && base.CanExecute(parameter) && ViewModel.IsAutoCorrection != true;
        }

        public override void Execute(object parameter)
        {
            ViewModel.IsAutoCorrection = true;
        }
    }
}
