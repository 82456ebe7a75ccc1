/*
 * Panning tool whose behavior is built on demand.
 */
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Core.Tools;

namespace EditViewModels
{
    internal class PanTool : Tool
    {
        
        public PanTool(ToolContext b) : base(b)
        {
        }

        public override ToolBehaviorBase CreateToolBehavior()
        {
            // Each call builds a new behavior bound to whichever view is active at that moment.
            return new PanToolBehavior(base.GetActiveViewContext());
        }
    }
}
