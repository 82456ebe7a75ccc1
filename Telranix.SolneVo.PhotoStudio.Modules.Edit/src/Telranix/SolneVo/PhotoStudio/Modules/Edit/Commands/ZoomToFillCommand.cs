/*
 * Edit command that casts the view to SceneView and calls ZoomToFill on its artboard; a view of
 * any other type makes the cast throw.
 */
using Telranix.SolneVo.DesignSurface.Views;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Commands
{
    public class ZoomToFillCommand : EditCommand
    {
        public ZoomToFillCommand(EditViewModel vm)
			: base(vm)
		{
		}

        public override void Execute(object parameter)
        {
            ((SceneView)View).Artboard.ZoomToFill();
        }
	}
}
