/*
 * Loads an image file into an IPP-backed memory bitmap by picking one of three decoders: the PSD
 * reader when both the extension and the file content say PSD, WPF's BitmapDecoder for other
 * non-RAW files, and a LibRaw RawProcessor for RAW extensions or when WPF fails or routes the file
 * to the system camera RAW codec. Setup follows a single BeginInit/EndInit pass, and EndInit
 * decodes through Initialize unless DelayCreation is set. Until a decode completes, the size,
 * format, DPI and IsRaw getters read metadata only, through LoadImageInfo. A WPF or PSD source
 * passes through FixBadPixelFormats, FixOrientation (WPF only), FixTransparency, then either a
 * FormatAndColorConvertion handler or FixFormatAndColorContext, then PreProcessing, before it is
 * copied into _image. RAW pixels are copied straight into a new IppImage that only a PreProcessing
 * handler can replace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Telranix.SolneVo.Imaging.Helpers;
using SolneVo.Imaging;
using SolneVo.OneFix.Models;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class BitmapImageEx : IppMemoryBitmap
    {
        /// <summary>
        /// Dimensions and DPI as stored in the file, before any swap for a turned EXIF orientation.
        /// The inherited _pixelWidth, _pixelHeight, _dpiX and _dpiY fields hold the displayed
        /// values.
        /// </summary>
        private double _originalDpiX;
        private double _originalDpiY;
        private int _originalPixelWidth;
        private int _originalPixelHeight;
        /// <summary>
        /// Format the file itself reports, from the WPF frame or the PSD header. RAW paths set it
        /// to PixelFormats.Default, while _pixelFormat follows the format after conversion.
        /// </summary>
        private PixelFormat _finalFormat;
        /// <summary>
        /// Embedded profiles in file order, with sRGB added when none describes RGB data.
        /// OriginalColorProfile exposes the first entry.
        /// </summary>
        private List<ColorProfile> _originalColorProfiles;
        /// <summary>
        /// Orientation read from the WPF frame and applied by FixOrientation. The public
        /// Orientation property is set to Normal whenever a rotation will be applied, because the
        /// stored pixels are already turned upright.
        /// </summary>
        private ExifOrientation _exifOrientation;
        /// <summary>
        /// Set from the extension first, then forced true when WPF hands the file off. Either way
        /// the file is routed to the RawProcessor branch.
        /// </summary>
        private bool _isRaw;
        /// <summary>
        /// Working profile of the loaded pixels: the first RGB profile of the file, else sRGB, or
        /// the LibRaw output space. FixFormatAndColorContext replaces it with PreferredColorProfile
        /// after converting.
        /// </summary>
        private ColorProfile _colorProfile;
        /// <summary>
        /// Assigned just before SetProgressCallback and cleared after Recycle, so it lives exactly
        /// as long as the RAW decode in Initialize.
        /// </summary>
        private global::SolneVo.Imaging.ProgressDelegate _progressDelegate;

        public event BitmapImageProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Adapter for the RawProcessor progress callback. The integer action is cast straight to
        /// BitmapImageProgressStatus, so both numbering schemes must stay aligned. Returns 1 to the
        /// processor when a handler set Cancel and 0 otherwise, and passes error through unchanged.
        /// </summary>
        private int OnProgressChanged(int action, int progress, int error)
        {
            BitmapImageProgressChangedEventArgs e = new BitmapImageProgressChangedEventArgs(
                 (BitmapImageProgressStatus)action,
                 progress,
                 error);
            // Every handler receives the same args object, so the last handler to write Cancel
            // decides the returned value.
            ProgressChanged?.Invoke(this, e);
            return e.Cancel ? 1 : 0;
        }

        /// <summary>
        /// True between BeginInit and EndInit. EnsureInitialized rejects every guarded read while
        /// it is set.
        /// </summary>
        public bool IsInInit { get; private set; }
        /// <summary>
        /// Set by EndInit and never cleared, so BeginInit can succeed only once per instance.
        /// </summary>
        public bool IsInitAtLeastOnce { get; private set; }
        /// <summary>
        /// Set only at the very end of Initialize. Until then the metadata getters call
        /// LoadImageInfo instead of relying on decoded state.
        /// </summary>
        public bool CreationCompleted { get; private set; }
        public ExifOrientation Orientation { get; private set; }
        /// <summary>
        /// This getter does not call LoadImageInfo. With DelayCreation it stays null until some
        /// other metadata getter has loaded the file info.
        /// </summary>
        public ColorProfile ColorProfile { get { EnsureInitialized(); return _colorProfile; } }
        /// <summary>
        /// First entry of the file's profile list. The null-conditional yields null when no load
        /// has built the list yet.
        /// </summary>
        public ColorProfile OriginalColorProfile
        {
            get
            {
                EnsureInitialized();
                return _originalColorProfiles?.FirstOrDefault();
            }
        }
        /// <summary>
        /// Set by FixBadPixelFormats only on the palette, 32bpp RGBA and unprofiled extended-format
        /// branches. Other paths leave the previous value in place.
        /// </summary>
        public bool HaveAlpha { get; private set; }

        /// <summary>
        /// Parameterless form for the BeginInit, set properties, EndInit pattern. By default it
        /// keeps alpha and uses white as the matte colour for when transparency is turned off.
        /// </summary>
        public BitmapImageEx()
        {
            AllowTransparency = true;
            PreferredBackgroundColor = Colors.White;
        }

        /// <summary>
        /// Runs the whole init protocol itself, so the instance cannot be initialised again
        /// afterwards. Unless delayCreation is true, the file is decoded before the constructor
        /// returns, so decode exceptions surface here and Preferred settings assigned later come
        /// too late for that decode.
        /// </summary>
        public BitmapImageEx(string fileName, bool delayCreation = false)
        {
            AllowTransparency = true; // Default value
            PreferredBackgroundColor = Colors.White;

            BeginInit();
            // EndInit reads DelayCreation, so it must be assigned before EndInit runs.
            DelayCreation = delayCreation;
            FileName = fileName;
            EndInit();
        }

        /// <summary>
        /// Required: EndInit throws while this is null. Its extension drives the RAW and PSD
        /// detection in both LoadImageInfo and Initialize.
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// When true, EndInit skips Initialize, and the metadata getters fall back to
        /// LoadImageInfo.
        /// </summary>
        public bool DelayCreation { get; set; }
        /// <summary>
        /// When false, FixTransparency composites alpha sources over PreferredBackgroundColor, and
        /// FixFormatAndColorContext leaves alpha out of the target format.
        /// </summary>
        public bool AllowTransparency { get; set; }
        public Color PreferredBackgroundColor { get; set; }
        /// <summary>
        /// When set, FixFormatAndColorContext targets this format. The exception is an alpha source
        /// with transparency allowed, which is widened to a four-channel format with alpha.
        /// </summary>
        public PixelFormat? PreferredFormat { get; set; }
        /// <summary>
        /// For RAW files it selects the LibRaw output space. For the other paths,
        /// FixFormatAndColorContext converts from ColorProfile into it when the two differ.
        /// </summary>
        public ColorProfile PreferredColorProfile { get; set; }
        public ExifOrientation? PreferredOrientation { get; set; }

        #region RAW Preferences
        public bool? PrefersThumbnail { get; set; }
        /// <summary>
        /// The RAW data unpacker and dcraw processor provide 8-bit final images instead of 16-bit final images
        /// </summary>
        public bool? Prefers8BitRaw { get; set; }
        /// <summary>
        /// Bits per channel, divided by 8 in FixFormatAndColorContext: 16 gives 2 bytes per
        /// channel, and 12 truncates to 1. It is read only when PreferredFormat is null.
        /// </summary>
        public int? PreferredBitDepth { get; set; }
        /// <summary>
        /// The image is supplied in RGB order instead of BGR order (Default is true)
        /// </summary>
        public bool? PrefersRgbOrder { get; set; }

        /// <summary>
        /// True forces a four-channel target in FixFormatAndColorContext even for opaque sources.
        /// It also blocks the drop to three channels when transparency is off.
        /// </summary>
        public bool? PrefersFourChannels { get; set; }
        #endregion
        #region Image properties
        /// <summary>
        /// While no full decode has completed, every read runs LoadImageInfo again, which reopens
        /// and re-parses the file. The same holds for the size, format and DPI getters below.
        /// </summary>
        public bool IsRaw
        {
            get
            {
                EnsureInitialized();
                if (!CreationCompleted)
                    LoadImageInfo();
                return _isRaw;
            }
        }
        /// <summary>
        /// Displayed width. For a WPF image with a turned EXIF orientation it is the stored height:
        /// a 4000x3000 frame whose orientation IsTurned reports 3000 here.
        /// </summary>
        public override int PixelWidth
        {
            get
            {
                EnsureInitialized();
                if (!CreationCompleted)
                    LoadImageInfo();
                return _pixelWidth;
            }
        }
        /// <summary>
        /// Displayed height, swapped with width in the same cases as PixelWidth.
        /// </summary>
        public override int PixelHeight
        {
            get
            {
                EnsureInitialized();
                if (!CreationCompleted)
                    LoadImageInfo();
                return _pixelHeight;
            }
        }
        /// <summary>
        /// Before a full decode this is the file's native or LibRaw-derived format. After
        /// Initialize it is the format of the converted source actually held in _image.
        /// </summary>
        public override PixelFormat Format
        {
            get
            {
                EnsureInitialized();
                if (!CreationCompleted)
                    LoadImageInfo();
                return _pixelFormat;
            }
        }
        /// <summary>
        /// Swapped with DpiY for turned orientations. RAW results report a fixed 240 on both axes.
        /// </summary>
        public override double DpiX
        {
            get
            {
                EnsureInitialized();
                if (!CreationCompleted)
                    LoadImageInfo();
                return _dpiX;
            }
        }
        public override double DpiY
        {
            get
            {
                EnsureInitialized();
                if (!CreationCompleted)
                    LoadImageInfo();
                return _dpiY;
            }
        }
        #endregion
        #region Public stateless methods

        /// <summary>
        /// Opens the single allowed initialisation window. It throws after any completed EndInit
        /// and on a nested call.
        /// </summary>
        public void BeginInit()
        {
            if (IsInitAtLeastOnce)
                throw new InvalidOperationException("Image_OnlyOneInit");

            if (IsInInit)
                throw new InvalidOperationException("Image_InInitialize");

            IsInInit = true;
        }

        /// <summary>
        /// IsInitAtLeastOnce is set before the FileName check, so after the null-FileName exception
        /// BeginInit refuses any retry on this instance.
        /// </summary>
        public void EndInit()
        {
            if (!IsInInit)
                throw new InvalidOperationException("Image_EndInitWithoutBeginInit");

            IsInInit = false;
            IsInitAtLeastOnce = true;
            if (FileName == null)
            {
                throw new InvalidOperationException("UriSource not set");
            }
            // CreationCompleted prevents a second decode. With DelayCreation nothing is decoded
            // here.
            if (!DelayCreation && !CreationCompleted)
            {
                Initialize();
            }
        }

        /// <summary>
        /// Maps a LibRaw status to exceptions. Success returns, and an unsupported file becomes
        /// NotSupportedException wrapping a LibRawException, so a caller catching
        /// NotSupportedException handles it like any unknown format. Every other code throws
        /// LibRawException.
        /// </summary>
        internal void CheckLibRawErrors(global::SolneVo.Imaging.LibRawErrors errorCode)
        {
            if (errorCode != global::SolneVo.Imaging.LibRawErrors.LIBRAW_SUCCESS)
            {
                if (errorCode == global::SolneVo.Imaging.LibRawErrors.LIBRAW_FILE_UNSUPPORTED)
                    throw new NotSupportedException(errorCode.ToString(), new LibRawException(errorCode));
                throw new LibRawException(errorCode);
            }
        }
        #endregion
        /// <summary>
        /// Fills size, DPI, format and profile fields without building _image, using the same
        /// detection order as Initialize. The RAW branch only opens the file and queries the memory
        /// image format. It never sets CreationCompleted, so the getters keep calling it.
        /// </summary>
        private void LoadImageInfo()
        {
            string extension = Path.GetExtension(FileName);
            // The extension test comes first. A RAW extension skips the PSD and WPF attempts
            // entirely.
            _isRaw = FilterHelperEx.IsRawFileType(extension);
            // Holds a PSD or WPF failure so the LibRaw attempt can still run. If LibRaw then also
            // reports the file as unsupported, this first error is rethrown.
            NotSupportedException nse = null;
            if (!_isRaw)
            {
                // The extension and the content check must both agree before the PSD reader is
                // used. Otherwise the file goes to WPF.
                if (FilterHelperEx.IsPSD(extension) && PsdImage.IsPSD(FileName))
                {
                    PsdImage psdImage = PsdImage.Load(FileName, PsdLoadFlags.None);
                    if (psdImage != null)
                    {
                        // PSD data carries no EXIF orientation here, so no width/height or DPI
                        // swap follows.
                        _exifOrientation = ExifOrientation.Normal;
                        _originalPixelWidth = _pixelWidth = (int)psdImage.Header.Width;
                        _originalPixelHeight = _pixelHeight = (int)psdImage.Header.Height;
                        _pixelFormat = _finalFormat = psdImage.Header.GetWpfRgbPixelFormat();
                        _originalDpiX = _dpiX = psdImage.ResolutionInfo.HorizontalResolution;
                        _originalDpiY = _dpiY = psdImage.ResolutionInfo.VerticalResolution;
                        _originalColorProfiles = new List<ColorProfile>();
                        // An embedded non-RGB profile, such as CMYK, is kept at index 1 behind
                        // sRGB, so index 0 (the working profile) is RGB in every PSD case.
                        if (psdImage.ProfileBytes != null && !psdImage.UntaggedProfile)
                        {
                            ColorProfile profile = new ColorProfile
                            {
                                ProfileBytes = psdImage.ProfileBytes
                            };
                            if (profile.ICCProfile.ColorSpace == System.Colorimetry.ColorSpaceSignature.rgbData)
                            {
                                _originalColorProfiles.Add(profile);
                            }
                            else
                            {
                                _originalColorProfiles.Add(ColorProfileSource.sRGB);
                                _originalColorProfiles.Add(profile);
                            }
                            _colorProfile = _originalColorProfiles[0];
                        }
                        else
                        {
                            _originalColorProfiles.Add(ColorProfileSource.sRGB);
                            _colorProfile = _originalColorProfiles[0];
                        }
                    }
                    else
                        nse = new NotSupportedException("Error loading PSD file");
                }
                else
                {
                    // The stream is used for metadata only. DelayCreation and
                    // BitmapCacheOption.None ask WPF to defer pixel decoding.
                    using (FileStream fileStream = new FileStream(FileName, FileMode.Open, FileAccess.Read))
                    {
                        BitmapDecoder decoder = null;

                        try
                        {
                            decoder = BitmapDecoder.Create(fileStream, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
                            // A missing codec, a file with no frames, or the system camera RAW
                            // codec sends the file to LibRaw by setting _isRaw.
                            if (decoder.CodecInfo != null && decoder.CodecInfo.FriendlyName != "Microsoft Camera Raw Decoder" && decoder.Frames.Count > 0)
                            {
                                BitmapFrame frame = decoder.Frames[0];
                                _originalPixelWidth = frame.PixelWidth;
                                _originalPixelHeight = frame.PixelHeight;

                                // Get Info
                                _finalFormat = frame.Format;
                                _originalDpiX = frame.DpiX;
                                _originalDpiY = frame.DpiY;
                                var colorContexts = frame.GetColorContexts();
                                // Each embedded color context becomes one profile. With none, the
                                // list starts with sRGB alone.
                                _originalColorProfiles = colorContexts?.Count > 0
                                ? colorContexts.Select(cc => new ColorProfile { ProfileBytes = cc.GetProfileBytes() }).ToList()
                                : new List<ColorProfile>(new[] { ColorProfileSource.sRGB });
                                // The working profile is the first RGB entry. If none is RGB, for
                                // example a lone CMYK context, sRGB is appended and used, which
                                // keeps the file's own profiles first in the list.
                                _colorProfile = _originalColorProfiles.FirstOrDefault(c => c.ICCProfile.ColorSpace == System.Colorimetry.ColorSpaceSignature.rgbData);
                                if (_colorProfile == null)
                                {
                                    _originalColorProfiles.Add(ColorProfileSource.sRGB);
                                    _colorProfile = _originalColorProfiles.Last();
                                }
                                _pixelWidth = frame.PixelWidth;
                                _pixelHeight = frame.PixelHeight;
                                _dpiX = frame.DpiX;
                                _dpiY = frame.DpiY;
                                _exifOrientation = frame.GetOrientation();
                                // When IsTurned holds for the rotation, size and DPI are swapped
                                // so the metadata matches the output of FixOrientation. For
                                // example, a 4000x3000 frame at 300x72 dpi reports 3000x4000 at
                                // 72x300.
                                if (_exifOrientation != ExifOrientation.Normal)
                                {
                                    Orientation = ExifOrientation.Normal;
                                    if (RotateFlipHelper.IsTurned(RotateFlipHelper.FromExifOrientation(_exifOrientation)))
                                    {
                                        int t = _pixelWidth;
                                        _pixelWidth = _pixelHeight;
                                        _pixelHeight = t;
                                        double d = _dpiX;
                                        _dpiX = _dpiY;
                                        _dpiY = d;
                                    }
                                }
                                _pixelFormat = frame.Format;
                            }
                            else
                            {

                                // Not an error: setting this sends the file to the LibRaw branch
                                // below.
                                _isRaw = true;
                            }
                        }
                        catch (NotSupportedException exc)
                        {
                            // Only NotSupportedException is captured. Any other decoder or I/O
                            // exception leaves the method.
                            nse = exc;
                        }
                    }
                }
            }
            // Reached for RAW extensions, for WPF hand-offs, and for PSD or WPF failures.
            if (_isRaw || nse != null)
            {
                using (RawProcessor processor = new RawProcessor())
                {
                    try
                    {
                        // Only an explicit true selects 8-bit output. Null or false keep the
                        // processor default.
                        if (Prefers8BitRaw.HasValue && Prefers8BitRaw.Value)
                        {
                            processor.BitDepth = 8;
                        }
                        // The open status is checked only after the output space is chosen. The
                        // profile list below follows whatever OutputColorSpace then holds,
                        // including the processor default when PreferredColorProfile is null.
                        LibRawErrors lastErrorCode = processor.OpenFile(FileName);
                        if (PreferredColorProfile != null)
                        {
                            // Any profile other than the three ColorProfileSource values falls
                            // back to sRGB for 8-bit output and to Adobe RGB otherwise.
                            if (PreferredColorProfile == ColorProfileSource.sRGB)
                                processor.OutputColorSpace = global::SolneVo.Imaging.LibRawOutputColorSpace.sRGB;
                            else if (PreferredColorProfile == ColorProfileSource.AdobeRGB)
                                processor.OutputColorSpace = global::SolneVo.Imaging.LibRawOutputColorSpace.AdobeRGB;
                            else if (PreferredColorProfile == ColorProfileSource.ProPhoto)
                                processor.OutputColorSpace = global::SolneVo.Imaging.LibRawOutputColorSpace.LibRawOutputColorSpace_ProPhotoRGB;
                            else
                                processor.OutputColorSpace = processor.BitDepth == 8 ? global::SolneVo.Imaging.LibRawOutputColorSpace.sRGB : global::SolneVo.Imaging.LibRawOutputColorSpace.AdobeRGB;
                        }
                        if (lastErrorCode == LibRawErrors.LIBRAW_SUCCESS)
                        {
                            int pixelWidth, pixelHeight, colors, bitDepth;
                            processor.GetMemImageFormat(out pixelWidth, out pixelHeight, out colors, out bitDepth);
                            // Channel count and bit depth map to WPF formats: 1 gives
                            // Gray8/Gray16, 3 gives Rgb24/Rgb48, and 4 gives Bgra32/Rgba64. Any
                            // other count leaves _pixelFormat unchanged.
                            if (colors == 1)
                            {
                                _pixelFormat = bitDepth == 8 ? PixelFormats.Gray8 : PixelFormats.Gray16;
                            }
                            else if (colors == 3)
                            {
                                _pixelFormat = bitDepth == 8 ? PixelFormats.Rgb24 : PixelFormats.Rgb48;
                            }
                            else if (colors == 4)
                            {
                                _pixelFormat = bitDepth == 8 ? PixelFormats.Bgra32 : PixelFormats.Rgba64;
                            }
                            // The profile list always has exactly one entry here. An output space
                            // outside the three mapped ones throws NotImplementedException.
                            _originalColorProfiles = new List<ColorProfile>();
                            if (processor.OutputColorSpace == global::SolneVo.Imaging.LibRawOutputColorSpace.sRGB)
                            {
                                _originalColorProfiles.Add(ColorProfileSource.sRGB);
                            }
                            else if (processor.OutputColorSpace == global::SolneVo.Imaging.LibRawOutputColorSpace.AdobeRGB)
                            {
                                _originalColorProfiles.Add(ColorProfileSource.AdobeRGB);
                            }
                            else if (processor.OutputColorSpace == global::SolneVo.Imaging.LibRawOutputColorSpace.LibRawOutputColorSpace_ProPhotoRGB)
                            {
                                _originalColorProfiles.Add(ColorProfileSource.ProPhoto);
                            }
                            else
                                throw new NotImplementedException();
                            _colorProfile = _originalColorProfiles[0];
                            _isRaw = true;
                            _originalPixelWidth = _pixelWidth = pixelWidth;
                            _originalPixelHeight = _pixelHeight = pixelHeight;
                            // Default marks that no WPF-native source format exists. No original
                            // DPI is recorded for RAW files.
                            _finalFormat = PixelFormats.Default;
                            _dpiX = 240.0;
                            _dpiY = 240.0;
                            // Returns before the error mapping below. The finally block still
                            // recycles the processor.
                            return;
                        }
                        // An unsupported-file status after a PSD or WPF failure rethrows that
                        // earlier exception, so a file no decoder accepts reports the first
                        // decoder's error rather than a LibRaw code.
                        if (lastErrorCode == LibRawErrors.LIBRAW_FILE_UNSUPPORTED && nse != null)
                            throw nse;
                        throw new LibRawException(lastErrorCode);
                    }
                    finally
                    {
                        // Runs on success, early return and exception alike, before the using
                        // block disposes the processor.
                        processor.Recycle();
                    }
                }
            }
        }

        /// <summary>
        /// Normalises awkward frame formats. Low-bit gray becomes Gray8, packed 5/6/10-bit RGB
        /// becomes 24-bit, palettes become 24-bit or Bgra32, and CMYK becomes 24-bit RGB,
        /// colour-managed when a context exists. Formats whose text reads Default or Extended are
        /// handled by their GUID. A null PrefersRgbOrder means RGB order, and any other format
        /// returns the frame itself.
        /// </summary>
        protected BitmapSource FixBadPixelFormats(BitmapFrame frame)
        {
            bool prefersRgbOrder = PrefersRgbOrder == null ? true : PrefersRgbOrder.Value;
            if (frame.Format == PixelFormats.BlackWhite || frame.Format == PixelFormats.Gray2 || frame.Format ==PixelFormats.Gray4)
            {
                return new FormatConvertedBitmap(frame, PixelFormats.Gray8, null, 0);
            }
            else if (frame.Format == PixelFormats.Bgr555 || frame.Format == PixelFormats.Bgr565 || frame.Format == PixelFormats.Bgr101010)
            {
                return new FormatConvertedBitmap(frame, (prefersRgbOrder) ?
                    PixelFormats.Rgb24 : PixelFormats.Bgr24, null, 0);
            }
            else if (frame.Format.IsPalettized())
            {
                // Alpha is decided from the palette entries. A missing palette counts as opaque.
                HaveAlpha = frame.Palette?.HaveAlpha() ?? false;
                return new FormatConvertedBitmap(frame,
                    HaveAlpha ? PixelFormats.Bgra32 :
                    prefersRgbOrder ? PixelFormats.Rgb24 : PixelFormats.Bgr24, null, 0);
            }
            // The context is looked up for the frame's own format and used only by the CMYK and
            // Default/Extended branches.
            var cc = frame.GetColorContext(frame.Format);
            if (frame.Format == PixelFormats.Cmyk32)
            {
                var pixelFormat = prefersRgbOrder ? PixelFormats.Rgb24 : PixelFormats.Bgr24;
                // With a profile, the CMYK pixels are colour-managed into an RGB context. Without
                // one, a plain format conversion is used.
                if (cc != null)
                    return new ColorConvertedBitmap(frame, cc, new ColorContext(pixelFormat), pixelFormat);
                return new FormatConvertedBitmap(frame, pixelFormat, null, 0);
            }
            // The text form of the format picks out formats that are handled by their WIC GUID
            // rather than by a named PixelFormats value.
            string formatStr = frame.Format.ToString();
            if (formatStr.Contains("Default") || formatStr.Contains("Extended"))
            {
                var guidEnum = frame.Format.GuidEnum();
                // 32bpp RGBA is always treated as carrying alpha and goes to Bgra32. Colour
                // management runs only when the context is not sRGB.
                if (guidEnum == PixelFormatExtensions.PixelFormatGuidEnum.WICPixelFormat32bppRGBA)
                {
                    HaveAlpha = true;
                    // Workaround for bug in Format32bppRGBA which is not correctly RGBA for color conversion
                    var pixelFormat = PixelFormats.Bgra32;
                    if (cc != null && !cc.IsSRGB())
                        return new ColorConvertedBitmap(frame, cc, new ColorContext(pixelFormat), pixelFormat);
                    return new FormatConvertedBitmap(frame, pixelFormat, null, 0);
                }
                else if (guidEnum == PixelFormatExtensions.PixelFormatGuidEnum.WICPixelFormat64bppCMYK)
                {
                    // 64bpp CMYK becomes Rgb48 by plain format conversion, and the colour context
                    // is not used.
                    return new FormatConvertedBitmap(frame, PixelFormats.Rgb48, null, 0);
                }
                else
                {
                    var formatStrings = frame.Format.StringMasks();
                    var channels = frame.ChannelCount();
                    var formatChannels = frame.Format.ChannelCount();
                    var bytesPerFormatChannel = frame.Format.BitsPerPixel / channels;
                    // With a profile the target has no alpha channel: 48 or more bits per pixel go
                    // to Rgb48, fewer go to Rgb24 or Bgr24.
                    if (cc != null)
                    {
                        if (frame.Format.BitsPerPixel >= 48)
                        {
                            var pixelFormat = PixelFormats.Rgb48;
                            return new ColorConvertedBitmap(frame, cc, new ColorContext(pixelFormat), pixelFormat);
                        }
                        else
                        {
                            var pixelFormat = prefersRgbOrder ? PixelFormats.Rgb24 : PixelFormats.Bgr24;
                            return new ColorConvertedBitmap(frame, cc, new ColorContext(pixelFormat), pixelFormat);
                        }
                    }
                    else
                    {
                        // Without a profile a four-channel target is used even for opaque sources:
                        // 48 or more bits per pixel go to Rgba64, and fewer go to Bgra32.
                        HaveAlpha = frame.Format.HasAlpha();
                        if (frame.Format.BitsPerPixel >= 48)
                        {
                            return new FormatConvertedBitmap(frame, PixelFormats.Rgba64, null, 0);
                        }
                        else
                        {
                            return new FormatConvertedBitmap(frame, PixelFormats.Bgra32, null, 0);
                        }
                    }
                }
            }
            else
                return frame;
        }

        /// <summary>
        /// The same normalisation for the PSD reader's bitmap, limited to black-and-white, palette
        /// and CMYK inputs. CMYK is format-converted without colour management, and every other
        /// format passes through unchanged.
        /// </summary>
        protected BitmapSource FixBadPixelFormats(PsdRgbImageBitmap frame)
        {
            bool prefersRgbOrder = PrefersRgbOrder == null ? true : PrefersRgbOrder.Value;
            if (frame.Format == PixelFormats.BlackWhite)
            {
                return new FormatConvertedBitmap(frame, PixelFormats.Gray8, null, 0);
            }
            else if (frame.Format.IsPalettized())
            {
                HaveAlpha = frame.Palette?.HaveAlpha() ?? false;
                return new FormatConvertedBitmap(frame,
                    HaveAlpha ? PixelFormats.Bgra32 :
                    prefersRgbOrder ? PixelFormats.Rgb24 : PixelFormats.Bgr24, null, 0);
            }
            else if (frame.Format == PixelFormats.Cmyk32)
            {
                var pixelFormat = prefersRgbOrder ? PixelFormats.Rgb24 : PixelFormats.Bgr24;
                return new FormatConvertedBitmap(frame, pixelFormat, null, 0);
            }
            return frame;
        }

        /// <summary>
        /// Wraps the source in a RotateFlipBitmap for any non-Normal orientation. This matches the
        /// size and DPI swap made when the orientation was read.
        /// </summary>
        protected BitmapSource FixOrientation(BitmapSource source)
        {
            if (_exifOrientation != ExifOrientation.Normal)
            {
                System.Drawing.RotateFlipType flipType = RotateFlipHelper.FromExifOrientation(_exifOrientation);
                return new RotateFlipBitmap(source, flipType);
            }
            return source;
        }

        /// <summary>
        /// With transparency off, an alpha source is blended with the alpha-over operator onto a
        /// solid bitmap of PreferredBackgroundColor. That bitmap has the source's size and format.
        /// Opaque sources and sources with transparency allowed pass through.
        /// </summary>
        protected BitmapSource FixTransparency(BitmapSource source)
        {
            if (source.Format.HasAlpha() && !AllowTransparency)
            {
                source = new AlphaCompBitmap(new ColoredBitmap(source.PixelWidth, source.PixelHeight,
                                PreferredBackgroundColor, source.Format), source, IppiAlphaType.ippAlphaOver);
            }
            return source;
        }

        /// <summary>
        /// Chooses the final pixel format, then performs at most one conversion: a colour-space
        /// conversion into PreferredColorProfile, which also applies the format, or else a plain
        /// format conversion when the formats differ. A converted result is frozen, and an
        /// unchanged source is returned as given.
        /// </summary>
        protected BitmapSource FixFormatAndColorContext(BitmapSource source)
        {
            PixelFormat pixelFormat = source.Format;
            if (PreferredFormat != null)
            {
                // An alpha source whose preferred format lacks alpha is re-requested from
                // TryGetPixelFormat with four channels, alpha, and the preferred depth and byte
                // order. For example, a Bgra32 source with PreferredFormat Bgr24 asks for 4
                // channels, 1 byte, alpha and BGR.
                bool srcHasAlpha = AllowTransparency ? source.Format.HasAlpha() : false;
                pixelFormat = PreferredFormat.Value;
                bool preferredHasAlpha = pixelFormat.HasAlpha();
                if (srcHasAlpha && !preferredHasAlpha)
                {
                    int channels = 4;
                    int bpch = pixelFormat.BytesPerChannel();
                    bool isBgr = pixelFormat.IsBgr();
                    PixelFormatHelper.TryGetPixelFormat(channels, bpch, srcHasAlpha, isBgr, out pixelFormat);
                }
            }
            else
            {
                // Without PreferredFormat, each aspect comes from its own preference or else from
                // the source: channel count, bytes per channel, byte order and alpha.
                int channels = PrefersFourChannels == true ? 4 : source.Format.ChannelCount();
                // PreferredBitDepth wins over Prefers8BitRaw. For example, 16 gives 2 bytes per
                // channel, and Prefers8BitRaw true on its own gives 1.
                int bpch = PreferredBitDepth.HasValue ? PreferredBitDepth.Value / 8 :
                    (Prefers8BitRaw == true ? 1 : source.Format.BytesPerChannel());
                bool isBgr = !PrefersRgbOrder.HasValue ? source.Format.IsBgr() : !PrefersRgbOrder.Value;
                bool hasAlpha = AllowTransparency ? source.Format.HasAlpha() : false;
                // With transparency off, a four-channel target below 4 bytes per channel drops to
                // three channels unless four were requested. For example, an Rgba64 source asks
                // for 3 channels of 2 bytes without alpha.
                if (!AllowTransparency && PrefersFourChannels != true && channels == 4 && bpch < 4)
                
                    channels =  3;
                PixelFormatHelper.TryGetPixelFormat(channels, bpch, hasAlpha, isBgr, out pixelFormat);
            }
            // A preferred profile that differs from the working one triggers the conversion and
            // becomes the new working profile, so ColorProfile afterwards reports the converted
            // space.
            if (PreferredColorProfile != null && PreferredColorProfile != ColorProfile)
            {
                source = new ColorSpaceConvertedBitmap(source, ColorProfile.ICCProfile, PreferredColorProfile.ICCProfile, pixelFormat);
                _colorProfile = PreferredColorProfile;
                source.Freeze();
            }
            else if (source.Format != pixelFormat)
            {
                source = new IppFormatConvertedBitmap(source, pixelFormat);
                source.Freeze();
            }
            return source;
        }

        /// <summary>
        /// PreProcessing can swap the decoded source just before it is stored. When
        /// FormatAndColorConvertion has subscribers, it replaces FixFormatAndColorContext for PSD
        /// and WPF sources.
        /// </summary>
        public event BitmapImagePreProcessingEventHandler PreProcessing;
        public event BitmapImageFormatAndColorConvertionEventHandler FormatAndColorConvertion;

        /// <summary>
        /// Full decode using the same detection as LoadImageInfo. Each branch also builds the pixel
        /// source and stores it in _image, and CreationCompleted is set only if no exception
        /// escapes. The metadata code here duplicates LoadImageInfo, so any change must be made in
        /// both.
        /// </summary>
        private void Initialize()
        {
            // EndInit calls this after clearing IsInInit and setting IsInitAtLeastOnce, so this
            // guard passes on that path.
            EnsureInitialized();
            string extension = Path.GetExtension(FileName);
            _isRaw = FilterHelperEx.IsRawFileType(extension);

            NotSupportedException nse = null;
            if (!_isRaw)
            {
                if (FilterHelperEx.IsPSD(extension) && PsdImage.IsPSD(FileName))
                {
                    PsdImage psdImage = PsdImage.Load(FileName, PsdLoadFlags.None);
                    if (psdImage != null)
                    {
                        _exifOrientation = ExifOrientation.Normal;
                        _originalPixelWidth = _pixelWidth = (int)psdImage.Header.Width;
                        _originalPixelHeight = _pixelHeight = (int)psdImage.Header.Height;
                        _pixelFormat = _finalFormat = psdImage.Header.GetWpfRgbPixelFormat();
                        _originalDpiX = _dpiX = psdImage.ResolutionInfo.HorizontalResolution;
                        _originalDpiY = _dpiY = psdImage.ResolutionInfo.VerticalResolution;
                        _originalColorProfiles = new List<ColorProfile>();
                        if (psdImage.ProfileBytes != null && !psdImage.UntaggedProfile)
                        {
                            ColorProfile profile = new ColorProfile
                            {
                                ProfileBytes = psdImage.ProfileBytes
                            };
                            if (profile.ICCProfile.ColorSpace == System.Colorimetry.ColorSpaceSignature.rgbData)
                            {
                                _originalColorProfiles.Add(profile);
                            }
                            else
                            {
                                _originalColorProfiles.Add(ColorProfileSource.sRGB);
                                _originalColorProfiles.Add(profile);
                            }
                            _colorProfile = _originalColorProfiles[0];
                        }
                        else
                        {
                            _originalColorProfiles.Add(ColorProfileSource.sRGB);
                            _colorProfile = _originalColorProfiles[0];
                        }
                        // Prefers8BitRaw true passes false to GetImage. Null or false pass true.
                        PsdRgbImageBitmap PsdBitMap = psdImage.GetImage(!Prefers8BitRaw.HasValue || !Prefers8BitRaw.Value);
                        // Fix bad pixel formats
                        BitmapSource source = FixBadPixelFormats(PsdBitMap);
                        // Transparency
                        source = FixTransparency(source);
                        // Whatever Source the handler leaves is used as is. A handler that does
                        // not replace it skips format and profile conversion entirely.
                        BitmapImageFormatAndColorConvertionEventHandler formatAndColorConvertion = FormatAndColorConvertion; //volatile read
                        if (formatAndColorConvertion != null)
                        {
                            BitmapImageFormatAndColorConvertionEventArgs e = new BitmapImageFormatAndColorConvertionEventArgs(source);
                            formatAndColorConvertion(this, e);
                            source = e.Source;
                        }
                        else
                        {
                            // Fix format and color context
                            source = FixFormatAndColorContext(source);
                        }
                        // PreProcessing
                        BitmapImagePreProcessingEventArgs processingArgs = new BitmapImagePreProcessingEventArgs(source);
                        // Handlers may replace processingArgs.Source, and whatever it holds
                        // afterwards is what gets stored.
                        PreProcessing?.Invoke(this, processingArgs);
                        source = processingArgs.Source;

                        // Read progress is reported complete only after all conversions.
                        // Preprocess progress then goes from 0 to 1 around the copy into IppImage,
                        // and this path never reports a read start.
                        ProgressChanged?.Invoke(this, new BitmapImageProgressChangedEventArgs(
                            BitmapImageProgressStatus.PROGRESS_READ, 1.0));
                        ProgressChanged?.Invoke(this, new BitmapImageProgressChangedEventArgs(
                            BitmapImageProgressStatus.PROGRESS_PREPROCESS, 0.0));
                        // The IppImage takes the full bounds of the final source. _pixelFormat
                        // then follows that source, while the size fields keep the header values.
                        _image = new IppImage(source, source.Bounds(), AlignmentEnum.AnyAlignment);
                        ProgressChanged?.Invoke(this, new BitmapImageProgressChangedEventArgs(
                            BitmapImageProgressStatus.PROGRESS_PREPROCESS, 1.0));
                        _pixelFormat = source.Format;
                    }
                    else
                        nse = new NotSupportedException("Error loading PSD file");
                }
                else
                {
                    using (FileStream fileStream = new FileStream(FileName, FileMode.Open, FileAccess.Read))
                    {
                        BitmapDecoder decoder = null;

                        try
                        {
                            decoder = BitmapDecoder.Create(fileStream, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
                            if (decoder.CodecInfo != null && decoder.CodecInfo.FriendlyName != "Microsoft Camera Raw Decoder" && decoder.Frames.Count > 0)
                            {

                                BitmapSource source;

                                // We have a stream with an image
                                ProgressChanged?.Invoke(this, new BitmapImageProgressChangedEventArgs(BitmapImageProgressStatus.PROGRESS_READ, 0.0));

                                // Only the first frame is used, so multi-frame files load their
                                // first page.
                                BitmapFrame frame = decoder.Frames[0];
                                _originalPixelWidth = frame.PixelWidth;
                                _originalPixelHeight = frame.PixelHeight;

                                
                                // Get Info
                                _finalFormat = frame.Format;
                                _originalDpiX = frame.DpiX;
                                _originalDpiY = frame.DpiY;
                                var colorContexts = frame.GetColorContexts();
                                _originalColorProfiles = colorContexts?.Count > 0
                                ? colorContexts.Select(cc => new ColorProfile { ProfileBytes = cc.GetProfileBytes() }).ToList()
                                : new List<ColorProfile>(new[] { ColorProfileSource.sRGB });
                                _colorProfile = _originalColorProfiles.FirstOrDefault(c => c.ICCProfile.ColorSpace == System.Colorimetry.ColorSpaceSignature.rgbData);
                                if (_colorProfile == null)
                                {
                                    _originalColorProfiles.Add(ColorProfileSource.sRGB);
                                    _colorProfile = _originalColorProfiles.Last();
                                }
                                _pixelWidth = frame.PixelWidth;
                                _pixelHeight = frame.PixelHeight;
                                _dpiX = frame.DpiX;
                                _dpiY = frame.DpiY;
                                _exifOrientation = frame.GetOrientation();
                                if (_exifOrientation != ExifOrientation.Normal)
                                {
                                    Orientation = ExifOrientation.Normal;
                                    if (RotateFlipHelper.IsTurned(RotateFlipHelper.FromExifOrientation(_exifOrientation)))
                                    {
                                        int t = _pixelWidth;
                                        _pixelWidth = _pixelHeight;
                                        _pixelHeight = t;
                                        double d = _dpiX;
                                        _dpiX = _dpiY;
                                        _dpiY = d;
                                    }
                                }

                                // Formats are normalised before rotation, and transparency is
                                // flattened after it, so the background bitmap is built with the
                                // rotated width and height.
                                source = FixBadPixelFormats(frame);
                                source = FixOrientation(source);

                                // Transparency
                                source = FixTransparency(source);
                                BitmapImageFormatAndColorConvertionEventHandler formatAndColorConvertion = FormatAndColorConvertion; //volatile read
                                if (formatAndColorConvertion != null)
                                {
                                    BitmapImageFormatAndColorConvertionEventArgs e = new BitmapImageFormatAndColorConvertionEventArgs(source);
                                    formatAndColorConvertion(this, e);
                                    source = e.Source;
                                }
                                else
                                {
                                    // Fix format and color context
                                    source = FixFormatAndColorContext(source);

                                }

                                // PreProcessing
                                BitmapImagePreProcessingEventArgs processingArgs = new BitmapImagePreProcessingEventArgs(source);
                                PreProcessing?.Invoke(this, processingArgs);
                                source = processingArgs.Source;

                                ProgressChanged?.Invoke(this, new BitmapImageProgressChangedEventArgs(
                                    BitmapImageProgressStatus.PROGRESS_READ, 1.0));
                                ProgressChanged?.Invoke(this, new BitmapImageProgressChangedEventArgs(
                                    BitmapImageProgressStatus.PROGRESS_PREPROCESS, 0.0));
                                _image = new IppImage(source, source.Bounds(), AlignmentEnum.AnyAlignment);
                                ProgressChanged?.Invoke(this, new BitmapImageProgressChangedEventArgs(
                                    BitmapImageProgressStatus.PROGRESS_PREPROCESS, 1.0));
                                // Size fields keep the swapped frame dimensions set above, while
                                // the format follows the converted source.
                                _pixelFormat = source.Format;
                            }
                            else
                            {

                                // Same hand-off to LibRaw as in LoadImageInfo.
                                _isRaw = true;
                            }
                        }
                        catch (NotSupportedException exc)
                        {
                            nse = exc;
                        }
                    }
                }
            }
            if (_isRaw || nse != null)
            {
                using (RawProcessor processor = new RawProcessor())
                {
                    _progressDelegate = OnProgressChanged; // Prevent GC on the callback
                    // Registered before OpenFile, so every processor call made below can report
                    // through OnProgressChanged.
                    processor.SetProgressCallback(_progressDelegate);
                    try
                    {
                        if (Prefers8BitRaw.HasValue && Prefers8BitRaw.Value)
                        {
                            processor.BitDepth = 8;
                        }
                        LibRawErrors lastErrorCode = processor.OpenFile(FileName);
                        if (PreferredColorProfile != null)
                        {
                            if (PreferredColorProfile == ColorProfileSource.sRGB)
                                processor.OutputColorSpace = global::SolneVo.Imaging.LibRawOutputColorSpace.sRGB;
                            else if (PreferredColorProfile == ColorProfileSource.AdobeRGB)
                                processor.OutputColorSpace = global::SolneVo.Imaging.LibRawOutputColorSpace.AdobeRGB;
                            else if (PreferredColorProfile == ColorProfileSource.ProPhoto)
                                processor.OutputColorSpace = global::SolneVo.Imaging.LibRawOutputColorSpace.LibRawOutputColorSpace_ProPhotoRGB;
                            else
                                processor.OutputColorSpace = processor.BitDepth == 8 ? global::SolneVo.Imaging.LibRawOutputColorSpace.sRGB : global::SolneVo.Imaging.LibRawOutputColorSpace.AdobeRGB;
                        }
                        // Each LibRaw step runs only when the previous one succeeded. A failing
                        // code from Unpack or DCRawProcess is thrown after this chain.
                        if (lastErrorCode == LibRawErrors.LIBRAW_SUCCESS)
                        {

                            lastErrorCode = processor.Unpack();
                            // LoadRaw
                            if (lastErrorCode == LibRawErrors.LIBRAW_SUCCESS)
                            {

                                lastErrorCode = processor.DCRawProcess();
                                // DCRaw_Process
                                if (lastErrorCode == LibRawErrors.LIBRAW_SUCCESS)
                                {

                                    int pixelWidth, pixelHeight, colors, bitDepth;
                                    processor.GetMemImageFormat(out pixelWidth, out pixelHeight, out colors, out bitDepth);
                                    if (colors == 1)
                                    {
                                        _pixelFormat = bitDepth == 8 ? PixelFormats.Gray8 : PixelFormats.Gray16;
                                    }
                                    else if (colors == 3)
                                    {
                                        _pixelFormat = bitDepth == 8 ? PixelFormats.Rgb24 : PixelFormats.Rgb48;
                                    }
                                    else if (colors == 4)
                                    {
                                        _pixelFormat = bitDepth == 8 ? PixelFormats.Bgra32 : PixelFormats.Rgba64;
                                    }
                                    _originalColorProfiles = new List<ColorProfile>();
                                    if (processor.OutputColorSpace == global::SolneVo.Imaging.LibRawOutputColorSpace.sRGB)
                                    {
                                        _originalColorProfiles.Add(ColorProfileSource.sRGB);
                                    }
                                    else if (processor.OutputColorSpace == global::SolneVo.Imaging.LibRawOutputColorSpace.AdobeRGB)
                                    {
                                        _originalColorProfiles.Add(ColorProfileSource.AdobeRGB);
                                    }
                                    else if (processor.OutputColorSpace == global::SolneVo.Imaging.LibRawOutputColorSpace.LibRawOutputColorSpace_ProPhotoRGB)
                                    {
                                        _originalColorProfiles.Add(ColorProfileSource.ProPhoto);
                                    }
                                    else
                                        throw new NotImplementedException();
                                    _colorProfile = _originalColorProfiles[0];
                                    _isRaw = true;
                                    _originalPixelWidth = _pixelWidth = pixelWidth;
                                    _originalPixelHeight = _pixelHeight = pixelHeight;
                                    _finalFormat = PixelFormats.Default;
                                    _dpiX = 240.0;
                                    _dpiY = 240.0;
                                    // When _pixelFormat is not RGB according to IsRGB, LibRaw's
                                    // BGR conversion is disabled, and the negated flag is passed
                                    // to the IppImage constructor.
                                    bool disableBgrConversion = !_pixelFormat.IsRGB();
                                    ProgressChanged?.Invoke(this, new BitmapImageProgressChangedEventArgs(
                                        BitmapImageProgressStatus.PROGRESS_PREPROCESS, 0.0));
                                    // The buffer is allocated at the size and format LibRaw
                                    // reported, and CopyMemImage then fills it through Buffer and
                                    // Stride.
                                    _image = new IppImage(_pixelWidth, _pixelHeight, IPP.GetIppFormat(_pixelFormat), new System.Windows.Int32Thickness(), !disableBgrConversion, "1");
                                    ProgressChanged?.Invoke(this, new BitmapImageProgressChangedEventArgs(
                                        BitmapImageProgressStatus.PROGRESS_PREPROCESS, 1.0));

                                    // The copy status is kept and checked only after PreProcessing
                                    // has run.
                                    lastErrorCode = processor.CopyMemImage(_image.Buffer, _image.Stride, disableBgrConversion);
                                    // Handlers get a bitmap view over _image. Returning any other
                                    // kind of source builds a new IppImage from it, disposes the
                                    // old one, and refreshes the size and format fields.
                                    BitmapImagePreProcessingEventArgs processingArgs = new BitmapImagePreProcessingEventArgs(new IppImageBitmap(this._image));
                                    PreProcessing?.Invoke(this, processingArgs);
                                    if (!(processingArgs.Source is IppImageBitmap))
                                    {
                                        IppImage image = new IppImage(processingArgs.Source, processingArgs.Source.Bounds(), AlignmentEnum.AnyAlignment);
                                        this._image.Dispose();
                                        this._image = image;
                                        _pixelWidth = this._image.Width;
                                        _pixelHeight = this._image.Height;
                                        _pixelFormat = IPP.GetPixelFormat(this._image.Format, false);
                                    }
                                    // A failed copy disposes whichever image is current, writes
                                    // the status to the console and throws.
                                    if (lastErrorCode != LibRawErrors.LIBRAW_SUCCESS)
                                    {
                                        _image.Dispose();
                                        Console.WriteLine($"BitmapImageEx.LoadFailed => {lastErrorCode}");
                                        throw new LibRawException(lastErrorCode);
                                    }
                                }
                            }
                            // Throws for an Unpack or DCRawProcess failure that skipped the block
                            // above.
                            if (lastErrorCode != LibRawErrors.LIBRAW_SUCCESS)
                                throw new LibRawException(lastErrorCode);
                        }
                        else
                        {
                            // Same rethrow rule as in LoadImageInfo: an earlier PSD or WPF failure
                            // wins over LibRaw's unsupported status.
                            if (lastErrorCode == LibRawErrors.LIBRAW_FILE_UNSUPPORTED && nse != null)
                                throw nse;
                            throw new LibRawException(lastErrorCode);
                        }
                    }
                    finally
                    {
                        processor.Recycle();
                        // Cleared only after Recycle, so the delegate outlives every processor
                        // call made in this method.
                        _progressDelegate = null;
                    }
                }
            }

            // Reached after a PSD, WPF or LibRaw success. It is also reached when a null PSD load
            // was followed by a successful LibRaw decode.
            CreationCompleted = true;
        }

        private void VerifyAccess()
        {
            if (!IsInInit)
                throw new InvalidOperationException("Image_SetPropertyOutsideBeginEndInit".Get());
        }

        /// <summary>
        /// Guard used by the property getters and Initialize. It throws while between BeginInit and
        /// EndInit, and before the first EndInit, with messages passed through Get().
        /// </summary>
        private void EnsureInitialized()
        {
            if (IsInInit)
                throw new InvalidOperationException("Image_InitializationIncomplete".Get());
            if (!IsInitAtLeastOnce)
                throw new InvalidOperationException("Image_NotInitialized".Get());
        }
    }
}
