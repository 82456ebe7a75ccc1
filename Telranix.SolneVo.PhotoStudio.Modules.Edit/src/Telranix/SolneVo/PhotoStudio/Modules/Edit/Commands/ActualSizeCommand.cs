/*
 * Edit command that casts the view to SceneView and calls ActualSize on its artboard; if View is
 * not a SceneView, the cast throws.
 */
using Telranix.SolneVo.DesignSurface.Views;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Commands
{
	public class ActualSizeCommand : EditCommand
    {
        public ActualSizeCommand(EditViewModel vm)
			: base(vm)
		{
		}

        public override void Execute(object parameter)
        {
            ((SceneView)View).Artboard.ActualSize();
        }
	}
}
