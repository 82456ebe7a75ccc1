/*
 * Holds three read-only double values for a button template to bind to: a circle's horizontal
 * offset, its vertical offset and its size. Each is a read-only dependency property that defaults
 * to 0 and is registered through a private key, so code outside this assembly can read and bind
 * these values but cannot write them. Changes made through the internal setters raise dependency
 * property change notifications, so bound template elements update.
 */
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    public sealed class PSButtonTemplateSettings : DependencyObject
    {
        /// <summary>
        /// SetValue needs the key, not the public property; passing CircleHorizontalOffsetProperty
        /// to SetValue throws because the property is read-only.
        /// </summary>
        private static readonly DependencyPropertyKey CircleHorizontalOffsetPropertyKey
            = DependencyProperty.RegisterReadOnly(nameof(CircleHorizontalOffset), typeof(double), typeof(PSButtonTemplateSettings), new PropertyMetadata(0d));
        public static readonly DependencyProperty CircleHorizontalOffsetProperty
            = CircleHorizontalOffsetPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey CircleVerticalOffsetPropertyKey
            = DependencyProperty.RegisterReadOnly(nameof(CircleVerticalOffset), typeof(double), typeof(PSButtonTemplateSettings), new PropertyMetadata(0d));
        public static readonly DependencyProperty CircleVerticalOffsetProperty
            = CircleVerticalOffsetPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey CircleSizePropertyKey
            = DependencyProperty.RegisterReadOnly(nameof(CircleSize), typeof(double), typeof(PSButtonTemplateSettings), new PropertyMetadata(0d));
        public static readonly DependencyProperty CircleSizeProperty
            = CircleSizePropertyKey.DependencyProperty;

        public double CircleHorizontalOffset
        {
            get
            {
                return (double)GetValue(CircleHorizontalOffsetProperty);
            }
            // The setter is internal, so only this assembly can move the circle.
            internal set
            {
                SetValue(CircleHorizontalOffsetPropertyKey, value);
            }
        }

        public double CircleVerticalOffset
        {
            get
            {
                return (double)GetValue(CircleVerticalOffsetProperty);
            }
            internal set
            {
                SetValue(CircleVerticalOffsetPropertyKey, value);
            }
        }

        public double CircleSize
        {
            get
            {
                return (double)GetValue(CircleSizeProperty);
            }
            internal set
            {
                SetValue(CircleSizePropertyKey, value);
            }
        }
    }
}
