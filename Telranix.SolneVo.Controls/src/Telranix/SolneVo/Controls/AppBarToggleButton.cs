/*
 * A toggle button with Icon and IsCompact dependency properties. Its UpdateVisualState method
 * moves the template to the visual state that matches the button's current flags.
 */
using System.Windows;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Toggle button for a CommandBar.
    /// </summary>
    public class AppBarToggleButton : System.Windows.Controls.Primitives.ToggleButton, ICommandBarElement
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            nameof(Icon), typeof(IconElement), typeof(AppBarToggleButton), new PropertyMetadata(null));

        public static readonly DependencyProperty IsCompactProperty = DependencyProperty.Register(
            nameof(IsCompact), typeof(bool), typeof(AppBarToggleButton), new PropertyMetadata(false));

        static AppBarToggleButton()
        {
            // Points the default style key at this type, so the theme style keyed by
            // AppBarToggleButton applies.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AppBarToggleButton), new FrameworkPropertyMetadata(typeof(AppBarToggleButton)));
        }

        public IconElement Icon
        {
            get => (IconElement)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public bool IsCompact
        {
            get => (bool)GetValue(IsCompactProperty);
            set => SetValue(IsCompactProperty, value);
        }

        public void UpdateVisualState(bool useTransitions = true)
        {
            // Precedence is Disabled, then Checked, then PointerOver, then Normal. A disabled
            // checked button shows Disabled, and an IsChecked of null counts as not checked.
            string state = !IsEnabled ? "Disabled" : IsChecked == true ? "Checked" : IsMouseOver ? "PointerOver" : "Normal";
            // GoToState returns false when the template has no state of that name, and that result
            // is not used here.
            VisualStateManager.GoToState(this, state, useTransitions);
        }
    }
}
