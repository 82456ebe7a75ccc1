using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Core.Helpers
{
    public static class StreamExtensions
    {
        /// <summary>
        /// Decodes an image from the whole stream and returns a frozen bitmap, or null if decoding
        /// fails. The seek runs outside the try block, so a stream that cannot seek still throws.
        /// OnLoad reads all pixels during EndInit, so the stream can be disposed afterward.
        /// Freezing lets other threads use the result.
        /// </summary>
        public static BitmapSource ConvertToBitmapImageSafe(this Stream stream, int? pixedWidth = null)
        {
            stream.Seek(0, SeekOrigin.Begin);

            try
            {
                var bi = new BitmapImage();
                bi.BeginInit();
                if (pixedWidth.HasValue)
                    bi.DecodePixelWidth = pixedWidth.Value;
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.StreamSource = stream;
                bi.EndInit();
                bi.Freeze();
                return bi;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
