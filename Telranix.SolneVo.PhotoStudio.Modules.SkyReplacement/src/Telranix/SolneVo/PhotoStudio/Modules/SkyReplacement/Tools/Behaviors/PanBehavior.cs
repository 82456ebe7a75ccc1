using System.Windows;
using Telranix.SolneVo.DesignSurface.Tools;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Tools.Behaviors;

/// <summary>
/// Adds nothing to the base behavior; the constructor only passes the tool context through.
/// </summary>
public class PanBehavior : SkyReplacementToolBehavior
{
	/// <summary>
	/// Initialize instance.
	/// </summary>
	/// <param name="toolContext">
	/// Core context of the tool.
	/// </param>
	public PanBehavior(ToolBehaviorContext toolContext)
		: base(toolContext)
	{
	}
}
