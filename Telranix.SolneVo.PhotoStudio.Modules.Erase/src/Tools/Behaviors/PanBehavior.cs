/*
 * Declares an erase-tool behavior that adds no members of its own and hands its context straight
 * to EraseToolBehavior.
 */
using Telranix.SolneVo.DesignSurface;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Properties;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools.Behaviors;

public class PanBehavior : EraseToolBehavior
{
    public PanBehavior(ToolBehaviorContext toolContext)
        : base(toolContext)
    {
    }
}
