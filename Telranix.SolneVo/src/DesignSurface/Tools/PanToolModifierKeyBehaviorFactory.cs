namespace Telranix.SolneVo.DesignSurface.Tools 
{
    using Telranix.SolneVo.Controls;

    /// <summary>
    ///     Defines an object that activates the pan tool behavior.
    /// </summary>
    public class PanToolModifierKeyBehaviorFactory : IModifierKeyBehaviorFactory
    {
        public bool ShouldActivate(ExtendedModifierKeys modifiers)
        {
            // Matches only the space key alone; space combined with other modifiers does not
            // activate panning.
            return modifiers == ExtendedModifierKeys.Space;
        }

        public ToolBehaviorBase CreateInstance(ToolBehaviorContext context)
        {
            // Each activation gets a new behavior bound to the given context.
            return new PanToolBehavior(context);
        }
    }
}
