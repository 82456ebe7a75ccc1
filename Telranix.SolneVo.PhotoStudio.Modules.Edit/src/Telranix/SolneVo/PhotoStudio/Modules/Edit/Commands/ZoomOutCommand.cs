/*
 * Zooms the SceneView's artboard out by one step and is disabled when ZoomFactor exactly equals
 * MinZoomFactor.
 */
using Telranix.SolneVo.DesignSurface.Views;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Commands
{
        public class ZoomOutCommand : EditCommand
    {
        public ZoomOutCommand(EditViewModel vm)
			: base(vm)
		{
		}

        public override bool CanExecute(object parameter)
        {
            var artBoard = ((SceneView)View).Artboard;
            // This is an exact comparison, so a factor just above the minimum keeps the command
            // enabled.
            return artBoard.ZoomFactor != artBoard.MinZoomFactor;
        }

        public override void Execute(object parameter)
        {
            ((SceneView)View).Artboard.ZoomOut();
        }
	}
}
