/*
 * Owns one native LibRaw handle from construction until Dispose or the finalizer closes it. The
 * constructor sets up 16-bit sRGB output. Decoding runs through OpenFile, Unpack and DCRawProcess,
 * whose integer results are cast to LibRawErrors rather than thrown. GetMemImageFormat then gives
 * the size of the processed image, and CopyMemImage copies it out. Metadata properties read the
 * native structures in place through pointers on every access, so they always show the file the
 * handle holds at that moment. An optional managed progress delegate is bridged to the native
 * callback.
 */
using System;
using System.Runtime.InteropServices;

namespace SolneVo.Imaging
{
    /// <summary>
    /// Decodes camera RAW files through LibRaw's public C API (libraw_*), one libraw_data_t per
    /// instance. The structure layouts read below are those of LibRaw 0.21.
    /// </summary>
    public sealed unsafe class RawProcessor : IDisposable
    {
        /// <summary>
        /// Resolved by DllImport probing, so the platform's usual library prefix and extension are
        /// added.
        /// </summary>
        private const string LibRawDll = "libraw";

        /// <summary>
        /// Set to zero once closed; Dispose uses that to skip a second close.
        /// </summary>
        private IntPtr _handle;
        /// <summary>
        /// Cached together with the colour space so the getters need not query native code; the
        /// constructor pushes both defaults to the handle.
        /// </summary>
        private int _bitDepth = 16;
        private LibRawOutputColorSpace _outputColorSpace = LibRawOutputColorSpace.sRGB;
        private ProgressDelegate _progress;
        /// <summary>
        /// Keeps the delegate that was handed to native code reachable; without this reference the
        /// garbage collector could reclaim it while LibRaw still holds its function pointer.
        /// </summary>
        private NativeProgressCallback _nativeProgress;

        public RawProcessor()
        {
            // Flags of zero request the default setup; a zero handle is the only failure sign, and
            // it is reported as insufficient memory.
            _handle = libraw_init(0);
            if (_handle == IntPtr.Zero)
                throw new LibRawException(LibRawErrors.LIBRAW_UNSUFFICIENT_MEMORY);
            // Pushes the cached defaults so the native options agree with what the getters return.
            libraw_set_output_bps(_handle, _bitDepth);
            libraw_set_output_color(_handle, (int)_outputColorSpace);
        }

        ~RawProcessor()
        {
            // The same release of the native handle runs here if Dispose was never called.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // The handle is already closed, so the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (_handle != IntPtr.Zero)
            {
                // Closing and then zeroing the handle makes repeated Dispose calls harmless.
                libraw_close(_handle);
                _handle = IntPtr.Zero;
            }
        }

        /// <summary>Output bits per channel (8 or 16).</summary>
        public int BitDepth
        {
            get => _bitDepth;
            set
            {
                _bitDepth = value;
                // Any value is cached and forwarded unchanged to the native option.
                libraw_set_output_bps(_handle, value);
            }
        }

        public LibRawOutputColorSpace OutputColorSpace
        {
            get => _outputColorSpace;
            set
            {
                _outputColorSpace = value;
                // The enum's integer is the native output colour code; for example AdobeRGB passes
                // 2.
                libraw_set_output_color(_handle, (int)value);
            }
        }

        public void SetProgressCallback(ProgressDelegate callback)
        {
            _progress = callback;
            // A null callback unregisters the native handler by passing null; otherwise the bound
            // method is stored in the field before registration so that it stays alive.
            _nativeProgress = callback == null ? null : OnNativeProgress;
            libraw_set_progress_handler(_handle, _nativeProgress, IntPtr.Zero);
        }

        private int OnNativeProgress(IntPtr data, int stage, int iteration, int expected)
        {
            // Returns 0 (continue) when no delegate is set; the native user-data pointer is
            // ignored.
            return _progress?.Invoke(stage, iteration, expected) ?? 0;
        }

        /// <summary>
        /// Like Unpack and DCRawProcess, this returns the native code unchanged; nothing here
        /// throws, so the caller checks for LIBRAW_SUCCESS.
        /// </summary>
        public LibRawErrors OpenFile(string fileName) => (LibRawErrors)libraw_open_file(_handle, fileName);

        public LibRawErrors Unpack() => (LibRawErrors)libraw_unpack(_handle);

        public LibRawErrors DCRawProcess() => (LibRawErrors)libraw_dcraw_process(_handle);

        /// <summary>
        /// Drops the data of the current file while keeping the handle for the next OpenFile.
        /// </summary>
        public void Recycle() => libraw_recycle(_handle);

        public void GetMemImageFormat(out int width, out int height, out int colors, out int bitDepth)
        {
            // Call after processing to size the destination of CopyMemImage: a row needs width ×
            // colors × bitDepth / 8 bytes, for example 6000 × 3 × 16 / 8 = 36000.
            libraw_get_mem_image_format(_handle, out width, out height, out colors, out bitDepth);
        }

