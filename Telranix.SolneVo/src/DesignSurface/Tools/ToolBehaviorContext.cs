using Telranix.SolneVo.DesignSurface.Views;

namespace Telranix.SolneVo.DesignSurface.Tools;

/// <summary>
/// What a tool behavior works with: the tool context, the tool that created it and the view it
/// was created for.
/// </summary>
public class ToolBehaviorContext
{
    public ToolBehaviorContext(ToolContext toolContext, ITool activeTool, SceneView activeView)
    {
        ToolContext = toolContext;
        ActiveTool = activeTool;
        ActiveView = activeView;
    }

    public ToolContext ToolContext { get; }

    public ITool ActiveTool { get; }

    public SceneView ActiveView { get; }

    /// <summary>
    /// The view the behavior was created for (same as ActiveView).
    /// </summary>
    public SceneView View => ActiveView;

    public ISnappingEngine SnappingEngine => ToolContext.SnappingEngine;
}
