/*
 * Declares a factory that creates a tool behavior for a context and reports whether a combined
 * ExtendedModifierKeys flags value should activate it.
 */
using Telranix.SolneVo.DesignSurface.Tools;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Views
{
    public interface IModifierKeyBehaviorFactory
    {
        ToolBehaviorBase CreateInstance(ToolBehaviorContext context);

        bool ShouldActivate(ExtendedModifierKeys modifiers);
    }
}
