/*
 * Adds nothing to SharedViewModel and only passes on the view service and tool manager.
 */
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Documents;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.ViewModels
{
	public class ArtboardViewModel : SharedViewModel
	{
		public ArtboardViewModel(IViewService viewService, ToolManager toolManager)
			: base(viewService, toolManager)
		{
		}
	}
}
