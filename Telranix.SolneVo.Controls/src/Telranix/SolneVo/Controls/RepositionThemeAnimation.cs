/*
 * Builds a DoubleAnimation that always ends at zero and starts from whatever offset
 * FromHorizontalOffset holds. The constructor fixes To, and the property's change callback copies
 * each new value into From.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Slides an element into place: animates a horizontal offset from
    /// <see cref="FromHorizontalOffset"/> back to zero.
    /// </summary>
    public class RepositionThemeAnimation : DoubleAnimation
    {
        public static readonly DependencyProperty FromHorizontalOffsetProperty = DependencyProperty.Register(
            nameof(FromHorizontalOffset), typeof(double), typeof(RepositionThemeAnimation), new PropertyMetadata(0.0, OnFromHorizontalOffsetChanged));

        public RepositionThemeAnimation()
        {
            To = 0.0;
        }

        public double FromHorizontalOffset
        {
            get => (double)GetValue(FromHorizontalOffsetProperty);
            set => SetValue(FromHorizontalOffsetProperty, value);
        }

        /// <summary>
        /// Runs only on an actual change, so a FromHorizontalOffset left at its 0.0 default never
        /// sets From. With From null, the animation starts from the animated property's current
        /// value.
        /// </summary>
        private static void OnFromHorizontalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RepositionThemeAnimation)d).From = (double)e.NewValue;
        }

        /// <summary>
        /// Freezable cloning builds its copies through this, so each copy gets To = 0 from the
        /// constructor.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new RepositionThemeAnimation();
        }
    }
}
