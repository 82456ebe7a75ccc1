/*
 * A design-surface tool that loads its XAML parts and returns a PatchToolBehavior for the active
 * view.
 */
using System.Windows;
using System.Windows.Controls;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Core.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools.Behaviors;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools
{
    public partial class PatchTool : Tool
    {
        public PatchTool(ToolContext toolContext)
            : base(toolContext)
        {
            InitializeComponent();
        }
        public override ToolBehaviorBase CreateToolBehavior()
        {
            // Each call builds a new behavior bound to the view context active at that moment, so
            // no behavior state carries over from the previous view.
            return new PatchToolBehavior(this.GetActiveViewContext());
        }  
    }
}
