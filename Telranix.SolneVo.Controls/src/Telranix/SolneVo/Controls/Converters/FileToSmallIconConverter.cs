/*
 * Turns a bound file path into an icon, returned as a BitmapImage or wrapped in an Image control
 * when AutoGenerateVisual is set. A null value is replaced by a fixed path string that is treated
 * as having no extension. Paths with an extension share one icon per extension through a static
 * dictionary that is filled on first use and used by all instances. Other paths call ExtractIcon
 * on every conversion. A parameter of "medium" or "large", compared case-insensitively, requests
 * the bigger extraction, and "medium" also sizes the Image to 24 by 24.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Controls.Helpers;

namespace Telranix.SolneVo.Controls.Converters
{
    /// <summary>
    /// Converts File path to File icon
    /// </summary>
    public class FileToSmallIconConverter : IValueConverter
    {
        /// <summary>
        /// Keyed by the extension as Path.GetExtension returns it, leading dot included, with the
        /// default case-sensitive comparer, so ".TXT" and ".txt" get separate entries.
        /// </summary>
        private static Dictionary<string, BitmapImage> icons;
        /// <summary>
        /// Backing field for AutoGenerateVisual, false by default, so Convert returns the bare
        /// bitmap unless the property is set.
        /// </summary>
        private bool autoGenerateVisual;

        private BitmapImage ExtractIcon(string path, bool extractLarge /* bigger than a small icon */)
        {
            return new BitmapImage();
        }

        /// <summary>
        /// Any value that is neither null nor a string converts to null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                value = "::{20d04fe0-3aea-1069-a2d8-08002b30309d}";

            if (value is string)
            {
                string path = (string)value;
                // The fixed string and any path with no extension get a null or empty ext, which
                // sends them past the cache.
                string ext = (path != "::{20d04fe0-3aea-1069-a2d8-08002b30309d}") ? Path.GetExtension(path) : null;

                BitmapImage icon = null;

                // Both flags stay false for any other parameter or a non-string one, which selects
                // the small extraction.
                bool extractMedium = (parameter is string && String.Compare((string)parameter, "medium", true) == 0);
                bool extractLarge = (parameter is string && String.Compare((string)parameter, "large", true) == 0);

                if (!String.IsNullOrEmpty(ext))
                {
                    // On a miss, the extracted icon is stored so that later paths with the same
                    // extension reuse it.
                    if (!icons.TryGetValue(ext, out icon))
                    {
                        icon = ExtractIcon(path, extractLarge || extractMedium);
                        icons.Add(ext, icon);
                    }
                }
                else
                {
                    icon = ExtractIcon(path, extractLarge || extractMedium);
                }

                // return a image control by default
                if (AutoGenerateVisual)
                {
                    // Medium makes a 24 by 24 Image with Fill, so a bigger bitmap is shrunk to
                    // fit; otherwise the Image takes the bitmap's pixel size with Stretch None. A
                    // null icon gives an empty Image.
                    return (icon != null)
                        ? new Image()
                        {
                            Source = icon,
                            Width = extractMedium ? 24 : icon.PixelWidth,
                            Height = extractMedium ? 24 : icon.PixelHeight,
                            Stretch = extractMedium ? System.Windows.Media.Stretch.Fill : System.Windows.Media.Stretch.None
                        }
                        : new Image();
                }

                // visual brushes can be used instead
                return icon;
            }

            return null;
        }

        /// <summary>
        /// One-way only, so any attempt to convert back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Runs once, before the first use of the type, so the cache exists before any Convert
        /// call.
        /// </summary>
        static FileToSmallIconConverter()
        {
            icons = new Dictionary<string, BitmapImage>();
        }

        /// <summary>
        /// Set it to choose whether Convert wraps the icon in an Image control.
        /// </summary>
        public bool AutoGenerateVisual 
        {
            get { return autoGenerateVisual; }
            set { autoGenerateVisual = value; }
        }
    }
}
