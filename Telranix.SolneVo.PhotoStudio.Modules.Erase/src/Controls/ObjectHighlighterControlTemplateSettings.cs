/*
 * Holds the four values that ObjectHighlighterControl derives from its Geometry and exposes them
 * to the control template as read-only dependency properties. Each value has a private key for
 * writing and a public property for binding, and the internal setters limit writes to this
 * assembly. Until the control's first update, the offsets and diameter stay 0 and the clip
 * geometry stays null.
 */
using System.Windows;
using System.Windows.Media;
namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Controls
{
    public sealed class ObjectHighlighterControlTemplateSettings : DependencyObject
    {
        private static readonly DependencyPropertyKey CircleHorizontalOffsetPropertyKey = DependencyProperty.RegisterReadOnly("CircleHorizontalOffset", typeof(double), typeof(ObjectHighlighterControlTemplateSettings), new PropertyMetadata(0.0));
        public static readonly DependencyProperty CircleHorizontalOffsetProperty = CircleHorizontalOffsetPropertyKey.DependencyProperty;
        private static readonly DependencyPropertyKey CircleVerticalOffsetPropertyKey = DependencyProperty.RegisterReadOnly("CircleVerticalOffset", typeof(double), typeof(ObjectHighlighterControlTemplateSettings), new PropertyMetadata(0.0));
        public static readonly DependencyProperty CircleVerticalOffsetProperty = CircleVerticalOffsetPropertyKey.DependencyProperty;
        private static readonly DependencyPropertyKey EllipseDiameterPropertyKey = DependencyProperty.RegisterReadOnly("EllipseDiameter", typeof(double), typeof(ObjectHighlighterControlTemplateSettings), new PropertyMetadata(0.0));
        public static readonly DependencyProperty EllipseDiameterProperty = EllipseDiameterPropertyKey.DependencyProperty;
        private static readonly DependencyPropertyKey ClipGeometryPropertyKey = DependencyProperty.RegisterReadOnly("ClipGeometry", typeof(Geometry), typeof(ObjectHighlighterControlTemplateSettings), new PropertyMetadata(null));
        public static readonly DependencyProperty ClipGeometryProperty = ClipGeometryPropertyKey.DependencyProperty;
        /// <summary>
        /// The offsets are the center of the highlighted geometry's bounding box, in the geometry's
        /// own coordinates.
        /// </summary>
        public double CircleHorizontalOffset
        {
            get => (double)GetValue(CircleHorizontalOffsetProperty);
            internal set => SetValue(CircleHorizontalOffsetPropertyKey, value);
        }

        public double CircleVerticalOffset
        {
            get => (double)GetValue(CircleVerticalOffsetProperty);
            internal set => SetValue(CircleVerticalOffsetPropertyKey, value);
        }

        /// <summary>
        /// Set to 1.5 times the diagonal of the geometry's bounding box.
        /// </summary>
        public double EllipseDiameter
        {
            get => (double)GetValue(EllipseDiameterProperty);
            internal set => SetValue(EllipseDiameterPropertyKey, value);
        }

        /// <summary>
        /// The frozen band produced by widening the geometry's outline with the control's pen.
        /// </summary>
        public Geometry ClipGeometry
        {
            get => (Geometry)GetValue(ClipGeometryProperty);
            internal set => SetValue(ClipGeometryPropertyKey, value);
        }
    }
}
