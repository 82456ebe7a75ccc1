/*
 * A tool that returns a PanToolBehavior; the ToolsService setters switch to it when given false.
 */
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Core.Tools;
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools
{
    public partial class DummyTool : Core.Tools.Tool
    {
        public DummyTool(ToolContext toolContext)
            : base(toolContext)
        {
            InitializeComponent();
        }
        public override ToolBehaviorBase CreateToolBehavior()
        {
            // Each call builds a new pan behavior for the view context active at that moment.
            return new PanToolBehavior(this.GetActiveViewContext());
        }
    }
}
