/*
 * A design-surface tool that loads its XAML parts and returns a CloneStampBehavior for the active
 * view.
 */
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Core.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools.Behaviors;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools
{
    public partial class CloneStampTool : Tool
    {
        public CloneStampTool(ToolContext toolContext)
            : base(toolContext)
        {
            InitializeComponent();
        }
        public override ToolBehaviorBase CreateToolBehavior()
        {
            // Each call builds a new behavior bound to the view context active at that moment.
            return new CloneStampBehavior(this.GetActiveViewContext());
        }
    }
}
