/*
 * Artboard view model that adds nothing to SharedViewModel and only passes the view service and
 * tool manager to it.
 */
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Documents;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;

public class ArtboardViewModel : SharedViewModel
{
    public ArtboardViewModel(IViewService viewService, ToolManager toolManager)
        : base(viewService, toolManager)
    { }
}
