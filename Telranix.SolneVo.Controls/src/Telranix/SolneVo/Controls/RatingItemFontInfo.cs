using System.Windows;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Rating items drawn as font glyphs: Glyph for a set item, UnsetGlyph for an unset one.
    /// </summary>
    public class RatingItemFontInfo : RatingItemInfo
    {
        public static readonly DependencyProperty GlyphProperty = DependencyProperty.Register(
            nameof(Glyph), typeof(string), typeof(RatingItemFontInfo), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty UnsetGlyphProperty = DependencyProperty.Register(
            nameof(UnsetGlyph), typeof(string), typeof(RatingItemFontInfo), new PropertyMetadata(string.Empty));

        public string Glyph
        {
            get => (string)GetValue(GlyphProperty);
            set => SetValue(GlyphProperty, value);
        }

        public string UnsetGlyph
        {
            get => (string)GetValue(UnsetGlyphProperty);
            set => SetValue(UnsetGlyphProperty, value);
        }
    }
}
