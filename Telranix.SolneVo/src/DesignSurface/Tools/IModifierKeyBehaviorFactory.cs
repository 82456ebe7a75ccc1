/*
 * Factory contract: ShouldActivate tests extended modifier keys, and CreateInstance builds a
 * behavior for a context.
 */
using Telranix.SolneVo.Controls;
namespace Telranix.SolneVo.DesignSurface.Tools
{
    public interface IModifierKeyBehaviorFactory
    {
        ToolBehaviorBase CreateInstance(ToolBehaviorContext context);
        bool ShouldActivate(ExtendedModifierKeys modifiers);
    }
}
