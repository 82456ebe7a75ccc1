using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Core;
using System.Diagnostics;

namespace Telranix.SolneVo.Core.Converters
{
    /// <summary>
    /// Converts a file's path or extension to an icon image.
    /// </summary>
    public class FileToSmallIconConverter : IValueConverter
    {
        #region SmallIcon Methods
        /// <summary>
        /// Gets the image used as icon for the file.
        /// </summary>
        /// <param name="fileName">File path.</param>
        /// <param name="large">Whether a larger icon is requested.</param>
        /// <returns>A new, empty image.</returns>
        [DebuggerStepThrough()]
        private BitmapImage GetSmallIcon(string fileName, bool large)
        {
            return new BitmapImage();
        }
        #endregion

        #region IValueConverter Members
        // Cache of images, keyed by file extension.
        private static Dictionary<string, BitmapImage> m_dictExtension = new Dictionary<string, BitmapImage>();
        private bool m_bAutogenerateVisual = false;

        /// <summary>
        /// Converts a file's path to the associated image (icon).
        /// </summary>
        /// <param name="value">The file path.</param>
        /// <param name="targetType">The return type.</param>
        /// <param name="parameter">The size: "medium" or "large".</param>
        /// <param name="culture">The CultureInfo for the conversion.</param>
        /// <returns>An Image or a BitmapImage depending on "AutoGenerateVisual".</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null path is replaced with the fixed string tested just below, so it gets no
            // extension and never enters the cache.
            if (null == value)
                value = @"::{20d04fe0-3aea-1069-a2d8-08002b30309d}";

            if (value is string)
            {
                string sFileName = (string)value;
                // Path.GetExtension keeps case, and the dictionary compares ordinally, so ".JPG"
                // and ".jpg" are cached separately.
                string sExtension = (sFileName == @"::{20d04fe0-3aea-1069-a2d8-08002b30309d}") ? null : Path.GetExtension(sFileName);
                BitmapImage objImage = null;
                // Both "medium" and "large" request the larger icon, compared without regard to
                // case; only "medium" also selects the fixed 24x24 Image below.
                bool bLargeParam = parameter is string && string.Compare((string)parameter, "medium", true) == 0;
                bool bLargeIcon = parameter is string && string.Compare((string)parameter, "large", true) == 0;
                if (!string.IsNullOrEmpty(sExtension))
                {
                    // The cache key ignores size, so later calls for an extension reuse whatever
                    // image the first call made, at any requested size.
                    if (!m_dictExtension.TryGetValue(sExtension, out objImage))
                    {
                        objImage = GetSmallIcon(sFileName, bLargeIcon || bLargeParam);
                        // The dictionary is static and unlocked, shared by every converter
                        // instance.
                        m_dictExtension.Add(sExtension, objImage);
                    }
                }
                else
                {
                    // Paths without an extension are not cached; each call builds a new image.
                    objImage = GetSmallIcon(sFileName, bLargeIcon || bLargeParam);
                }
                // Each call returns a new Image, so the same visual is never handed to two
                // parents.
                if (m_bAutogenerateVisual)
                {
                    if (objImage != null)
                    {
                        // A medium icon is scaled uniformly into a 24x24 box.
                        if (bLargeParam)
                        {
                            // Medium : 24x24
                            return new Image()
                            {
                                Source = objImage,
                                Width = 24,
                                Height = 24,
                                Stretch = Stretch.Uniform,
                            };
                        }
                        else
                        {
                            // Other sizes show at the bitmap's own pixel size with no scaling.
                            return new Image()
                            {
                                Source = objImage,
                                Width = objImage.PixelWidth,
                                Height = objImage.PixelHeight,
                                Stretch = Stretch.None,
                            };
                        }
                    }
                    else
                        return new Image();
                }
                else
                    return objImage;
            }
            // Non-string values, including other path types, convert to null.
            return null;
        }

        /// <summary>
        /// Converting back is not implemented.
        /// </summary>
        /// <param name="value">The value to convert back.</param>
        /// <param name="targetType">The output type.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">The CultureInfo for this conversion.</param>
        /// <returns>Never returns.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any two-way binding that writes back through this converter will throw here.
            throw new NotImplementedException();
        }

        #endregion

        /// <summary>
        /// Defaults to false, so Convert returns the bare BitmapImage unless this is set.
        /// </summary>
        public bool AutoGenerateVisual
        {
            set 
            { 
                m_bAutogenerateVisual = value;
            }
            get 
            {
                return m_bAutogenerateVisual; 
            }
        }
    }
}
