/*
 * A graduated blur view model that adds nothing to GraduatedBlurViewModelAbstract and forwards its
 * three services to the base.
 */
using Prism.Events;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels.Tools.GraduatedBlur;
namespace EditViewModels
{
	internal class GraduatedBlurViewModel : GraduatedBlurViewModelAbstract
	{
		public GraduatedBlurViewModel(IViewService viewService, ToolManager toolManager, IEventAggregator eventAggregator) : base(viewService, toolManager, eventAggregator)
		{
		}
	}
}
