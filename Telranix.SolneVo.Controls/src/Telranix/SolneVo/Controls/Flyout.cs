/*
 * Holds a single UIElement and a presenter Style as dependency properties on top of FlyoutBase,
 * with its own default style key. It adds no behaviour of its own.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Markup;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Lets XAML place a child element directly inside Flyout and have it assigned to Content.
    /// </summary>
    [ContentProperty("Content")]
    public class Flyout : FlyoutBase
    {
        /// <summary>
        /// Null by default with no change callback, so a new style only reaches whatever binds to
        /// this property.
        /// </summary>
        public static readonly DependencyProperty FlyoutPresenterStyleProperty = DependencyProperty.Register("FlyoutPresenterStyle", typeof(Style), typeof(Flyout), new PropertyMetadata((PropertyChangedCallback)null));

        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(UIElement), typeof(Flyout), new PropertyMetadata((object)null));

        public Style FlyoutPresenterStyle
        {
            get
            {
                return (Style)GetValue(FlyoutPresenterStyleProperty);
            }
            set
            {
                SetValue(FlyoutPresenterStyleProperty, value);
            }
        }

        public UIElement Content
        {
            get
            {
                return (UIElement)GetValue(ContentProperty);
            }
            set
            {
                SetValue(ContentProperty, value);
            }
        }

        static Flyout()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Flyout), new FrameworkPropertyMetadata(typeof(Flyout)));
        }
    }
}
