/*
 * Describes a font glyph icon through seven dependency properties: the glyph text, font family,
 * size, weight and style, right-to-left mirroring and text scaling. CreateIconElement copies all
 * seven, plus the inherited Foreground, into a new FontIcon, so one source can serve many icons.
 * The two constructors set up different properties, and only the parameterless one assigns a font
 * family.
 */
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls
{
    public class FontIconSource : IconSource
    {
        /// <summary>
        /// Mirroring and text scaling both default to false, so neither applies unless enabled.
        /// </summary>
        public static readonly DependencyProperty MirroredWhenRightToLeftProperty = DependencyProperty.Register(nameof(MirroredWhenRightToLeft), typeof(bool), typeof(FontIconSource), new PropertyMetadata(false));

        public static readonly DependencyProperty IsTextScaleFactorEnabledProperty = DependencyProperty.Register(nameof(IsTextScaleFactorEnabled), typeof(bool), typeof(FontIconSource), new PropertyMetadata(false));

        public static readonly DependencyProperty GlyphProperty = DependencyProperty.Register(nameof(Glyph), typeof(string), typeof(FontIconSource), new PropertyMetadata(null));

        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.Register(nameof(FontWeight), typeof(FontWeight), typeof(FontIconSource), new PropertyMetadata(FontWeights.Normal));

        public static readonly DependencyProperty FontStyleProperty = DependencyProperty.Register(nameof(FontStyle), typeof(FontStyle), typeof(FontIconSource), new PropertyMetadata(FontStyles.Normal));

        /// <summary>
        /// The default size is 16.0 when none is set.
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register(nameof(FontSize), typeof(double), typeof(FontIconSource), new PropertyMetadata(16.0));

        /// <summary>
        /// The default is null, and only the parameterless constructor replaces it with
        /// FontIcon.SegoeMDL2Assets.
        /// </summary>
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register(nameof(FontFamily), typeof(FontFamily), typeof(FontIconSource), new PropertyMetadata(null));

        /// <summary>
        /// Does not chain to the parameterless constructor, so FontFamily keeps its null default
        /// here unless it is assigned afterwards.
        /// </summary>
        public FontIconSource(string glyph) => Glyph = glyph;

        /// <summary>
        /// Sets the font family but leaves Glyph at its null default until it is assigned.
        /// </summary>
        public FontIconSource() => FontFamily = FontIcon.SegoeMDL2Assets;

        public bool MirroredWhenRightToLeft
        {
            get
            {
                return (bool)GetValue(MirroredWhenRightToLeftProperty);
            }
            set
            {
                SetValue(MirroredWhenRightToLeftProperty, value);
            }
        }

        public bool IsTextScaleFactorEnabled
        {
            get
            {
                return (bool)GetValue(IsTextScaleFactorEnabledProperty);
            }
            set
            {
                SetValue(IsTextScaleFactorEnabledProperty, value);
            }
        }

        public string Glyph
        {
            get
            {
                return (string)GetValue(GlyphProperty);
            }
            set
            {
                SetValue(GlyphProperty, value);
            }
        }

        public FontWeight FontWeight
        {
            get
            {
                return (FontWeight)GetValue(FontWeightProperty);
            }
            set
            {
                SetValue(FontWeightProperty, value);
            }
        }

        public FontStyle FontStyle
        {
            get
            {
                return (FontStyle)GetValue(FontStyleProperty);
            }
            set
            {
                SetValue(FontStyleProperty, value);
            }
        }

        public double FontSize
        {
            get
            {
                return (double)GetValue(FontSizeProperty);
            }
            set
            {
                SetValue(FontSizeProperty, value);
            }
        }

        public FontFamily FontFamily
        {
            get
            {
                return (FontFamily)GetValue(FontFamilyProperty);
            }
            set
            {
                SetValue(FontFamilyProperty, value);
            }
        }


        /// <summary>
        /// Overrides with the FontIcon return type, so callers holding a FontIconSource get a
        /// FontIcon without a cast. Each call builds a separate icon, and a property changed later
        /// on the source does not update icons already returned.
        /// </summary>
        public override FontIcon CreateIconElement()
        {
            return new FontIcon
            {
                Glyph = Glyph,
                Foreground = Foreground,
                IsTextScaleFactorEnabled = IsTextScaleFactorEnabled,
                FontWeight = FontWeight,
                FontStyle = FontStyle,
                FontSize = FontSize,
                FontFamily = FontFamily,
                MirroredWhenRightToLeft = MirroredWhenRightToLeft
            };
        }
    }
}