        /// <summary>Copies the processed image into <paramref name="buffer"/>; bgr swaps R and B.</summary>
        public LibRawErrors CopyMemImage(IntPtr buffer, int stride, bool bgr)
            => (LibRawErrors)libraw_copy_mem_image(_handle, buffer, stride, bgr ? 1 : 0);

        /// <summary>
        /// Falls back to the enum name when the native text converts to null.
        /// </summary>
        public static string GetErrorMessage(LibRawErrors errorCode)
            => Marshal.PtrToStringAnsi(libraw_strerror((int)errorCode)) ?? errorCode.ToString();

        #region Metadata

        /// <summary>
        /// Reads the sizes block one pointer past the start of the handle, so this offset must
        /// match the native structure exactly; a shift misreads every size property.
        /// </summary>
        private ImageSizes* Sizes => (ImageSizes*)(_handle + IntPtr.Size);
        /// <summary>
        /// Each access calls the native getter again rather than caching the pointer.
        /// </summary>
        private IParams* IParamsPtr => (IParams*)libraw_get_iparams(_handle);
        private ImgOther* Other => (ImgOther*)libraw_get_imgother(_handle);
        private LensInfo* Lens => (LensInfo*)libraw_get_lensinfo(_handle);

        /// <summary>
        /// Fixed 64-byte fields are read up to the first zero byte, or across the full length if
        /// there is none.
        /// </summary>
        public string Make => Str(IParamsPtr->make, 64);
        public string Model => Str(IParamsPtr->model, 64);
        /// <summary>
        /// Cast without a range check; an index outside LibRawCameraMakers yields an unnamed value.
        /// </summary>
        public LibRawCameraMakers CameraMaker => (LibRawCameraMakers)IParamsPtr->maker_index;
        /// <summary>
        /// Null when there is no XMP pointer or its length is zero; otherwise exactly xmplen bytes
        /// are converted, without relying on a terminator.
        /// </summary>
        public string XMPData => IParamsPtr->xmpdata == IntPtr.Zero || IParamsPtr->xmplen == 0 ? null : Marshal.PtrToStringAnsi(IParamsPtr->xmpdata, (int)IParamsPtr->xmplen);

        public string Artist => Str(Other->artist, 64);
        public float ISOSpeed => Other->iso_speed;
        public float ShutterSpeed => Other->shutter;
        public float Aperture => Other->aperture;
        public float FocalLength => Other->focal_len;
        /// <summary>
        /// Returned as the raw 64-bit native value; no date conversion happens here.
        /// </summary>
        public long Timestamp => Other->timestamp;

        public string LensMake => Str(Lens->LensMake, 128);
        public string LensModel => Str(Lens->Lens, 128);
        public int FocalLengthIn35mmFormat => Lens->FocalLengthIn35mmFormat;
        public ulong LensID => Lens->makernotes.LensID;
        /// <summary>
        /// Format and mount fields are 16-bit native values cast to the shared enums.
        /// </summary>
        public LibRawCameraFormats LensMnLensFormat => (LibRawCameraFormats)Lens->makernotes.LensFormat;
        public LibRawCameraMounts LensMnLensMount => (LibRawCameraMounts)Lens->makernotes.LensMount;
        public LibRawCameraFormats LensMnCameraFormat => (LibRawCameraFormats)Lens->makernotes.CameraFormat;
        public LibRawCameraMounts LensMnCameraMount => (LibRawCameraMounts)Lens->makernotes.CameraMount;

        /// <summary>
        /// Unsigned 16-bit native fields widened to int.
        /// </summary>
        public int Width => Sizes->width;
        public int Height => Sizes->height;
        public int RawWidth => Sizes->raw_width;
        public int RawHeight => Sizes->raw_height;
        public int RawTopMargin => Sizes->top_margin;
        public int RawLeftMargin => Sizes->left_margin;

        /// <summary>Bits per raw sample, from the largest value the sensor data can take.</summary>
        public int RawBps
        {
            get
            {
                // The largest sample value in the file; its bit length is the result.
                int maximum = libraw_get_color_maximum(_handle);
                int bits = 0;
                // Counts right shifts until the value is zero: 16383 gives 14, 4095 gives 12, and
                // a maximum of zero or less gives 0.
                while (maximum > 0)
                {
                    bits++;
                    maximum >>= 1;
                }
                return bits;
            }
        }

        /// <summary>
        /// Stops at length even without a zero byte, then decodes the bytes found as UTF-8.
        /// </summary>
        private static string Str(byte* text, int length)
        {
            int n = 0;
            while (n < length && text[n] != 0)
                n++;
            return System.Text.Encoding.UTF8.GetString(text, n);
        }

