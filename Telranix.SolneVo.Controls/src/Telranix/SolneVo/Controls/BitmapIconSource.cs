/*
 * Describes a bitmap icon through two dependency properties, an image and a monochrome flag, and
 * builds a new BitmapIcon from them on each CreateIconElement call. The values are read once at
 * that moment, so later changes to this source do not reach icons already built.
 */
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls
{
    public class BitmapIconSource : IconSource
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(nameof(Source), typeof(ImageSource), typeof(BitmapIconSource), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to true, so a bitmap is drawn monochrome unless the flag is cleared.
        /// </summary>
        public static readonly DependencyProperty ShowAsMonochromeProperty = DependencyProperty.Register(nameof(ShowAsMonochrome), typeof(bool), typeof(BitmapIconSource), new PropertyMetadata(true));

        public BitmapIconSource() { }

        public BitmapIconSource(ImageSource source) => Source = source;

        public ImageSource Source
        {
            get
            {
                return (ImageSource)GetValue(SourceProperty);
            }
            set
            {
                SetValue(SourceProperty, value);
            }
        }

        public bool ShowAsMonochrome
        {
            get
            {
                return (bool)GetValue(ShowAsMonochromeProperty);
            }
            set
            {
                SetValue(ShowAsMonochromeProperty, value);
            }
        }

        public override BitmapIcon CreateIconElement()
        {
            return new BitmapIcon { Source = Source, ShowAsMonochrome = ShowAsMonochrome };
        }
    }
}
