using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public static class ThumbnailHelper
    {
        /// <summary>
        /// Decodes an image file at the given pixel width, fully read at once so the file is not
        /// kept open. Returns null when the file is missing or cannot be decoded.
        /// </summary>
        public static BitmapSource LoadThumbnail(string path, int decodePixelWidth, BitmapCreateOptions createOptions, bool ignoreImageCache)
        {
            if (!File.Exists(path))
                return null;

            try
            {
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CreateOptions = ignoreImageCache ? createOptions | BitmapCreateOptions.IgnoreImageCache : createOptions;
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.DecodePixelWidth = decodePixelWidth;
                bitmap.UriSource = new Uri(path, UriKind.Absolute);
                bitmap.EndInit();
                return bitmap;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
