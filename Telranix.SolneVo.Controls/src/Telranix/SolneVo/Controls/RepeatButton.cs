/*
 * Extends WPF's RepeatButton, which raises Click over and over while it is held down, with one
 * Icon dependency property and no change in behavior.
 */
using System.Windows;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// A repeat button with an icon.
    /// </summary>
    public class RepeatButton : System.Windows.Controls.Primitives.RepeatButton
    {
        /// <summary>
        /// Defaults to null and has no change callback, so setting it only notifies bindings.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            nameof(Icon), typeof(IconElement), typeof(RepeatButton), new PropertyMetadata(null));

        public IconElement Icon
        {
            get => (IconElement)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
    }
}