        /// <summary>
        /// These structs mirror the native layouts field by field in sequential order; adding,
        /// removing or resizing a field shifts every later offset and corrupts the reads that
        /// follow it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct ImageSizes
        {
            /// <summary>
            /// Only the leading fields are declared; the struct is only read through a pointer, so
            /// trailing native fields can be left out.
            /// </summary>
            public ushort raw_height, raw_width, height, width, top_margin, left_margin;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct IParams
        {
            /// <summary>
            /// Takes up the leading bytes so that make starts at its native offset.
            /// </summary>
            public fixed byte guard[4];
            public fixed byte make[64];
            public fixed byte model[64];
            public fixed byte software[64];
            public fixed byte normalized_make[64];
            public fixed byte normalized_model[64];
            public uint maker_index;
            public uint raw_count;
            public uint dng_version;
            public uint is_foveon;
            public int colors;
            public uint filters;
            public fixed byte xtrans[36];
            public fixed byte xtrans_abs[36];
            public fixed byte cdesc[5];
            /// <summary>
            /// Read by XMPData; every field before it exists only to put these two at the right
            /// offsets.
            /// </summary>
            public uint xmplen;
            public IntPtr xmpdata;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct ImgOther
        {
            public float iso_speed;
            public float shutter;
            public float aperture;
            public float focal_len;
            /// <summary>
            /// A 64-bit field, so the members after it line up with native code.
            /// </summary>
            public long timestamp;
            public uint shot_order;
            public fixed uint gpsdata[32];
            /// <summary>
            /// The GPS blocks and description are never read; they only place artist at its offset.
            /// </summary>
            public GpsInfo parsed_gps;
            public fixed byte desc[512];
            public fixed byte artist[64];
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct GpsInfo
        {
            public fixed float coordinates[10];
            public fixed byte refs[5];
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MakernotesLens
        {
            public ulong LensID;
            public fixed byte Lens[128];
            public ushort LensFormat;
            public ushort LensMount;
            public ulong CamID;
            public ushort CameraFormat;
            public ushort CameraMount;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct LensInfo
        {
            public float MinFocal, MaxFocal, MaxAp4MinFocal, MaxAp4MaxFocal, EXIF_MaxAp;
            public fixed byte LensMake[128];
            public fixed byte Lens[128];
            public fixed byte LensSerial[128];
            public fixed byte InternalLensSerial[128];
            /// <summary>
            /// Read by FocalLengthIn35mmFormat; the Nikon and DNG fields after it only position
            /// makernotes.
            /// </summary>
            public ushort FocalLengthIn35mmFormat;
            public float nikon_EffectiveMaxAp;
            public byte nikon_LensIDNumber, nikon_LensFStops, nikon_MCUVersion, nikon_LensType;
            public float dng_MinFocal, dng_MaxFocal, dng_MaxAp4MinFocal, dng_MaxAp4MaxFocal;
            public MakernotesLens makernotes;
        }

        #endregion

        #region LibRaw C API

        /// <summary>
        /// Cdecl matches the native callback's calling convention; the signature is the one passed
        /// to libraw_set_progress_handler.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeProgressCallback(IntPtr data, int stage, int iteration, int expected);

        [DllImport(LibRawDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr libraw_init(uint flags);

        [DllImport(LibRawDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern void libraw_close(IntPtr lr);

        /// <summary>
        /// BestFitMapping off stops characters outside the ANSI code page from being turned into
        /// lookalike characters.
        /// </summary>
        [DllImport(LibRawDll, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false)]
        private static extern int libraw_open_file(IntPtr lr, string fileName);

        [DllImport(LibRawDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int libraw_unpack(IntPtr lr);

        [DllImport(LibRawDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int libraw_dcraw_process(IntPtr lr);

        [DllImport(LibRawDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern void libraw_recycle(IntPtr lr);

        [DllImport(LibRawDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr libraw_strerror(int errorCode);

        [DllImport(LibRawDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern void libraw_set_progress_handler(IntPtr lr, NativeProgressCallback callback, IntPtr data);

        [DllImport(LibRawDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern void libraw_set_output_bps(IntPtr lr, int value);

        [DllImport(LibRawDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern void libraw_set_output_color(IntPtr lr, int value);

        [DllImport(LibRawDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern void libraw_get_mem_image_format(IntPtr lr, out int width, out int height, out int colors, out int bps);

        /// <summary>
        /// bgr is passed as an int flag, where 1 requests swapped channel order.
        /// </summary>
        [DllImport(LibRawDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int libraw_copy_mem_image(IntPtr lr, IntPtr scan0, int stride, int bgr);

        [DllImport(LibRawDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int libraw_get_color_maximum(IntPtr lr);

        [DllImport(LibRawDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr libraw_get_iparams(IntPtr lr);

        [DllImport(LibRawDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr libraw_get_imgother(IntPtr lr);

        [DllImport(LibRawDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr libraw_get_lensinfo(IntPtr lr);

        #endregion
    }
}
