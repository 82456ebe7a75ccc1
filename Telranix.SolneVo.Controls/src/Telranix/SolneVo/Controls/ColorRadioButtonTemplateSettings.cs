using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Defines the Color Selector part settings.
    /// </summary>
    public class ColorRadioButtonTemplateSettings : DependencyObject
    {
        /// <summary>
        /// Identifies the <see cref="ColorBrush"/> dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey ColorBrushPropertyKey = DependencyProperty.RegisterReadOnly("ColorBrush", typeof(Brush), typeof(ColorRadioButtonTemplateSettings), new PropertyMetadata(null));
        /// <summary>
        /// The properties are read-only to outside code. Only ColorRadioButton in this assembly
        /// writes them through the internal setters, and templates can only bind to them.
        /// </summary>
        public static readonly DependencyProperty ColorBrushProperty = ColorBrushPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the <see cref="CheckGlyphFill"/> dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey CheckGlyphFillPropertyKey = DependencyProperty.RegisterReadOnly("CheckGlyphFill", typeof(Brush), typeof(ColorRadioButtonTemplateSettings), new PropertyMetadata(null));
        public static readonly DependencyProperty CheckGlyphFillProperty = CheckGlyphFillPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the <see cref="CheckGlyphStroke"/> dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey CheckGlyphStrokePropertyKey = DependencyProperty.RegisterReadOnly("CheckGlyphStroke", typeof(Brush), typeof(ColorRadioButtonTemplateSettings), new PropertyMetadata(null));
        public static readonly DependencyProperty CheckGlyphStrokeProperty = CheckGlyphStrokePropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the <see cref="OverlayBrush"/> dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey OverlayBrushPropertyKey = DependencyProperty.RegisterReadOnly("OverlayBrush", typeof(Brush), typeof(ColorRadioButtonTemplateSettings), new PropertyMetadata(null));
        public static readonly DependencyProperty OverlayBrushProperty = OverlayBrushPropertyKey.DependencyProperty;

        /// <summary>
        /// Gets or sets the color brush.
        /// </summary>
        public Brush ColorBrush
        {
            get => (Brush)GetValue(ColorBrushProperty);
            // The key, not the public property, must be used to set a read-only dependency
            // property. SetValue with ColorBrushProperty would throw.
            internal set => SetValue(ColorBrushPropertyKey, value);
        }

        /// <summary>
        /// Gets or sets the check glyph fill brush.
        /// </summary>
        public Brush CheckGlyphFill
        {
            get => (Brush)GetValue(CheckGlyphFillProperty);
            internal set => SetValue(CheckGlyphFillPropertyKey, value);
        }

        /// <summary>
        /// Gets or sets the check glyph stroke brush.
        /// </summary>
        public Brush CheckGlyphStroke
        {
            get => (Brush)GetValue(CheckGlyphStrokeProperty);
            internal set => SetValue(CheckGlyphStrokePropertyKey, value);
        }

        /// <summary>
        /// Gets or sets the overlay brush.
        /// </summary>
        public Brush OverlayBrush
        {
            get => (Brush)GetValue(OverlayBrushProperty);
            internal set => SetValue(OverlayBrushPropertyKey, value);
        }
    }
}
