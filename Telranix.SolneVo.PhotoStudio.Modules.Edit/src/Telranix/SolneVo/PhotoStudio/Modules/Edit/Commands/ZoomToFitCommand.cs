/*
 * Edit command that calls ZoomToFit on the SceneView's artboard and is enabled only while the
 * artboard's CanZoomToFit returns true.
 */
using Telranix.SolneVo.DesignSurface.Views;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Commands
{
    public class ZoomToFitCommand : EditCommand
    {
        public ZoomToFitCommand(EditViewModel vm)
			: base(vm)
		{
		}

        public override bool CanExecute(object parameter)
        {
            return ((SceneView)View).Artboard.CanZoomToFit();
        }

        public override void Execute(object parameter)
        {
            ((SceneView)View).Artboard.ZoomToFit();
        }
	}
}
