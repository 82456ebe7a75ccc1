/*
 * Exposes view-related routed UI commands as static properties. Each property asks the inherited
 * EnsureCommand for a command keyed by the property's own name through nameof. Renaming a property
 * therefore changes the key passed to EnsureCommand. The commands cover zooming, centring, actual
 * size and before/after display modes.
 */
using Telranix.SolneVo.Core;
using Telranix.SolneVo.PhotoStudio.Core.Properties;
using System.Reflection;
using System.Windows.Input;

namespace Telranix.SolneVo.PhotoStudio.Core.Commands
{
    [Obfuscation(Exclude = true, Feature = "-rename")]
    public class ViewCommands: BaseCommands<ViewCommands, StringTable>
    {
        /// <summary>
        /// The string key is produced by nameof, so it always matches the property name exactly.
        /// </summary>
        public static RoutedUICommand ZoomIn => EnsureCommand(nameof(ZoomIn));

        public static RoutedUICommand ZoomOut => EnsureCommand(nameof(ZoomOut));

        public static RoutedUICommand ZoomToFit => EnsureCommand(nameof(ZoomToFit));

        public static RoutedUICommand ZoomToFill => EnsureCommand(nameof(ZoomToFill));

        public static RoutedUICommand ActualSize => EnsureCommand(nameof(ActualSize));

        public static RoutedUICommand ZoomToFactor => EnsureCommand(nameof(ZoomToFactor));

        public static RoutedUICommand Center => EnsureCommand(nameof(Center));

        public static RoutedUICommand CycleViewMode => EnsureCommand(nameof(CycleViewMode));

        /// <summary>
        /// Before and After, together with the four BeforeAfter layouts below, are keyed the same
        /// way as the zoom commands.
        /// </summary>
        public static RoutedUICommand Before => EnsureCommand(nameof(Before));

        public static RoutedUICommand After => EnsureCommand(nameof(After));

        public static RoutedUICommand BeforeAfterLeftRight => EnsureCommand(nameof(BeforeAfterLeftRight));

        public static RoutedUICommand BeforeAfterLeftRightSplit => EnsureCommand(nameof(BeforeAfterLeftRightSplit));

        public static RoutedUICommand BeforeAfterTopBottom => EnsureCommand(nameof(BeforeAfterTopBottom));

        public static RoutedUICommand BeforeAfterTopBottomSplit => EnsureCommand(nameof(BeforeAfterTopBottomSplit));

    }
}
