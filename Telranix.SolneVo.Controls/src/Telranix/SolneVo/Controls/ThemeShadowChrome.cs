using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Draws a drop shadow around its child while <see cref="IsShadowEnabled"/> is set.
    /// </summary>
    public class ThemeShadowChrome : Decorator
    {
        public static readonly DependencyProperty IsShadowEnabledProperty = DependencyProperty.Register(
            nameof(IsShadowEnabled), typeof(bool), typeof(ThemeShadowChrome), new PropertyMetadata(true, OnIsShadowEnabledChanged));

        public ThemeShadowChrome()
        {
            // The default of true raises no change callback. Without this call a new instance
            // would have no shadow until the property changed twice.
            UpdateShadow();
        }

        public bool IsShadowEnabled
        {
            get => (bool)GetValue(IsShadowEnabledProperty);
            set => SetValue(IsShadowEnabledProperty, value);
        }

        private static void OnIsShadowEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ThemeShadowChrome)d).UpdateShadow();
        }

        private void UpdateShadow()
        {
            // Direction 270 points the shadow straight down, offset by the ShadowDepth of 4 units.
            // A new effect object is built on every change.
            Effect = IsShadowEnabled
                ? new DropShadowEffect { BlurRadius = 16, ShadowDepth = 4, Direction = 270, Opacity = 0.26, Color = Colors.Black }
                : null;
        }
    }
}
