using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Core.Tools;

namespace Licensing;

/// <summary>
/// Pan tool, used to move the artboard.
/// </summary>
internal class PanTool : Tool
{
    /// <summary>
    /// Creates a tool whose behavior pans the view.
    /// </summary>
    public PanTool(ToolContext toolContext) : base(toolContext)
    {
    }

    public override ToolBehaviorBase CreateToolBehavior()
    {
        return new PanToolBehavior(GetActiveViewContext());
    }
}
