/*
 * Declares an icon element with a string State that can be attached to any DependencyObject, plus
 * a FallbackIconSource of type IconSource. The static constructor redirects the default style key
 * to AnimatedIcon and registers both properties before any instance exists. Changes to State are
 * routed to OnStateChanged.
 */
using System.Windows;
using System.Windows.Markup;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// https://docs.microsoft.com/en-us/windows/uwp/design/controls-and-patterns/icons#animatedicon
    /// https://docs.microsoft.com/en-us/windows/uwp/design/controls-and-patterns/icons#animated-svg-icons
    ///</summary>
    public sealed class AnimatedIcon : IconElement
    {
        public static readonly DependencyProperty StateProperty;

        public static readonly DependencyProperty FallbackIconSourceProperty;

        static AnimatedIcon()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AnimatedIcon), new FrameworkPropertyMetadata(typeof(AnimatedIcon)));

            // Registered as attached, so GetState and SetState can put State on any
            // DependencyObject, not only on an AnimatedIcon; the default is null.
            StateProperty = DependencyProperty.RegisterAttached("State", typeof(string), typeof(AnimatedIcon), new UIPropertyMetadata(null, OnStateChanged));
            
            // An ordinary property of AnimatedIcon with a null default.
            FallbackIconSourceProperty = DependencyProperty.Register(nameof(FallbackIconSource), typeof(IconSource), typeof(AnimatedIcon), new PropertyMetadata(null));
        }

        public AnimatedIcon()
        {
        }

        public static string GetState(DependencyObject obj)
        {
            return (string)obj.GetValue(StateProperty);
        }

        public static void SetState(DependencyObject obj, string value)
        {
            obj.SetValue(StateProperty, value);
        }

        private static void OnStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            
        }

        public IconSource FallbackIconSource
        {
            get { return (IconSource)GetValue(FallbackIconSourceProperty); }
            set { SetValue(FallbackIconSourceProperty, value); }
        }
    }
}
