/*
 * Pairs a modifier-key check with creation of the tool behavior it enables.
 */
using Telranix.SolneVo.DesignSurface.Tools;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Views;

public interface IModifierKeyBehaviorFactory
{
	ToolBehaviorBase CreateInstance(ToolBehaviorContext context);

	/// <summary>
	/// Modifiers may combine flags, and Windows and Apple share one bit.
	/// </summary>
	bool ShouldActivate(ExtendedModifierKeys modifiers);
}
