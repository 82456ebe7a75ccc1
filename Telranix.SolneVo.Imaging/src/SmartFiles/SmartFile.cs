using System.IO;
using System.Threading.Tasks;
using Telranix.SolneVo.Imaging.Interop;

namespace Telranix.SolneVo.Imaging.SmartFiles
{
    /// <summary>
    /// The Windows.Storage file access SmartFileLightUp uses when it is available; every call goes
    /// to WinRtStorage.
    /// </summary>
    internal static class SmartFile
    {
        /// <summary>
        /// SmartFileLightUp checks this before every other call here.
        /// </summary>
        internal static bool IsAvailable() => WinRtStorage.IsSupported;

        /// <summary>
        /// Storage files, streams and properties travel as object, so callers use no Windows
        /// Runtime types directly.
        /// </summary>
        internal static Task<object> GetFileFromPathAsync(string path) => WinRtStorage.GetFileFromPathAsync(path);

        internal static Task<object> OpenAsync(object storageFile, int accessMode) => WinRtStorage.OpenAsync(storageFile, accessMode);

        internal static Task<object> GetBasicPropertiesAsync(object storageFile) => WinRtStorage.GetBasicPropertiesAsync(storageFile);

        internal static Task<object> GetImagePropertiesAsync(object storageFile) => WinRtStorage.GetImagePropertiesAsync(storageFile);

        /// <summary>
        /// thumbnailMode is passed as int; SmartFileLightUp casts its ThumbnailMode to it.
        /// </summary>
        internal static Task<object> GetThumbnailAsync(object storageFile, int thumbnailMode) => WinRtStorage.GetThumbnailAsync(storageFile, thumbnailMode);

        internal static Task<object> GetThumbnailAsync(object storageFile, int thumbnailMode, uint requestedSize) => WinRtStorage.GetThumbnailAsync(storageFile, thumbnailMode, requestedSize);

        internal static Stream AsStream(object randomAccessStream) => WinRtStorage.AsStream(randomAccessStream);
    }
}
