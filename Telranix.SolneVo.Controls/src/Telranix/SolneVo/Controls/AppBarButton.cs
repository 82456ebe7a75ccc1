/*
 * Adds a boolean IsCompact dependency property, false by default, to a button meant for command
 * bars.
 */
using System.Windows;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Button for a CommandBar.
    /// </summary>
    public class AppBarButton : Button, ICommandBarElement
    {
        public static readonly DependencyProperty IsCompactProperty = DependencyProperty.Register(
            nameof(IsCompact), typeof(bool), typeof(AppBarButton), new PropertyMetadata(false));

        static AppBarButton()
        {
            // Points the default style key at this type, so the theme style keyed by AppBarButton
            // is used instead of the base button's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AppBarButton), new FrameworkPropertyMetadata(typeof(AppBarButton)));
        }

        public bool IsCompact
        {
            get => (bool)GetValue(IsCompactProperty);
            set => SetValue(IsCompactProperty, value);
        }
    }
}
