/*
 * Keeps per-image settings in a JPEG sidecar file whose path is the image path plus a fixed
 * suffix. The sidecar's first frame is a small picture of the image with its own embedded
 * thumbnail, and two XMP string entries: develop settings, compressed when large, and info
 * metadata stored as plain text. Readers open the sidecar, decode frame 0 and pull out the
 * strings; the generic readers return true only when the type argument is string. Writers first
 * rewrite only the metadata on a temporary copy, then pad the file and retry, and finally encode a
 * whole new sidecar through a temporary file that replaces the old one. The static keys, thumbnail
 * size and enable flag are shared by every method.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.PhotoStudio.Core.Extensions;

namespace Telranix.SolneVo.PhotoStudio.Core.Helpers
{
    /// <summary>
    /// Helper class to manage reading / writing Sidecar attached to an actual image file
    /// </summary>
    public static class SidecarHelper
    {
        /// <summary>
        /// Appended directly to the full image path, so "photo.jpg" gets the sidecar
        /// "photo.jpg.ipe"; every method here builds sidecar paths this way.
        /// </summary>
        private static readonly string _extension = ".ipe";
        /// <summary>
        /// XMP query path of the info metadata string; it is written as given, never passed through
        /// CompressIfNeeded.
        /// </summary>
        public static string InfoSettingsKey = "/xmp/ipe:Metadata10";
        /// <summary>
        /// XMP query path of the develop settings string; it is written through CompressIfNeeded
        /// and read back through DecompressIfNeeded.
        /// </summary>
        public static string DevelopSettingsKey = "/xmp/ipe:Settings10";
        /// <summary>
        /// Size requested when CreateNewSidecarFileInternal has to build the sidecar picture from
        /// the image itself, measured on the long edge.
        /// </summary>
        public static ImageLength ThumbSize = new(ImageLengthType.LongEdge, 300, true);
        public static bool SaveRatingLabelGoodInSidecar = true;

        /// <summary>
        /// Only GetSidecar reads this flag, so turning it off hides sidecars from GetSettings and
        /// GetThumbnail, while the TryGet, Set, delete and save methods still touch the file.
        /// </summary>
        private static bool _isEnabled = true;
        public static bool IsEnabled
        {
            get => _isEnabled;
            set => _isEnabled = value;
        }

        public static string Extension => _extension;

        /// <summary>
        /// Checks the file directly and ignores IsEnabled.
        /// </summary>
        public static bool IsSidecarPresent(string imagePath)
        {
            return File.Exists(imagePath + Extension);
        }

        /// <summary>
        /// Null means "no usable sidecar", either because the feature is off or because the file is
        /// missing; callers test for null rather than calling File.Exists themselves.
        /// </summary>
        public static string GetSidecar(string imagePath)
        {
            if (IsEnabled)
            {
                string sidecarPath = imagePath + Extension;
                if (File.Exists(sidecarPath))
                    return sidecarPath;
            }
            return null;
        }

        /// <summary>
        /// some sidecar created pre 10.6 was different from 10.6
        /// As 10.6 and greater was not using compression, check if the string is compressed, else assume it is not...
        /// </summary>
        public static string DecompressIfNeeded(string res)
        {
            // Null or empty input is returned unchanged.
            if (!string.IsNullOrEmpty(res))
            {
                //if it is compressed or not the case varies!
                if (!(res.StartsWith("{") && res.EndsWith("}")))
                {
                    // Input that does not both start with "{" and end with "}" is tried as
                    // compressed text. The result is kept only if it has that brace shape; a
                    // failed decompression or any other result leaves the input as it was.
                    try
                    {
                        string decompressed = res.Decompress();
                        if (decompressed.StartsWith("{") && decompressed.EndsWith("}"))
                        {
                            return decompressed;
                        }
                    }
                    catch (Exception ) {/* ignore*/}
                }

            }
            return res;
        }

        /// <summary>
        /// Sidecar metadata may be compressed if they are too big
        /// </summary>
        /// <param name="res"></param>
        public static string CompressIfNeeded(string res)
        {
            if (!string.IsNullOrEmpty(res))
            {
                // Only brace-shaped text longer than 60000 characters is compressed, so a
                // 70000-character settings object is compressed while a 50000-character one is
                // stored as is. The compressed result is kept only if it has lost the brace shape,
                // which is what DecompressIfNeeded uses to tell the two forms apart.
                if (res.StartsWith("{") && res.EndsWith("}") && res.Length > 60000)
                {
                    try
                    {
                        string compressed = res.Compress();
                        if (!(compressed.StartsWith("{") && compressed.EndsWith("}")))
                        {
                            return compressed;
                        }
                    }
                    catch (Exception ) {/* ignore*/}
                }
            }
            return res;
        }

        /// <summary>
        /// Goes through GetSidecar, so a disabled feature or a missing file gives null for both
        /// values. When the sidecar has no develop key the return is null, but metadataSettings may
        /// still hold the info text. Any exception leaves both values null.
        /// </summary>
        public static string GetSettings(string imagePath, out string metadataSettings)
        {
            string xmpPath = GetSidecar(imagePath);
            if (xmpPath != null)
            {
                try
                {
                    using FileStream fs = new FileStream(xmpPath, FileMode.Open, FileAccess.Read);
                    // The metadata is read while the stream is still open, because
                    // BitmapCacheOption.None decodes straight from the stream.
                    BitmapMetadata metadata = BitmapDecoder.Create(fs, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.None)?.Frames.FirstOrDefault()?.Metadata as BitmapMetadata;
                    if (metadata != null)
                    {
                        if (metadata.ContainsQuery(InfoSettingsKey))
                            metadataSettings = metadata.GetQuery(InfoSettingsKey) as string;
                        else
                            metadataSettings = null;

                        if (metadata.ContainsQuery(DevelopSettingsKey))
                            return DecompressIfNeeded(metadata.GetQuery(DevelopSettingsKey) as string);
                        return null;
                    }
                }
                catch (Exception ) {/* ignore*/}
            }
            metadataSettings = null;
            return null;
        }

        /// <summary>
        /// Returns null when there is no sidecar or the feature is off; otherwise ThumbnailService
        /// reads the picture from the sidecar file rather than from the image.
        /// </summary>
        public static ThumbnailBitmap GetThumbnail(string imagePath, ImageLength requestSize, ThumbnailOptions options = ThumbnailOptions.RotateFlip)
        {
            string xmpPath = GetSidecar(imagePath);
            return xmpPath != null
                ? ThumbnailService.GetThumbnail(xmpPath, requestSize, options)
                : null;
        }

        /// <summary>
        /// Writes one JPEG frame to a stream the caller opens and closes. The frame is the sidecar
        /// picture, a smaller copy of it is the embedded thumbnail, and both strings go into its
        /// metadata.
        /// </summary>
        private static void CreateNewSidecarFileInternal(Stream str, string imagePath, BitmapSource thumbnail, BitmapMetadata metadata, string settingsText, string metadataText)
        {
            // Without a thumbnail, one is generated from the image.
            if (thumbnail == null)
                thumbnail = ThumbnailService.GetThumbnail(imagePath, ThumbSize, ThumbnailOptions.Orient);

            // A new JPEG metadata block is created when none is passed in, so the SetQuery calls
            // below always have a target.
            if (metadata == null)
                metadata = new BitmapMetadata("jpg");

            // Null or empty strings are not written, so that key is simply absent from the new
            // sidecar.
            if (!string.IsNullOrEmpty(settingsText))
                metadata.SetQuery(DevelopSettingsKey, CompressIfNeeded(settingsText));

            if (!string.IsNullOrEmpty(metadataText))
                metadata.SetQuery(InfoSettingsKey, metadataText);

            // Quality 80 applies to the sidecar picture and its embedded thumbnail.
            JpegBitmapEncoder encoder = new JpegBitmapEncoder
            {
                QualityLevel = 80
            };
            // embedded thumbnail must be less than 160x160
            new ImageLength(ImageLengthType.LongEdge, 160, true).ComputeSize(thumbnail.PixelWidth, thumbnail.PixelHeight, 1.0, out int tw, out int th);
            // The embedded thumbnail is resized to the tw by th size computed just above, which
            // fits the picture into 160 pixels on the long edge.
            IppMemoryBitmap thumb = new IppMemoryBitmap(new ResizedBitmap(thumbnail, tw, th, IppiInterpolationType.ippSuper));

            // Lets ignore srgb Metadata as it does not really match the point of the program
            ReadOnlyCollection<ColorContext> myCollection = new ReadOnlyCollection<ColorContext>(
                new[] {
                    //PNG imagesource creates colorcontext with profile that shold not be used for sidecars jpeg 
                    // -> so create new one with wanted colorspace as we are saving a jpeg
                    new ColorContext(PixelFormats.Rgb24),
                });
            //add the thumbnail with new metadata to the bitmap and save
            ((BitmapEncoder)encoder).Frames.Add(BitmapFrame.Create(thumbnail, thumb, metadata, myCollection));
            // Only reached when every step above succeeded; an exception from any of them
            // propagates to TrySaveSidecar, which then discards the partial temporary file.
            encoder.Save(str);
        }

        /// <summary>
        /// Any failure of File.Delete is returned through exception with false rather than thrown.
        /// </summary>
        public static bool TryDeleteSidecar(string imagePath, out Exception exception)
        {
            string infoPath = imagePath + Extension;
            try
            {
                File.Delete(infoPath);
                exception = null;
                return true;
            }
            catch (Exception e)
            {
                exception = e;
                return false;
            }
        }

        /// <summary>
        /// Besides the info text, reports the pixel size of the sidecar's first frame, which is the
        /// stored picture and not the original image. The size is filled in even when the info key
        /// is missing, but the method returns true only when the key exists and T is string.
        /// IsEnabled is not consulted.
        /// </summary>
        public static bool TryGetInfoSettingsAndImageSize<T>(string imagePath, out T settings, out Int32Size imageSize) where T : class
        {
            settings = null;
            imageSize = new Int32Size();

            string sidecarPath = imagePath + Extension;
            try
            {
                if (File.Exists(sidecarPath))
                {
                    using (FileStream fs = new FileStream(sidecarPath, FileMode.Open, FileAccess.Read))
                    {
                        // Indexing Frames[0] throws when the decoder yields no frames; the empty
                        // catch below turns that into false.
                        BitmapFrame frame = BitmapDecoder.Create(fs, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.None).Frames[0];
                        imageSize = new Int32Size(frame.PixelWidth, frame.PixelHeight);
                        BitmapMetadata metadata = frame.Metadata as BitmapMetadata;
                        if (metadata != null && metadata.ContainsQuery(InfoSettingsKey))
                        {
                            // The cast throws when the stored value is not a string; that is also
                            // caught and gives false.
                            string res = (string)metadata.GetQuery(InfoSettingsKey);
                            // Only string is supported; for any other T, settings stays null and
                            // the result is false.
                            if (typeof(T) == typeof(string))
                            {
                                settings = res as T;
                                return true;
                            }
                        }
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Same steps as TryGetInfoSettingsAndImageSize without the size; every failure, including
        /// a missing file, leaves settings null and returns false.
        /// </summary>
        public static bool TryGetInfoSettings<T>(string imagePath, out T settings) where T : class
        {
            string sidecarPath = imagePath + Extension;
            try
            {
                if (File.Exists(sidecarPath))
                {
                    using (FileStream fs = new FileStream(sidecarPath, FileMode.Open, FileAccess.Read))
                    {
                        BitmapFrame frame = BitmapDecoder.Create(fs, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.None).Frames[0];
                        BitmapMetadata metadata = frame.Metadata as BitmapMetadata;
                        if (metadata != null && metadata.ContainsQuery(InfoSettingsKey))
                        {
                            string res = (string)metadata.GetQuery(InfoSettingsKey);
                            if (typeof(T) == typeof(string))
                            {
                                settings = res as T;
                                return true;
                            }
                        }
                    }
                }
            }
            catch { }
            settings = null;
            return false;
        }

        /// <summary>
        /// Like TryGetInfoSettings, but reads the develop key and decompresses it when needed.
        /// </summary>
        public static bool TryGetDevelopSettings<T>(string imagePath, out T settings) where T : class
        {
            string sidecarPath = imagePath + Extension;
            try
            {
                if (File.Exists(sidecarPath))
                {
                    using (FileStream fs = new FileStream(sidecarPath, FileMode.Open, FileAccess.Read))
                    {
                        BitmapFrame frame = BitmapDecoder.Create(fs, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.None).Frames[0];
                        BitmapMetadata metadata = frame.Metadata as BitmapMetadata;
                        if (metadata != null && metadata.ContainsQuery(DevelopSettingsKey))
                        {
                            string res = DecompressIfNeeded((string)metadata.GetQuery(DevelopSettingsKey));
                            if (typeof(T) == typeof(string))
                            {
                                settings = res as T;
                                return true;
                            }
                        }
                    }
                }
            }
            catch { }
            settings = null;
            return false;
        }

        /// <summary>
        /// Reads both keys from a single decode and returns true when at least one was read. If a
        /// key exists but its type argument is not string, reading stops there and the current
        /// result is returned, so a non-string develop type skips the info key entirely. Any
        /// exception returns whatever was read before it.
        /// </summary>
        public static bool TryGetSettings<TDevelop, TInfo>(string imagePath, out TDevelop developSettings, out TInfo infoSettings)
             where TDevelop : class
             where TInfo : class
        {
            bool res = false;
            developSettings = null;
            infoSettings = null;
            string sidecarPath = imagePath + Extension;
            try
            {
                if (File.Exists(sidecarPath))
                {
                    using (FileStream fs = new FileStream(sidecarPath, FileMode.Open, FileAccess.Read))
                    {
                        BitmapFrame frame = BitmapDecoder.Create(fs, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.None).Frames[0];
                        BitmapMetadata metadata = frame.Metadata as BitmapMetadata;
                        if (metadata != null)
                        {
                            if (metadata.ContainsQuery(DevelopSettingsKey))
                            {
                                string devres = DecompressIfNeeded((string)metadata.GetQuery(DevelopSettingsKey));
                                if (typeof(TDevelop) == typeof(string))
                                {
                                    developSettings = devres as TDevelop;
                                    res = true;
                                }
                                else
                                    return res;
                            }
                            if (metadata.ContainsQuery(InfoSettingsKey))
                            {
                                string infores = (string)metadata.GetQuery(InfoSettingsKey);
                                if (typeof(TInfo) == typeof(string))
                                {
                                    infoSettings = infores as TInfo;
                                    // Same effect as setting res to true.
                                    res |= true;
                                }
                                else
                                    return res;
                            }
                        }
                    }
                }
            }
            catch { }
            return res;
        }

        /// <summary>
        /// Reads the current sidecar first so the develop text can be carried over. With a null
        /// info and no develop text, the sidecar is deleted when something was read and nothing
        /// happens otherwise. For example, clearing info while develop "{d}" exists calls
        /// EditMetadataICheck with a null info, which removes only the info key. If that edit
        /// fails, the file is padded and the edit retried, and as a last resort a new sidecar is
        /// written with the old picture.
        /// </summary>
        public static bool SetInfoSettings<T>(string imagePath, T infoSettings) where T : class
        {
            string infoPath = imagePath + Extension;
            string infotxt = infoSettings as string;

            //try to get back existing settings...
            bool bExists = TryGetSettings(imagePath, out string devtxt, out string untouched);

            //delete ?
            if (infotxt == null && devtxt == null)
            {
                if (bExists)
                    return TryDeleteSettings(imagePath, out _);
                return true;
            }
            // Plain string equality: when the new text matches what was just read, or both are
            // null, the file is left as it is.
            if (infotxt == untouched)
                return true;//we just read the settings from here, no need to save

            //try to update
            bool res = false;

            try
            {
                BitmapSource thumb = null;

                if (File.Exists(infoPath))
                {
                    // Passing "" for develop tells EditMetadataICheck to leave that key alone; a
                    // null info removes the info key, anything else replaces it.
                    res = EditMetadataICheck(infoPath, "", infotxt); //try to update metadata only, if exists
                    // The file is rewritten once with padding and the edit retried; if that
                    // still fails, a file is recreated from scratch below.
                    if (!res)
                    {
                        //try to convert the file so the embedded metadata are padded
                        bool converted = EditableAddPaddingBug(infoPath);
                        if (converted)
                            res = EditMetadataICheck(infoPath, "", infotxt); //reuse the preexisting thumbnail here
                    }

                    if (!res)
                    {
                        // The old sidecar's first frame is loaded so the rebuilt file reuses it
                        // and does not regenerate the picture from the image.
                        if (thumb == null)
                            using (FileStream fs = new FileStream(infoPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                                thumb = new IppMemoryBitmap(BitmapDecoder.Create(fs, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.Default).Frames[0]);
                    }
                }

                //failed, try to create a new one
                if (!res)
                {
                    // Rebuilds the whole sidecar with the develop text read earlier;
                    // TrySaveSidecar fails if the image file itself no longer exists.
                    res = TrySaveSidecar(imagePath, thumbnail: thumb, metadata: null, settingsText: devtxt, metadataText: infotxt);
                }
            }
            catch { }
            // Any exception along the way ends with the value res had when it was thrown.
            return res;
        }

        /// <summary>
        /// Return true if File Bug addpadding bug was solved for this file
        /// </summary>
        private static bool EditableAddPaddingBug(string imagePath)
        {
            // Becomes true only after a padded copy has been fully written; only then is the
            // original replaced.
            bool didSolveBug = false;

            //sanity check
            var tempDir = Path.GetDirectoryName(imagePath);
            var fileName = Path.GetFileName(imagePath);
            // For a sidecar path this is the same temporary name that EditMetadataICheck and
            // TrySaveSidecar use, and the Set methods call these steps one after another.
            var tempFile = Path.Combine(tempDir, fileName + ".temporary");

            // Keeps the stored pixel format when re-encoding and makes the decoder read from the
            // stream instead of a cached image.
            BitmapCreateOptions createOptions = BitmapCreateOptions.PreservePixelFormat | BitmapCreateOptions.IgnoreImageCache;
            // Asks for 4096 bytes of padding in the IFD, EXIF and XMP blocks, which gives later
            // in-place metadata writes room to grow.
            uint paddingValue = 4096;                                                                                           //4ko padding

            try
            {
                using (Stream srcStream = File.Open(imagePath, FileMode.Open, FileAccess.Read))
                {

                    // The source is opened read-only; the padded file goes to the temporary path.
                    BitmapDecoder decoder = BitmapDecoder.Create(srcStream, createOptions, BitmapCacheOption.None);

                    // Files that are not JPEG are left untouched and the method returns false.
                    if (decoder.CodecInfo.FileExtensions.Contains("jpg"))    // reworking only of JPEG files
                    {
                        // ok create encoder and prepare to write
                        JpegBitmapEncoder encoder = new JpegBitmapEncoder();

                        if (decoder.Frames[0] != null)
                        {
                            // recreate metadata from original
                            BitmapMetadata metadata;

                            // A file without metadata gets a new block so the padding queries have
                            // a target.
                            if (decoder.Frames[0].Metadata == null)
                                metadata = new BitmapMetadata("jpeg");
                            else
                                metadata = decoder.Frames[0].Metadata.Clone() as BitmapMetadata;

                            // add padding metadata 
                            metadata.SetQuery("/app1/ifd/PaddingSchema:Padding", paddingValue);
                            metadata.SetQuery("/app1/ifd/exif/PaddingSchema:Padding", paddingValue);
                            metadata.SetQuery("/xmp/PaddingSchema:Padding", paddingValue);

                            // create a new JPEGBitmapEncoder with the original image and information and added padding
                            encoder.Frames.Add(BitmapFrame.Create((BitmapSource)decoder.Frames[0], decoder.Frames[0].Thumbnail, metadata, decoder.Frames[0].ColorContexts));

                            // Create a temporary file
                            using (Stream destStream = File.Open(tempFile, FileMode.Create, FileAccess.ReadWrite))
                            {

                                // and add the encoded temporary JPEG-with-padded-metada
                                encoder.Save(destStream);
                            }
                            // Reached only after encoder.Save finished and the temporary stream
                            // was closed.
                            didSolveBug = true;
                        }
                    }
                }

                // The swap happens after the source stream's using block has closed it, so the
                // original file can be deleted and replaced.
                if (didSolveBug)
                {
                    File.Delete(imagePath);
                    File.Move(tempFile, imagePath);
                }
            }
            catch (Exception )
            {
                // Any exception discards the temporary file and the method returns false.
                File.Delete(tempFile);
            }

            return didSolveBug;
        }

        /// <summary>
        /// Update settings metadata in an existing JPG image
        /// </summary>
        /// <param name="imagePath">Full path of the image</param>
        /// <param name="developSettings">IPP Settings</param>
        /// <param name="infoSettings">Metadata</param>
        /// <returns></returns>
        private static bool EditMetadataICheck(string imagePath, string developSettings, string infoSettings)
        {
            // Edits metadata on a temporary copy using the in-place writer, and replaces the
            // original only when the writer reports success. For each string, "" leaves the key as
            // it is, null removes it and any other text sets it; for example, ("", "{i}") changes
            // only the info entry.
            bool res = false;
            
            //sanity check
            var tempDir = Path.GetDirectoryName(imagePath);
            var fileName = Path.GetFileName(imagePath);
            var tempFile = Path.Combine(tempDir, fileName + ".temporary");

            try
            {
                //HERE, JPEG file has been written by pshop, with an unexpected padding (its padding id is correct, but not its length)
                //  -> ok we will update its padding info and save the metadata
                File.Copy(imagePath, tempFile);
                // Opened read-write because the in-place writer saves its changes back into this
                // stream.
                using (Stream destStream = File.Open(tempFile, FileMode.Open, FileAccess.ReadWrite))
                {
                    BitmapDecoder decoder = BitmapDecoder.Create(destStream, BitmapCreateOptions.None, BitmapCacheOption.None);
                    // A file whose first frame has no metadata cannot be edited in place, so the
                    // result stays false.
                    if (decoder.Frames[0] != null && decoder.Frames[0].Metadata != null)
                    {
                        // Try to save the most recent settings in metadata (doing this BEFORE saving image preview to
                        //  make sure xmp page now contains up to date developsettings even if anything else would fail 
                        //  later on)
                        InPlaceBitmapMetadataWriter writer = decoder.Frames[0].CreateInPlaceBitmapMetadataWriter();
                        if (developSettings != "")
                        {
                            if (developSettings != null)
                                writer.SetQuery(DevelopSettingsKey, CompressIfNeeded(developSettings));
                            else
                                writer.RemoveQuery(DevelopSettingsKey);
                        }
                        if (infoSettings != "")
                        {
                            if (infoSettings != null)
                                writer.SetQuery(InfoSettingsKey, infoSettings);
                            else
                                writer.RemoveQuery(InfoSettingsKey);
                        }
                        // TrySave returns false when the new metadata does not fit in the space
                        // the file already reserves; callers then pad the file or rebuild it.
                        if (writer.TrySave())
                        {
                            res = true;
                        }
                    }
                }

                // On success the edited copy replaces the original; on failure the copy is thrown
                // away and the original stays as it was.
                if (res) //success? valid metadada were saved and source file was preserved by pending padding (no overlapping during save)
                         //  -> ok so file thumbnail image + embedded thumbnail are now valid to the way as well
                {
                    File.Delete(imagePath);
                    File.Move(tempFile, imagePath);
                }
                else
                {
                    File.Delete(tempFile);
                }
            }
            catch (Exception )
            {
                // Also covers File.Copy failing because the temporary file already exists.
                File.Delete(tempFile);
            }

            return res;
        }

        /// <summary>
        /// Unlike SetInfoSettings, this never edits in place: any change rebuilds the whole sidecar
        /// with a null thumbnail, so the picture is generated again from the image at ThumbSize,
        /// and the info text just read is carried over.
        /// </summary>
        public static bool SetDevelopSettings<T>(string imagePath, T developSettings) where T : class
        {
            string developtxt = developSettings as string;

            //try get back existing settings...
            bool bExists = TryGetSettings(imagePath, out string readsettingstext, out string readmetadatatext);

            //delete ?
            if (developtxt == null && readmetadatatext == null)
            {
                if (bExists)
                    return TryDeleteSettings(imagePath, out _);
                return true;
            }
            // Equal to what was read, including both null, means nothing has to be written.
            if (developtxt == readsettingstext)
                return true;//we just read the settings from here, no need to save

            //try to update
            return TrySaveSidecar(imagePath, thumbnail: null, metadata: null, settingsText: developtxt, metadataText: readmetadatatext);
        }

        /// <summary>
        /// Writes both values at once. Both null deletes the sidecar and rethrows a delete failure,
        /// then returns true.
        /// </summary>
        public static bool SetSettings<TDevelop, TInfo>(string imagePath, TDevelop developSettings, TInfo infoSettings)
             where TDevelop : class
             where TInfo : class
        {
            string sidecarPath = imagePath + Extension;
            string developtxt = developSettings as string;
            string infotxt = infoSettings as string;

            //delete ?
            if (developtxt == null && infotxt == null)
            {
                // Both values null removes the sidecar; a delete failure is thrown to the caller
                // instead of being returned as false.
                if (!TryDeleteSettings(imagePath, out Exception e))
                    throw e;
                return true;
            }

            bool res = false;
            try
            {
                bool settingsNeedSaving = false;
                // The in-place path is used only when the develop text equals what was read and
                // the info differs, or when nothing could be read and develop is null. For
                // example, with "{d}","{i}" on disk, new values "{d}","{j}" are edited in place,
                // while "{e}","{i}" skips straight to a full rewrite with a regenerated picture.
                bool sameAsRead_IPPSettings = TryGetSettings(imagePath, out string readsettingstext, out string readmetadatatext);
                if (sameAsRead_IPPSettings)
                {
                    if (developtxt == readsettingstext)
                    {
                        if (readmetadatatext == infotxt)
                            return true;//we just read the settings from here, no need to save
                        settingsNeedSaving = true;
                    }
                }
                else if (developtxt == null)
                    settingsNeedSaving = true;

                BitmapSource thumb = null;

                // The in-place path also needs the sidecar to exist.
                bool isPresent = settingsNeedSaving && File.Exists(sidecarPath);
                if (isPresent)
                {
                    // Here develop is passed as given, so a null develop removes its key and a
                    // string replaces it.
                    res = EditMetadataICheck(sidecarPath, developtxt, infotxt); //try to update metadata only, if exists

                    if (!res)
                    {
                        //try to convert the file so the embedded metadata are padded
                        bool converted = EditableAddPaddingBug(sidecarPath);
                        if (converted)
                            res = EditMetadataICheck(sidecarPath, developtxt, infotxt); //reuse the preexisting thumbnail here
                    }

                    if (!res)
                    {
                        // The current picture is kept so the rebuilt sidecar shows the same image.
                        if (isPresent && thumb == null)
                            using (FileStream fs = new FileStream(sidecarPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                                thumb = new IppMemoryBitmap(BitmapDecoder.Create(fs, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.Default).Frames[0]);
                    }
                }

                //failed, try to create a new one
                if (!res)
                {
                    // Full rewrite with both new strings; this is also the path taken when the
                    // in-place route was never tried.
                    res = TrySaveSidecar(imagePath, thumbnail: thumb, metadata: null, settingsText: developtxt, metadataText: infotxt);
                }
            }
            catch { }
            // Any exception gives false, or true if an earlier step had already succeeded.
            return res;
        }

        /// <summary>
        /// A missing sidecar counts as success; only an exception from File.Delete gives false,
        /// with that exception returned.
        /// </summary>
        public static bool TryDeleteSettings(string imagePath, out Exception exception)
        {
            exception = null;
            string sidecarPath = imagePath + Extension;
            try
            {
                if (File.Exists(sidecarPath))
                    File.Delete(sidecarPath);
                exception = null;
                return true;
            }
            catch (Exception e)
            {
                exception = e;
            }
            return false;
        }

        /// <summary>
        /// Removes only the develop entry through SetDevelopSettings; the file itself is deleted
        /// only if no info text remains.
        /// </summary>
        public static bool TryDeleteDevelopSettings(string imagePath)
        {
            return SetDevelopSettings<string>(imagePath, null);
        }

        /// <summary>
        /// Removes only the info entry through SetInfoSettings; the file itself is deleted only if
        /// no develop text remains.
        /// </summary>
        public static bool TryDeleteInfoSettings(string imagePath)
        {
            return SetInfoSettings<string>(imagePath, null);
        }

        /// <summary>
        /// Writes a complete new sidecar to target plus ".temporary" and then moves it over the
        /// target, so a failed encode never leaves a half-written sidecar in place. It needs the
        /// image file to exist and refuses a read-only sidecar. Errors are returned through
        /// exception, never thrown.
        /// </summary>
        public static bool TrySaveSidecar(string imagePath, BitmapSource thumbnail, BitmapMetadata metadata, string settingsText, string metadataText, out Exception exception)
        {
            if (!File.Exists(imagePath))
            {
                exception = new FileNotFoundException("Image not found", nameof(imagePath));
                return false;
            }

            // Prepare the target
            string target = imagePath + Extension;
            exception = null;
            bool saved = false;

            // First check if we're able to create / update the target
            if (File.Exists(target) && (File.GetAttributes(target) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                exception = new UnauthorizedAccessException("Sidecar file is readonly.");
                return false;
            }

            // Create our temporary file path
            string interimMedataFile = target + ".temporary";
            try
            {
                // Allow directory creation
                FileInfo fileInfo = new FileInfo(interimMedataFile);
                DirectoryInfo dirInfo = fileInfo.Directory;
                // Creates the sidecar's folder if it does not exist yet.
                if (!Directory.Exists(Path.GetDirectoryName(interimMedataFile)))
                    dirInfo.Create();

                // Open our temporary stream
                using (Stream str = new FileStream(interimMedataFile, FileMode.Create))
                {
                    // Write our image
                    CreateNewSidecarFileInternal(str, imagePath, thumbnail, metadata, settingsText, metadataText);

                    // We know we saved!
                    saved = true;
                }
            }
            catch (Exception e)
            {
                exception = e;
            }
            finally
            {
                try
                {
                    // Check if we saved our file
                    if (saved)
                    {
                        // The flag named hidden is set when an old sidecar existed; its creation
                        // time is saved and put back after the move, because the moved temporary
                        // file would otherwise keep its own.
                        bool hidden = false;
                        DateTime creationTime = DateTime.Now;
                        try
                        {
                            if (File.Exists(target))
                            {
                                creationTime = File.GetCreationTime(target);
                                hidden = true;
                                // Attributes are reset to Normal before deleting the old sidecar,
                                // so attributes such as hidden do not get in the way.
                                File.SetAttributes(target, FileAttributes.Normal);
                                File.Delete(target);
                            }
                        }
                        catch (System.IO.IOException) { }
                        // An IOException while removing the old sidecar is ignored here; if the
                        // target is still there, this move throws and the outer catch handles it.
                        File.Move(interimMedataFile, target);
                        if (hidden)
                            File.SetCreationTime(target, creationTime);
                    }
                    else
                    {
                        if (File.Exists(interimMedataFile))
                            File.Delete(interimMedataFile);
                    }
                }
                catch (Exception e)
                {
                    // Keeps the first error, so an encoding failure is not hidden by a later
                    // cleanup failure.
                    if (exception == null)
                        exception = e;
                    if (File.Exists(interimMedataFile))
                    {
                        // A temporary file still present after the move failed means the sidecar
                        // was not replaced, so the result becomes false.
                        saved = false;
                        try { File.Delete(interimMedataFile); } catch (Exception) { }
                    }
                }
            }

            return saved;
        }

        public static bool TrySaveSidecar(string imagePath, BitmapSource thumbnail, BitmapMetadata metadata, string settingsText, string metadataText)
        {
            return TrySaveSidecar(imagePath, thumbnail, metadata, settingsText, metadataText, out _);
        }

        /// <summary>
        /// Copies in 4096-byte chunks until Read returns 0; neither stream is closed or rewound.
        /// </summary>
        public static void CopyTo(Stream src, Stream dest)
        {
            byte[] bytes = new byte[4096];
            int cnt;
            while ((cnt = src.Read(bytes, 0, bytes.Length)) != 0)
                dest.Write(bytes, 0, cnt);
        }

        /// <summary>
        /// Encodes the text as UTF-8 and gzips it; the gzip stream is disposed before ToArray, so
        /// its final block and footer are already in the output.
        /// </summary>
        public static byte[] Zip(string str)
        {
            using MemoryStream input = new MemoryStream(Encoding.UTF8.GetBytes(str));
            using MemoryStream output = new MemoryStream();
            using (GZipStream gs = new GZipStream(output, CompressionMode.Compress))
                CopyTo(input, gs);
            return output.ToArray();
        }

        /// <summary>
        /// Reverses Zip by gunzipping and decoding as UTF-8; input that is not valid gzip makes the
        /// gzip stream throw.
        /// </summary>
        public static string Unzip(byte[] bytes)
        {
            using (MemoryStream input = new MemoryStream(bytes))
            {
                using (MemoryStream output = new MemoryStream())
                using (GZipStream gs = new GZipStream(input, CompressionMode.Decompress))
                {
                    CopyTo(gs, output);
                    return Encoding.UTF8.GetString(output.ToArray());
                }
            }
        }
    }
}
