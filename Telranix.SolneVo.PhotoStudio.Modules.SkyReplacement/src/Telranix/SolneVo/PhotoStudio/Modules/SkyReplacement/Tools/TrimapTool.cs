using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Core.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Tools.Behaviors;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Tools;

/// <summary>
/// Class that represents the tool for trimap tool
/// </summary>
public class TrimapTool : Tool
{
    /// <summary>
    /// Initializes a new instance of the <see cref="TrimapTool"/> class.
    /// </summary>
    /// <param name="toolContext">The tool context,</param>
    public TrimapTool(ToolContext toolContext) : base(toolContext)
    {
    }

    /// <summary>
    /// Creates the tool behavior and returns it.
    /// </summary>
    /// <returns>Tool behavior</returns>
    public override ToolBehaviorBase CreateToolBehavior()
    {
        // A new behavior is made for the current active view each time.
        return new TrimapBehavior(GetActiveViewContext());
    }
}
