/*
 * Reuses RotateRightCommand with the undo label RotateLeft and an Angle of 360 - 90 = 270, so the
 * same rotation helper receives a non-negative angle.
 */
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Commands
{
    public class RotateLeftCommand : RotateRightCommand
    {
        public RotateLeftCommand(EditViewModel vm)
            : base(vm)
        {
        }

        protected override string UndoDescription { get { return "RotateLeft"; } }

        public override bool CanExecute(object parameter)
        {
            return base.CanExecute(parameter);
        }
        protected override int Angle { get { return 360 - 90; } }
    }
}
