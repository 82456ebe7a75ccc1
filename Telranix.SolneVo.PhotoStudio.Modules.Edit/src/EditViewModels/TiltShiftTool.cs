/*
 * Tilt-shift tool that creates its behavior only when asked.
 */
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Core.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Tools.Behaviors;

namespace EditViewModels
{
    internal class TiltShiftTool : Tool
    {
        public TiltShiftTool(ToolContext b) : base(b)
        {
        }

        public override ToolBehaviorBase CreateToolBehavior()
        {
            // Looks up the active view per call, binding each new behavior to the view active
            // then.
            return new TiltShiftBehavior(base.GetActiveViewContext());
        }
    }
}
