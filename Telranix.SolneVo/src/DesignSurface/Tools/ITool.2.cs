/*
 * Tool contract: activation state and visibility, a factory for the tool's behavior, and access to
 * the active scene view and its behavior context.
 */
using Telranix.SolneVo.DesignSurface.Views;
namespace Telranix.SolneVo.DesignSurface.Tools
{
    public interface ITool
    {
        ToolBehaviorBase CreateToolBehavior();
        void Activate();
        void Deactivate();
        SceneView ActiveView { get; }
        bool IsActive { get; }
        bool IsVisible { get; }
        ToolBehaviorContext GetActiveViewContext();
        ToolContext ToolContext { get; }
    }
}
