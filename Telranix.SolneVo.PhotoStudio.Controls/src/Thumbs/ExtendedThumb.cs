/*
 * Extends Thumb with a CornerRadius dependency property so a style or template can bind its corner
 * rounding; all other behaviour comes from Thumb.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Telranix.SolneVo.PhotoStudio.Controls.Thumbs
{
    /// <summary>
    /// Overrides style of default thumb
    /// </summary>
    public class ExtendedThumb : Thumb
    {
        /// <summary>
        /// No default is registered, so an unset radius yields square corners.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(ExtendedThumb));
        /// <summary>
        /// Radius property
        /// </summary>
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public ExtendedThumb()
        {
        }
    }
}
