/*
 * Declares the edit module's image commands as static RoutedUICommand properties. Each one is
 * fetched from the generic base's EnsureCommand by its own property name, with StringTable as the
 * base's second type argument.
 */
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Properties;
using System.Windows.Input;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using System.Reflection;
using Telranix.SolneVo.Core;
namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Commands
{
    [Obfuscation(Exclude = true, Feature = "-rename")]
    public class ImageCommands : BaseCommands<ImageCommands, StringTable>
    {
        /// <summary>
        /// nameof ties the key to the property name, so renaming a property also changes the name
        /// passed to EnsureCommand. Every read of a property calls EnsureCommand again.
        /// </summary>
        public static RoutedUICommand Reset => EnsureCommand(nameof(Reset));
        public static RoutedUICommand RotateLeft => EnsureCommand(nameof(RotateLeft));
        public static RoutedUICommand RotateRight => EnsureCommand(nameof(RotateRight));
        public static RoutedUICommand FlipX => EnsureCommand(nameof(FlipX));
        public static RoutedUICommand FlipY => EnsureCommand(nameof(FlipY));
        public static RoutedUICommand AutoAI => EnsureCommand(nameof(AutoAI));
        public static RoutedUICommand AutoExposureFusion => EnsureCommand(nameof(AutoExposureFusion));
        public static RoutedUICommand AutoOriginal => EnsureCommand(nameof(AutoOriginal));
        public static RoutedUICommand AutoMixed => EnsureCommand(nameof(AutoMixed));
    }
}
