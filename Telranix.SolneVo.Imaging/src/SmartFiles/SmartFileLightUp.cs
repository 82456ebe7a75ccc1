/*
 * Opens file streams, fetches thumbnails and reads property objects through SmartFile when
 * SmartFile.IsAvailable() is true. Otherwise streams fall back to File.Open, and the other
 * operations fall back to null. Each public method checks the path and then either returns the
 * task of a private async worker or, in the synchronous form, blocks on that task's Result. The
 * createFile overloads make an empty file first when one is missing. The thumbnail and property
 * workers swallow every SmartFile exception and return null, while OpenStreamAsync lets its
 * failures reach the caller.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Runtime.Versioning;

namespace Telranix.SolneVo.Imaging.SmartFiles
{
    public static class SmartFileLightUp
    {
        public static Stream OpenRead(string filePath)
        {
            // An empty string is reported as ArgumentNullException too, the same as null.
            if (String.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            // Blocks until the worker finishes, and any failure is rethrown wrapped in an
            // AggregateException. The worker awaits with ConfigureAwait(false), so its own
            // continuations do not need this blocked caller's synchronization context.
            using (var mainTask = OpenStreamAsync(filePath, FileAccess.Read))
                return mainTask.Result;
        }

        public static Stream OpenWrite(string filePath)
        {
            if (String.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            // Passes ReadWrite, so SmartFile receives access mode 1 and the fallback File.Open
            // gets both read and write access.
            using (var mainTask = OpenStreamAsync(filePath, FileAccess.ReadWrite))
                return mainTask.Result;
        }

        public static Stream OpenWrite(string filePath, bool createFile)
        {
            // Creating the file first lets OpenWrite's FileMode.Open fallback find it. An existing
            // file is left as it is and is not truncated.
            if (createFile)
                CreateFile(filePath);

            return OpenWrite(filePath);
        }

        public static Task<Stream> OpenReadAsync(string filePath)
        {
            // This method is not async, so a bad path throws directly from this call rather than
            // through the returned task.
            if (String.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            return OpenStreamAsync(filePath, FileAccess.Read);
        }

        public static Task<Stream> GetThumbnailAsync(string filePath, ThumbnailMode mode)
        {
            if (String.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            // The worker's requestedSize defaults to 0 here, which picks the SmartFile overload
            // that takes no size.
            return GetThumbnailStreamAsync(filePath, mode);
        }

        public static Task<Object> GetImagePropertiesAsync(string filePath)
        {
            if (String.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            // The returned task yields null when SmartFile is unavailable or any step fails.
            return GetImagePropertiesRawAsync(filePath);
        }

        public static Task<Stream> GetThumbnailAsync(string filePath, ThumbnailMode mode, uint requestedSize)
        {
            if (String.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            return GetThumbnailStreamAsync(filePath, mode, requestedSize);
        }

        public static Stream GetThumbnail(string filePath, ThumbnailMode mode)
        {
            if (String.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            // Because the worker catches exceptions, a SmartFile failure gives a null stream here
            // rather than an exception.
            using (var mainTask = GetThumbnailAsync(filePath, mode))
                return mainTask.Result;
        }

        public static Object GetImageProperties(string filePath)
        {
            if (String.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            using (var mainTask = GetImagePropertiesAsync(filePath))
                return mainTask.Result;
        }

        public static Stream GetThumbnail(string filePath, ThumbnailMode mode, uint requestedSize)
        {
            if (String.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            using (var mainTask = GetThumbnailAsync(filePath, mode, requestedSize))
                return mainTask.Result;
        }

        public static Object GetBasicProperties(string filePath)
        {
            if (String.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            using (var mainTask = GetBasicPropertiesAsync(filePath))
                return mainTask.Result;
        }

        public static Task<object> GetBasicPropertiesAsync(string filePath)
        {
            if (String.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            // Same pattern as the image-property worker: the result is null on unavailability or
            // failure.
            return GetBasicPropertiesFromPath(filePath);
        }

        public static Task<Object> PropertiesAsync(string filePath)
        {
            if (String.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            // The result is the object's Properties value, read by reflection in
            // GetFileProperties.
            return GetFileProperties(filePath);
        }

        public static Task<Stream> OpenWriteAsync(string filePath)
        {
            if (String.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            return OpenStreamAsync(filePath, FileAccess.ReadWrite);
        }

        public static Task<Stream> OpenWriteAsync(string filePath, bool createFile)
        {
            // The same creation step as the synchronous overload, and it runs synchronously before
            // any task is returned.
            if (createFile)
                CreateFile(filePath);

            return OpenWriteAsync(filePath);
        }

        private static async Task<Stream> OpenStreamAsync(string filePath, FileAccess mode)
        {
            Stream retVal;
            // Maps FileAccess to SmartFile's integer mode: Read gives 0, and Write or ReadWrite
            // gives 1. A cast value outside the enum keeps the initial 0.
            int accessMode = 0;
            switch (mode)
            {
                case FileAccess.Read:
                    accessMode = 0;
                    break;
                case FileAccess.Write:
                case FileAccess.ReadWrite:
                    accessMode = 1;
                    break;

            }
            // There is no try here, unlike the other workers, so SmartFile errors surface to the
            // caller.
            if (SmartFile.IsAvailable())
            {
                var smartFile = await SmartFile.GetFileFromPathAsync(filePath).ConfigureAwait(false);
                var fileStream = await SmartFile.OpenAsync(smartFile, accessMode).ConfigureAwait(false);

                retVal = SmartFile.AsStream(fileStream);
            }
            else
            {
                // FileMode.Open requires an existing file. FileShare.ReadWrite lets other handles
                // read and write the file while this stream is open.
                retVal = File.Open(filePath, FileMode.Open, mode, FileShare.ReadWrite);
            }
            return retVal;
        }

        private static async Task<object> GetBasicPropertiesFromPath(string filePath)
        {
            if (SmartFile.IsAvailable())
            {
                try
                {
                    var smartFile = await SmartFile.GetFileFromPathAsync(filePath).ConfigureAwait(false);
                    return await SmartFile.GetBasicPropertiesAsync(smartFile).ConfigureAwait(false);
                }
                catch(Exception)
                {
                    // We are trying to avoid any failures if SmartFile does not work properly but there
                    // should be a fallback to a normal mode.
                }
            }

            // Reached when SmartFile is unavailable or any awaited step threw.
            return null;
        }

        private static async Task<object> GetImagePropertiesRawAsync(string filePath)
        {
            if (SmartFile.IsAvailable())
            {
                try
                {
                    var smartFile = await SmartFile.GetFileFromPathAsync(filePath).ConfigureAwait(false);
                    return await SmartFile.GetImagePropertiesAsync(smartFile).ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // We are trying to avoid any failures if SmartFile does not work properly but there
                    // should be a fallback to a normal mode.
                }
            }

            return null;
        }

        private static async Task<Stream> GetThumbnailStreamAsync(string filePath, ThumbnailMode mode, uint requestedSize = 0)
        {
            Stream retVal;
            if (SmartFile.IsAvailable())
            {
                try
                {
                    var smartFile = await SmartFile.GetFileFromPathAsync(filePath).ConfigureAwait(false);
                    object thumb;
                    // The mode is passed as its integer value. For example, requestedSize 256
                    // selects the sized overload, and 0 selects the one without a size.
                    if (requestedSize > 0)
                    {
                        thumb = await SmartFile.GetThumbnailAsync(smartFile, (int)mode, requestedSize).ConfigureAwait(false);
                    }
                    else
                    {
                        thumb = await SmartFile.GetThumbnailAsync(smartFile, (int)mode).ConfigureAwait(false);
                    }
                    // The conversion sits inside the try, so a failure here also yields null.
                    retVal = SmartFile.AsStream(thumb);
                }
                catch (Exception)
                {
                    retVal = null;
                }
            }
            else
            {
                retVal = null;
            }
            return retVal;
        }

        private static void CreateFile(string filePath)
        {
            if (!File.Exists(filePath))
            {
                // The using block disposes the handle from File.Create at once, so it does not
                // block the File.Open that follows in OpenWrite.
                using (var file = File.Create(filePath))
                {
                    // Nothing
                }
            }
        }

        public static Object Properties(string filePath)
        {
            if (String.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            using (var mainTask = PropertiesAsync(filePath))
                return mainTask.Result;
        }

        private static async Task<object> GetFileProperties(string filePath)
        {
            if (SmartFile.IsAvailable())
            {
                try
                {
                    var smartFile = await SmartFile.GetFileFromPathAsync(filePath).ConfigureAwait(false);
                    // Reads a public property named Properties from the object's runtime type. If
                    // the property is absent, GetProperty returns null, and the resulting
                    // NullReferenceException is caught, giving null.
                    return smartFile.GetType().GetProperty("Properties").GetValue(smartFile, null);
                }
                catch (Exception)
                {
                    // We are trying to avoid any failures if SmartFile does not work properly but there
                    // should be a fallback to a normal mode.
                }
            }

            return null;
        }
    }
}
