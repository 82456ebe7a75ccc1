/*
 * Wraps file system access for the module. It opens and writes files, copies files into named
 * subfolders under the base path from FileServiceSettings, lists those subfolders, and decodes
 * images. ReadImage returns a frozen 8-bit sRGB bitmap, converted to Rgb24 when its alpha channel
 * carries no transparency.
 */
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation
{
    public class FileService : IFileService
    {
        private readonly FileServiceSettings _fileServiceSettings;

        public FileService(FileServiceSettings fileServiceSettings)
        {
            _fileServiceSettings = fileServiceSettings;
        }

        /// <summary>
        /// Returns null instead of throwing when the file is missing. Otherwise the caller owns the
        /// read-only FileStream and must dispose it.
        /// </summary>
        public Stream Read(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return null;
            }

            return new FileStream(filePath, FileMode.Open, FileAccess.Read);
        }

        public void WriteText(string filePath, string text)
        {
            var directory = Path.GetDirectoryName(filePath);

            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            File.WriteAllText(filePath, text);
        }

        /// <summary>
        /// The copy keeps its original file name and overwrites any file of the same name already
        /// in the target folder. The full new path is returned.
        /// </summary>
        public string CopyToAppDirectory(string filePath, string directoryName)
        {
            directoryName = GetAppDirectoryName(directoryName);
            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }

            var path = Path.Combine(directoryName, Path.GetFileName(filePath));
            File.Copy(filePath, path, true);

            return path;
        }

        public string[] GetAppDirectoryFiles(string directoryName)
        {
            directoryName = GetAppDirectoryName(directoryName);
            // A folder that has never been created yields an empty array. Otherwise the returned
            // entries are full paths.
            if (!Directory.Exists(directoryName))
            {
                return Array.Empty<string>();
            }

            return Directory.GetFiles(directoryName);
        }

        private string GetAppDirectoryName(string c) => Path.Combine(_fileServiceSettings.Path, c);

        public void Delete(string filePath) => File.Delete(filePath);

        public BitmapSource ReadImage(string fileName)
        {
            // Decoder options must be set between BeginInit and EndInit. They request a flattened
            // Rgb24 image on white in sRGB at 8 bits per channel.
            var bitmapImageEx = new BitmapImageEx();
            bitmapImageEx.BeginInit();
            bitmapImageEx.AllowTransparency = false;
            bitmapImageEx.PreferredBackgroundColor = Colors.White;
            bitmapImageEx.PreferredFormat = PixelFormats.Rgb24;
            bitmapImageEx.PreferredColorProfile = ColorProfileSource.sRGB;
            bitmapImageEx.Prefers8BitRaw = true;
            bitmapImageEx.PreferredBitDepth = 8;
            bitmapImageEx.PrefersRgbOrder = true;
            bitmapImageEx.FileName = fileName;
            bitmapImageEx.EndInit();
            
            // A Bgra32 result whose alpha holds no transparency is copied into an Rgb24
            // IppMemoryBitmap, and the decoder is disposed. A result that still has transparency
            // is kept as Bgra32, so its alpha survives.
            if (bitmapImageEx.Format == PixelFormats.Bgra32 && !CutoutHelper.IsTransparent(bitmapImageEx))
            {
                var converted = new IppMemoryBitmap(new IppFormatConvertedBitmap(bitmapImageEx, PixelFormats.Rgb24));
                bitmapImageEx.Dispose();
                // Freezing makes the bitmap immutable, so it can be used from threads other than
                // the one that created it.
                converted.Freeze();

                return converted;
            }

            bitmapImageEx.Freeze();

            return bitmapImageEx;
        }
    }
}
