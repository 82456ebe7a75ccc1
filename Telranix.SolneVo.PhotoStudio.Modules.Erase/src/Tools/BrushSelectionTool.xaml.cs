/*
 * A design-surface tool whose only work is loading its XAML parts and returning a
 * BrushSelectionToolBehavior for the active view.
 */
using System.Windows;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Core.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools.Behaviors;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools
{
	public partial class BrushSelectionTool : Tool
	{
		/// <summary>
		/// Creates a new tool.
		/// </summary>
		public BrushSelectionTool(ToolContext toolContext)
			: base(toolContext)
		{
			InitializeComponent();
		}
		/// <summary>
		/// Creates a <see cref="BrushSelectionToolBehavior"/>.
		/// </summary>
		public override ToolBehaviorBase CreateToolBehavior()
		{
			// Each call builds a new behavior bound to the view context that is active at that
			// moment.
			return new BrushSelectionToolBehavior(this.GetActiveViewContext());
		}
	}
}
