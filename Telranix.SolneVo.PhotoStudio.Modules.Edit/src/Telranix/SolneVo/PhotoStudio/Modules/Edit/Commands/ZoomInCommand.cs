/*
 * Zooms the SceneView's artboard in by one step and is disabled when ZoomFactor exactly equals
 * MaxZoomFactor.
 */
using Telranix.SolneVo.DesignSurface.Views;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Commands
{
    public class ZoomInCommand : EditCommand
    {
        public ZoomInCommand(EditViewModel vm)
			: base(vm)
        {
        }

        public override bool CanExecute(object parameter)
        {
            var artBoard = ((SceneView)View).Artboard;
            // This is an exact comparison, so a factor just below the maximum keeps the command
            // enabled.
            return artBoard.ZoomFactor != artBoard.MaxZoomFactor;
        }

        public override void Execute(object parameter)
        {
            ((SceneView)View).Artboard.ZoomIn();
        }
    }
}
