/*
 * A graduated blur view model that adds nothing to GraduatedBlurViewModelAbstract; it forwards the
 * view service, tool manager and event aggregator to the base.
 */
using Prism.Events;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels.Tools.GraduatedBlur;
namespace EditViewModels
{
	internal class GraduatedBlurAlternateViewModel : GraduatedBlurViewModelAbstract
	{
		public GraduatedBlurAlternateViewModel(IViewService viewService, ToolManager toolManager, IEventAggregator eventAggregator) : base(viewService, toolManager, eventAggregator)
		{

		}
	}
}
