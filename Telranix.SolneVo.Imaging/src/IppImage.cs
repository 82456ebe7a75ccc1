using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Linq;
using Microsoft.Win32.SafeHandles;

using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.Imaging.Helpers;
using Telranix.SolneVo.Imaging.Memory;

namespace Telranix.SolneVo.Imaging
{
    public partial class IppImage : SafeHandleZeroOrMinusOneIsInvalid
    {
        [Flags]
        private enum ChangeChannelsType
        {
            None = 0,
            Datatype = 1,
            Order = 2,
            Border = 4,
            NotCompatible = 8
        }

        private static long totalAllocatedBytes;
        private static int instanceCount;
        private int startOffset;
        private int alignment;
        private bool allocatedWithIpp;
        private IppImageMemoryPressure memoryPressure;
        private bool isReadOnly;
        private nint buffer;

        #region Constructor
        private const int DefaultAlignment = 64;

        /// <summary>
        /// Allocates a zeroed image of the given size and format with the border kept in memory
        /// around it. Rows are padded so every row starts on a 64-byte boundary.
        /// </summary>
        public IppImage(int width, int height, IppFormat format, Int32Thickness border = default(Int32Thickness), bool isRGB = true, string tag = "1")
            : base(true)
        {
            Allocate(width, height, format, border, DefaultAlignment);
            IsRGB = isRGB;
        }

        /// <summary>
        /// Wraps memory owned by someone else; buffer points at pixel (0, 0) and border tells how
        /// much of that memory lies around it. A read-only image never frees the memory.
        /// </summary>
        public IppImage(int width, int height, IppFormat format, nint buffer, int stride, Int32Thickness border = default(Int32Thickness), bool readOnly = true)
            : base(readOnly == false)
        {
            Width = width;
            Height = height;
            Format = format;
            BytesPerPixel = IPP.GetBytesPerPixel(format);
            Stride = stride;
            BorderInMem = border;
            startOffset = border.Top * stride + border.Left * BytesPerPixel;
            BufferSize = stride * (height + border.Top + border.Bottom);
            alignment = 1;
            isReadOnly = readOnly;
            this.buffer = buffer;
            SetHandle(buffer - startOffset);
        }

        public IppImage(BitmapSource source, Int32Rect sourceRect)
            : this(source, sourceRect, default(Int32Thickness), DefaultAlignment)
        {
        }

        public IppImage(BitmapSource source, Int32Rect sourceRect, int border)
            : this(source, sourceRect, new Int32Thickness(border), DefaultAlignment)
        {
        }

        public IppImage(BitmapSource source, Int32Rect sourceRect, Int32Thickness border)
            : this(source, sourceRect, border, DefaultAlignment)
        {
        }

        /// <summary>
        /// Copies the source pixels without padding the rows beyond the requested alignment.
        /// </summary>
        public IppImage(BitmapSource source, Int32Rect sourceRect, AlignmentEnum alignment)
            : this(source, sourceRect, default(Int32Thickness), (int)alignment)
        {
        }

        /// <summary>
        /// Copies sourceRect of the source in the source's own format, together with as much of
        /// the requested border as the source holds around the rectangle. Formats with no native
        /// layout are read as Bgra32.
        /// </summary>
        private IppImage(BitmapSource source, Int32Rect sourceRect, Int32Thickness border, int alignment)
            : base(true)
        {
            var format = IPP.GetIppFormat(source.Format);
            if (format == IppFormat.IppFormat_Invalid)
            {
                source = new FormatConvertedBitmap(source, PixelFormats.Bgra32, null, 0);
                format = IppFormat.ippFormat_8u_AC4;
            }
            border = ComputeBorder(new Int32Size(source.PixelWidth, source.PixelHeight), sourceRect, border);
            Allocate(sourceRect.Width, sourceRect.Height, format, border, alignment);
            IsRGB = source.Format.GetIppChannelOrder() == IppChannelOrder.RGB;
            var origin = this[-border.Left, -border.Top];
            source.CopyPixels(sourceRect.Inflate(border), origin, BufferSize - (int)(origin - handle), Stride);
        }

        /// <summary>
        /// Copies sourceRect of the source and converts it to format, swapping the channels when
        /// the source order differs from isRGB.
        /// </summary>
        public IppImage(BitmapSource source, Int32Rect sourceRect, Int32Thickness border, IppFormat format, bool isRGB)
            : base(true)
        {
            using (var tmp = new IppImage(source, sourceRect, border))
            {
                var b = tmp.BorderInMem;
                Allocate(sourceRect.Width, sourceRect.Height, format, b, DefaultAlignment);
                IsRGB = isRGB;
                IPP.Convert(tmp[-b.Left, -b.Top], tmp.Stride, tmp.Format, this[-b.Left, -b.Top], Stride, format, tmp.BoundsWithBorder.OffsetTo(0, 0), tmp.IsRGB != isRGB);
            }
        }

        private void Allocate(int width, int height, IppFormat format, Int32Thickness border, int rowAlignment)
        {
            Width = width;
            Height = height;
            Format = format;
            BorderInMem = border;
            BytesPerPixel = IPP.GetBytesPerPixel(format);
            alignment = System.Math.Max(1, rowAlignment);
            var lineSize = (width + border.Left + border.Right) * BytesPerPixel;
            Stride = (lineSize + alignment - 1) / alignment * alignment;
            BufferSize = Stride * (height + border.Top + border.Bottom) + alignment - 1;

            var memory = Marshal.AllocHGlobal(BufferSize);
            SetHandle(memory);
            MemoryUtil.ZeroMemory(memory, BufferSize);
            allocatedWithIpp = false;
            var aligned = (memory + (alignment - 1)) / alignment * alignment;
            startOffset = (int)(aligned - memory) + border.Top * Stride + border.Left * BytesPerPixel;
            buffer = memory + startOffset;

            instanceCount++;
            totalAllocatedBytes += BufferSize;
            memoryPressure = new IppImageMemoryPressure(BufferSize);
            memoryPressure.AddRef();
        }

        public IppChannelOrder ChannelOrder => IsRGB ? IppChannelOrder.RGB : IppChannelOrder.BGR;

        public static IppImage Create(IppImage source, Int32Rect sourceRect = default(Int32Rect), Int32Thickness requestedBorder = default(Int32Thickness), IppFormat requestedFormat = IppFormat.IppFormat_Invalid, IppChannelOrder requestedOrder = IppChannelOrder.Default, bool? copyPixels = null, IppiBorderType borderType = IppiBorderType.ippBorderDefault, object borderValue = null)
        {
            if (sourceRect == default(Int32Rect) || sourceRect == Int32Rect.Empty)
                sourceRect = source.Bounds;

            var srcFormat = source.Format;
            var srcOrder = source.ChannelOrder;
            // The border available around sourceRect is the source's own border plus the image
            // pixels lying outside the rectangle on each side. For example, a source border of 2
            // with sourceRect.X = 10 gives 12 usable columns on the left. Min then caps each side
            // at what the caller asked for.
            var maxRequestedBorder = new Int32Thickness(source.BorderInMem.Left + sourceRect.X, source.BorderInMem.Top + sourceRect.Y, source.BorderInMem.Right + (source.Width - sourceRect.Right()) , source.BorderInMem.Bottom + (source.Height - sourceRect.Bottom()));
            maxRequestedBorder = maxRequestedBorder.Min(requestedBorder);
            var changing = ChangeChannelsType.None;

            if (requestedFormat == IppFormat.IppFormat_Invalid)
                requestedFormat = srcFormat;
            else if (requestedFormat != srcFormat)
                changing |= ChangeChannelsType.Datatype;

            if (requestedOrder == IppChannelOrder.Default)
                requestedOrder = srcOrder;
            else if (requestedOrder != srcOrder && IPP.GetChannelCount(requestedFormat) > 1)
                changing |= ChangeChannelsType.Order;

            // A Border change is flagged only when the request exceeds what memory already holds
            // and the caller named a border type to synthesise the missing pixels. Otherwise the
            // request shrinks to the available border, so ippBorderDefault never triggers border
            // filling.
            if (requestedBorder.GreaterThanAny(maxRequestedBorder) && borderType != IppiBorderType.ippBorderDefault)
                changing |= ChangeChannelsType.Border;
            else
                requestedBorder = maxRequestedBorder;

            // tmp is a view onto the source pixels at sourceRect, using the source stride and the
            // border computed above. No pixels are copied at this point.
            var tmp = new IppImage(sourceRect.Width, sourceRect.Height, srcFormat, source[sourceRect.X, sourceRect.Y], source.Stride, maxRequestedBorder, true);

            // When nothing changes, the view is returned directly unless copyPixels is true. A
            // null copyPixels therefore means share memory when possible.
            if (changing == ChangeChannelsType.None)
            {
                if (copyPixels == true)
                {
                    var result = new IppImage(sourceRect.Width, sourceRect.Height, requestedFormat, tmp.BorderInMem, requestedOrder != IppChannelOrder.BGR, "1");
                    IPP.Copy(tmp, tmp.Stride, result, result.Stride, tmp.BoundsWithBorder, tmp.Format);
                    tmp?.Dispose();
                    return result;
                }
                return tmp;
            }

            // A conversion always needs a new buffer, so an explicit request not to copy cannot be
            // met.
            if (copyPixels == false)
                throw new InvalidOperationException("");
            var dst = new IppImage(sourceRect.Width, sourceRect.Height, requestedFormat, requestedBorder, requestedOrder != IppChannelOrder.BGR, "1");

            // These are the extra border widths to synthesise beyond what came from memory. For
            // example, a requested left border of 8 with 5 available gives 3.
            var leftBorder = requestedBorder.Left - maxRequestedBorder.Left;
            var topBorder = requestedBorder.Top - maxRequestedBorder.Top;

            // Convert works relative to tmp's origin, so this rectangle is sourceRect moved to (0,
            // 0) and widened by the real border taken from memory.
            var borderRect = sourceRect.OffsetTo(0, 0).Inflate(maxRequestedBorder);
            var convert = (changing & ChangeChannelsType.Datatype) != 0 || (changing & ChangeChannelsType.Order) != 0;
            var copyBorder = (changing & ChangeChannelsType.Border) != 0;

            if (convert)
            {
                // Only the in-memory border region is converted. Any synthetic border is filled
                // afterwards from the converted pixels inside dst.
                IPP.Convert(tmp, tmp.Stride, tmp.Format, dst, dst.Stride, dst.Format, borderRect, (changing & ChangeChannelsType.Order) != 0);
                if (copyBorder)
                {
                    Int32Size srcSize = tmp.BoundsWithBorder.Size();
                    Int32Size dstSize = dst.BoundsWithBorder.Size();
                    // The fill runs in place inside dst. Its start is set back by tmp's border so
                    // the copied block sits inside the larger requested border.
                    IPP.CopyBorder(dst[-tmp.BorderInMem.Left, -tmp.BorderInMem.Top], dst.Stride, srcSize, dstSize, topBorder, leftBorder, dst.Format, borderType, borderValue);
                }
            }
            else if (copyBorder)
            {
                Int32Size srcSize = tmp.BoundsWithBorder.Size();
                Int32Size dstSize = dst.BoundsWithBorder.Size();
                // With no format change, the border copy reads straight from the source view into
                // dst and fills the missing margins in one call.
                IPP.CopyBorder(tmp[-maxRequestedBorder.Left, -maxRequestedBorder.Top], tmp.Stride, srcSize, dst[-dst.BorderInMem.Left, -dst.BorderInMem.Top], dst.Stride, dstSize, topBorder, leftBorder, dst.Format, borderType, borderValue);
            }
            else
            {
                throw new NotImplementedException();
            }

            // tmp is disposed only after the last read from it, because dst was filled from its
            // memory.
            tmp?.Dispose();
            return dst;
        }

        public static IppImage Create(BitmapSource source, Int32Rect sourceRect = default(Int32Rect), Int32Thickness requestedBorder = default(Int32Thickness), IppFormat requestedFormat = IppFormat.IppFormat_Invalid, IppChannelOrder requestedOrder = IppChannelOrder.Default, bool? copyPixels = null, IppiBorderType borderType = IppiBorderType.ippBorderDefault, object borderValue = null)
        {
            if (sourceRect == default(Int32Rect) || sourceRect == Int32Rect.Empty)
                sourceRect = source.Bounds();
            if (requestedFormat == IppFormat.IppFormat_Invalid)
                requestedFormat = IPP.GetIppFormat(source.Format);
            if (requestedOrder == IppChannelOrder.Default)
                requestedOrder = source.Format.GetIppChannelOrder();

            // Check if source bitmap sits on an IPP bitmap -> no conversion, reuse data buffer
            var wrapper = source as IppFormatConvertedBitmap;
            while (wrapper != null)
            {
                source = wrapper.Source;
                wrapper = source as IppFormatConvertedBitmap;
            }

            var srcFormat = IPP.GetIppFormat(source.Format);
            var srcOrder = source.Format.GetIppChannelOrder();
            // This is the border available around sourceRect in the bitmap's buffer, capped per
            // side at the requested border in the next step.
            var maxRequestedBorder = source.BorderInMem(sourceRect);
            maxRequestedBorder = maxRequestedBorder.Min(requestedBorder);
            var changing = ChangeChannelsType.None;

            if (requestedFormat != srcFormat)
                changing |= ChangeChannelsType.Datatype;
            if (requestedOrder != srcOrder && IPP.GetChannelCount(requestedFormat) > 1)
                changing |= ChangeChannelsType.Order;
            if (requestedBorder.GreaterThanAny(maxRequestedBorder) && borderType != IppiBorderType.ippBorderDefault)
                changing |= ChangeChannelsType.Border;
            else
                requestedBorder = maxRequestedBorder;

            // Need a intermediate IPP bitmap for conversion
            if (!(source is WriteableBitmap) && !(source is IppMemoryBitmap) && !(source is IppImageBitmap) && !(source is ExternalBufferedBitmap))
                changing |= ChangeChannelsType.NotCompatible;

            // Data are already in an IPP bitmap, build a wrapper
            IppImage tmp = null;
            // Each branch builds a view onto that bitmap's buffer at sourceRect. tmp stays null
            // when the source matches none of the four types.
            var dstW = source as WriteableBitmap;
            if (dstW != null)
            {
                tmp = new IppImage(sourceRect.Width, sourceRect.Height, srcFormat, dstW.BackBufferAt(sourceRect.X, sourceRect.Y), dstW.BackBufferStride, maxRequestedBorder, true);
            }
            else
            {
                var im = source as IppMemoryBitmap;
                if (im != null)
                    tmp = new IppImage(sourceRect.Width, sourceRect.Height, srcFormat, im.BufferAt(sourceRect.X, sourceRect.Y), im.Stride, maxRequestedBorder, true);
                else
                {
                    var imgi = source as IppImageBitmap;
                    if (imgi != null)
                        tmp = new IppImage(sourceRect.Width, sourceRect.Height, srcFormat, imgi.BufferAt(sourceRect.X, sourceRect.Y), imgi.Stride, maxRequestedBorder, true);
                    else
                    {
                        var ext = source as ExternalBufferedBitmap;
                        if (ext != null)
                        {
                            tmp = new IppImage(sourceRect.Width, sourceRect.Height, srcFormat, ext.BufferAt(sourceRect.X, sourceRect.Y), ext.Stride, maxRequestedBorder, true);
                        }
                    }
                }
            }

            // No conversion needed
            if (changing == ChangeChannelsType.None)
            {
                if (copyPixels == true)
                {
                    var result = new IppImage(sourceRect.Width, sourceRect.Height, requestedFormat, tmp.BorderInMem, requestedOrder != IppChannelOrder.BGR, "1");
                    IPP.Copy(tmp, tmp.Stride, result, result.Stride, tmp.BoundsWithBorder, tmp.Format);
                    tmp?.Dispose();
                    return result;
                }
                return tmp;
            }

            // No IPP conversion possible, fall back on .NET conversion
            if (changing == ChangeChannelsType.NotCompatible)
            {
                if (copyPixels == false)
                    throw new InvalidOperationException();
                return new IppImage(source, sourceRect, requestedBorder);
            }
            
            if (copyPixels == false)
                throw new InvalidOperationException();

            // From here on, tmp may be null when the source is not wrappable but a conversion or
            // border change was requested.
            var convert = (changing & ChangeChannelsType.Datatype) != 0 || (changing & ChangeChannelsType.Order) != 0;
            var copyBorder = (changing & ChangeChannelsType.Border) != 0;
            var dst = new IppImage(sourceRect.Width, sourceRect.Height, requestedFormat, requestedBorder, requestedOrder != IppChannelOrder.BGR, "1");
            var leftBorder = requestedBorder.Left - maxRequestedBorder.Left;
            var topBorder = requestedBorder.Top - maxRequestedBorder.Top;
            // This rectangle is not moved to (0, 0), because on the border-only path it addresses
            // the source bitmap in its own coordinates for CopyPixels.
            var borderRect = sourceRect.Inflate(maxRequestedBorder);

            if (convert)
            {
                // A source that is not wrappable is first copied into an intermediate IppImage,
                // since Convert needs a raw buffer.
                if (tmp == null)
                    tmp = new IppImage(source, sourceRect, maxRequestedBorder);
                IPP.Convert(tmp, tmp.Stride, tmp.Format, dst, dst.Stride, dst.Format, tmp.BoundsWithBorder, (changing & ChangeChannelsType.Order) != 0);

                if (copyBorder)
                {
                    Int32Size srcSize = tmp.BoundsWithBorder.Size();
                    Int32Size dstSize = dst.BoundsWithBorder.Size();
                    IPP.CopyBorder(dst[-tmp.BorderInMem.Left, -tmp.BorderInMem.Top], dst.Stride, srcSize, dstSize, topBorder, leftBorder, dst.Format, borderType, borderValue);
                }
            }
            else if (copyBorder)
            {
                if (tmp == null)
                {
                    // Pixels are copied to where the in-memory border begins inside dst. The
                    // remaining margin is then synthesised around them.
                    var dstPtr = dst[-maxRequestedBorder.Left, -maxRequestedBorder.Top];
                    // This is the number of bytes in dst before the write start, subtracted so
                    // that CopyPixels is given only the space left after dstPtr.
                    var chunkSize = (int)(dstPtr.ToInt64() - dst.DangerousGetHandle().ToInt64());
                    source.CopyPixels(borderRect, dstPtr, dst.BufferSize - chunkSize, dst.Stride);
                    Int32Size srcSize = borderRect.Size();
                    Int32Size dstSize = dst.BoundsWithBorder.Size();
                    IPP.CopyBorder(dst[-maxRequestedBorder.Left, -maxRequestedBorder.Top], dst.Stride, srcSize, dstSize, topBorder, leftBorder, dst.Format, borderType, borderValue);
                }
                else
                {
                    Int32Size srcSize = tmp.BoundsWithBorder.Size();
                    Int32Size dstSize = dst.BoundsWithBorder.Size();
                    IPP.CopyBorder(tmp[-tmp.BorderInMem.Left, -tmp.BorderInMem.Top], tmp.Stride, srcSize, dst[-dst.BorderInMem.Left, -dst.BorderInMem.Top], dst.Stride, dstSize, topBorder, leftBorder, dst.Format, borderType, borderValue);
                }
            }
            else
                throw new NotImplementedException(); // should not happen

            tmp?.Dispose();
            return dst;
        }

        internal static Int32Thickness ComputeBorder(Int32Size size, Int32Rect rect, Int32Thickness border)
        {
            // A zero border needs no clipping. Otherwise SafeInflate reports how much of the
            // requested border fits inside the size.
            if (border == new Int32Thickness(0))
                return border;
            var maxBorder = new Int32Thickness();
            rect.SafeInflate(border, new Int32Rect(0, 0, size.Width, size.Height), out maxBorder);
            return maxBorder;
        }

        #endregion

        #region Properties

        public bool IsRGB { get; set; }

        public bool IsBgr => !IsRGB;

        public bool OwnsHandle => !isReadOnly;

        public bool IsReadOnly => isReadOnly;

        /// <summary>
        /// A read-only instance wraps memory it never allocated. It returns without freeing or
        /// touching the counters, so they track owned buffers only.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            if (isReadOnly)
                return true;

            instanceCount--;
            totalAllocatedBytes -= BufferSize;
            // The buffer must be released by the same allocator that produced it.
            if (allocatedWithIpp)
                IPP.Free(handle);
            else
                MemoryUtil.FreeUnmanagedMemory(handle);

            // Any memory pressure recorded for this buffer is dropped once, and the field is
            // cleared.
            if (memoryPressure != null)
            {
                memoryPressure.Release();
                memoryPressure = null;
            }
            return true;
        }

        /// <summary>
        /// Address of pixel (x, y) relative to pixel (0, 0); the border is reachable with negative
        /// coordinates. Throws when the image is disposed or the pixel lies outside the memory.
        /// </summary>
        public nint GetBuffer(int x, int y)
        {
            if (IsClosed)
                throw new ObjectDisposedException(nameof(IppImage));
            if (x < -BorderInMem.Left || x >= Width + BorderInMem.Right)
                throw new ArgumentOutOfRangeException(nameof(x));
            if (y < -BorderInMem.Top || y >= Height + BorderInMem.Bottom)
                throw new ArgumentOutOfRangeException(nameof(y));
            return FastGetBuffer(x, y);
        }

        /// <summary>
        /// Address of pixel (x, y) with no checks, so a caller may also compute an origin that lies
        /// outside the image.
        /// </summary>
        public nint FastGetBuffer(int x, int y) => buffer + y * Stride + x * BytesPerPixel;

        public nint FastGetBuffer(int y) => buffer + y * Stride;

        public nint this[int y] => FastGetBuffer(y);

        public nint this[int x, int y] => FastGetBuffer(x, y);

        /// <summary>
        /// Concatenates the visible rows into one row and drops stride padding and border. For
        /// example, a 3×2 image becomes 6×1.
        /// </summary>
        public IppImage ToSingleRow()
        {
            var row = new IppImage(Width * Height, 1, Format, default(Int32Thickness), true, "1");
            var lineSize = Width * BytesPerPixel;
            for (var y = 0; y < Height; y++)
                MemoryUtil.CopyUnmanagedMemory(GetBuffer(0, y), row.GetBuffer(y * Width, 0), lineSize);
            return row;
        }

        public void SaveJpeg(string fileName, int qualityLevel = 90)
        {
            // A relative file name is resolved against the desktop folder.
            if (!Path.IsPathRooted(fileName))
                fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), fileName);
            ToBitmapSource8Bit().SaveJpeg(fileName, qualityLevel);
        }

        public void SavePng(string fileName, Int32Rect cropRect = default(Int32Rect))
        {
            if (!Path.IsPathRooted(fileName))
                fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), fileName);
            ToBitmapSource8Bit().SavePng(fileName, cropRect);
        }

        public void DebugSavePngWithBorder(string fileName)
        {
            if (!Path.IsPathRooted(fileName))
                fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), fileName);
            ToBitmapSource8BitWithBorder().SavePng(fileName, default(Int32Rect));
        }

        public BitmapSource ToBitmapSource()
        {
            // Only the visible area starting at Buffer is exposed, at 96 dpi. BitmapSource.Create
            // copies the pixels, so the result does not keep this buffer alive.
            return BitmapSource.Create(Width, Height, 96, 96, IPP.GetPixelFormat(Format, false), null, Buffer, BufferSize, Stride);
        }

        public BitmapSource ToBitmapSource8Bit()
        {
            IppMemoryBitmap bitmap;
            // The display formats used below are 8-bit and ordered BGR, so data is narrowed to 8
            // bits and channels are swapped when this image is RGB.
            switch (IPP.GetChannelCount(Format))
            {
                case 1:
                    bitmap = new IppMemoryBitmap(Width, Height, PixelFormats.Gray8, 0);
                    IPP.Convert(Buffer, Stride, Format, bitmap.Buffer, bitmap.Stride, IppFormat.ippFormat_8u_C1, Bounds, false);
                    return bitmap;
                case 3:
                    bitmap = new IppMemoryBitmap(Width, Height, PixelFormats.Bgr24, 0);
                    IPP.Convert(Buffer, Stride, Format, bitmap.Buffer, bitmap.Stride, IppFormat.ippFormat_8u_C3, Bounds, IsRGB);
                    return bitmap;
                case 4:
                    // AC4 has an unused fourth channel, so it maps to Bgr32 rather than Bgra32.
                    if (IPP.IsAC4(Format))
                    {
                        bitmap = new IppMemoryBitmap(Width, Height, PixelFormats.Bgr32, 0);
                        IPP.Convert(Buffer, Stride, Format, bitmap.Buffer, bitmap.Stride, IppFormat.ippFormat_8u_AC4, Bounds, IsRGB);
                        return bitmap;
                    }
                    bitmap = new IppMemoryBitmap(Width, Height, PixelFormats.Bgra32, 0);
                    IPP.Convert(Buffer, Stride, Format, bitmap.Buffer, bitmap.Stride, IppFormat.ippFormat_8u_C4, Bounds, IsRGB);
                    return bitmap;
                default:
                    throw new NotSupportedException();
            }
        }

        public BitmapSource ToBitmapSource8BitWithBorder()
        {
            // Same as ToBitmapSource8Bit, but it includes the border. Reading starts at the
            // top-left of the border, and roi is the full padded size at (0, 0).
            var bounds = BoundsWithBorder;
            var roi = bounds.OffsetTo(0, 0);
            IppMemoryBitmap bitmap;
            switch (IPP.GetChannelCount(Format))
            {
                case 1:
                    bitmap = new IppMemoryBitmap(bounds.Width, bounds.Height, PixelFormats.Gray8, 0);
                    IPP.Convert(this[-BorderInMem.Left, -BorderInMem.Top], Stride, Format, bitmap.Buffer, bitmap.Stride, IppFormat.ippFormat_8u_C1, roi, false);
                    return bitmap;
                case 3:
                    bitmap = new IppMemoryBitmap(bounds.Width, bounds.Height, PixelFormats.Bgr24, 0);
                    IPP.Convert(this[-BorderInMem.Left, -BorderInMem.Top], Stride, Format, bitmap.Buffer, bitmap.Stride, IppFormat.ippFormat_8u_C3, roi, IsRGB);
                    return bitmap;
                case 4:
                    if (IPP.IsAC4(Format))
                    {
                        bitmap = new IppMemoryBitmap(bounds.Width, bounds.Height, PixelFormats.Bgr32, 0);
                        IPP.Convert(this[-BorderInMem.Left, -BorderInMem.Top], Stride, Format, bitmap.Buffer, bitmap.Stride, IppFormat.ippFormat_8u_AC4, roi, IsRGB);
                        return bitmap;
                    }
                    bitmap = new IppMemoryBitmap(bounds.Width, bounds.Height, PixelFormats.Bgra32, 0);
                    IPP.Convert(this[-BorderInMem.Left, -BorderInMem.Top], Stride, Format, bitmap.Buffer, bitmap.Stride, IppFormat.ippFormat_8u_C4, roi, IsRGB);
                    return bitmap;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// This is a bilinear sample. Coordinates are clamped into the border-inclusive range, so
        /// reads never leave the allocated area. For example, x = 2.25 uses columns 2 and 3 with a
        /// weight of 0.25.
        /// </summary>
        public unsafe float[] GetPixel(float x, float y)
        {
            var x0 = (int)x.Clamp(-BorderInMem.Left, Width - 1 + BorderInMem.Right);
            var x1 = (int)(x + 1f).Clamp(-BorderInMem.Left, Width - 1 + BorderInMem.Right);
            var y0 = (int)y.Clamp(-BorderInMem.Top, Height - 1 + BorderInMem.Bottom);
            var y1 = (int)(y + 1f).Clamp(-BorderInMem.Top, Height - 1 + BorderInMem.Bottom);
            // The fraction is measured from the clamped x0.
            var fx = x - x0;
            var fy = y - y0;
            var channels = IPP.GetChannelCount(Format);
            var bytesPerChannel = IPP.GetBytesPerChannel(Format);
            var topLeft = GetBuffer(x0, y0);
            var topRight = GetBuffer(x1, y0);
            var bottomLeft = GetBuffer(x0, y1);
            var bottomRight = GetBuffer(x1, y1);
            var pixel = new float[channels];

            // Every format that is neither 1 nor 2 bytes per channel is read as float.
            if (bytesPerChannel == 1)
            {
                for (var c = 0; c < channels; c++)
                {
                    var top = MathHelper.Lerp(((byte*)topLeft)[c], ((byte*)topRight)[c], fx);
                    var bottom = MathHelper.Lerp(((byte*)bottomLeft)[c], ((byte*)bottomRight)[c], fx);
                    pixel[c] = MathHelper.Lerp(top, bottom, fy);
                }
            }
            else if (bytesPerChannel == 2)
            {
                for (var c = 0; c < channels; c++)
                {
                    var top = MathHelper.Lerp(((ushort*)topLeft)[c], ((ushort*)topRight)[c], fx);
                    var bottom = MathHelper.Lerp(((ushort*)bottomLeft)[c], ((ushort*)bottomRight)[c], fx);
                    pixel[c] = MathHelper.Lerp(top, bottom, fy);
                }
            }
            else
            {
                for (var c = 0; c < channels; c++)
                {
                    var top = MathHelper.Lerp(((float*)topLeft)[c], ((float*)topRight)[c], fx);
                    var bottom = MathHelper.Lerp(((float*)bottomLeft)[c], ((float*)bottomRight)[c], fx);
                    pixel[c] = MathHelper.Lerp(top, bottom, fy);
                }
            }
            return pixel;
        }

        public IppFormat Format { get; private set; }

        public int GetByteOffset(int x, int y)
        {
            // The offset is relative to Buffer, which is pixel (0, 0). Negative coordinates reach
            // into the border and give negative offsets.
            return y * Stride + x * BytesPerPixel;
        }

        /// <summary>
        /// Lets an image be passed where a native pointer is expected. A null image yields a zero
        /// pointer.
        /// </summary>
        public static implicit operator nint(IppImage ippimage)
        {
            if (ippimage == null)
                return IntPtr.Zero;
            return ippimage.Buffer;
        }

        public void Clear()
        {
            // Clears the whole allocation, including border and padding.
            MemoryUtil.ZeroMemory(handle, BufferSize);
        }

        public int BufferSize { get; private set; }

        public int Stride { get; private set; }

        public Int32Size Size => new Int32Size(Width, Height);

        public int Width { get; private set; }

        public int LongEdge => System.Math.Max(Width, Height);

        public int ShortEdge => System.Math.Min(Width, Height);

        public int Height { get; private set; }

        public int BytesPerPixel { get; private set; }

        public nint Buffer => buffer;

        /// <summary>
        /// This is the number of bytes from pixel (0, 0) to the end of the allocation, with the
        /// leading border and alignment excluded.
        /// </summary>
        public int BufferSizeAtOrigin => BufferSize - startOffset;

        public Int32Thickness BorderInMem { get; private set; }

        /// <summary>
        /// Starts from replicate mode and marks each side whose stored border covers the filter
        /// radius, so the library can read real pixels there instead of synthesising them.
        /// </summary>
        public IppiBorderType GetBorderType(int radius)
        {
            var borderType = IppiBorderType.ippBorderRepl;
            if (BorderInMem.Left >= radius)
                borderType |= IppiBorderType.ippBorderInMemLeft;
            if (BorderInMem.Top >= radius)
                borderType |= IppiBorderType.ippBorderInMemTop;
            if (BorderInMem.Right >= radius)
                borderType |= IppiBorderType.ippBorderInMemRight;
            if (BorderInMem.Bottom >= radius)
                borderType |= IppiBorderType.ippBorderInMemBottom;
            return borderType;
        }

        public Int32Thickness GetBorderInMem(Int32Rect sourceRect = default(Int32Rect))
        {
            if (sourceRect.IsEmpty)
                return BorderInMem;
            // This is the border around a sub-rectangle: the stored border plus the image pixels
            // outside the rectangle on each side.
            return new Int32Thickness(BorderInMem.Left + sourceRect.X, BorderInMem.Top + sourceRect.Y, BorderInMem.Right + Width - sourceRect.Right(), BorderInMem.Bottom + Height - sourceRect.Bottom());
        }

        public IppiBorderType GetBorderType(IppiBorderType borderType, Int32Rect roi, int radius, int stages = 1)
        {
            var border = GetBorderInMem(roi);
            // With several stages, the radius adds up across them. For example, radius 2 with 3
            // stages needs 6 pixels to read memory throughout. A side with at least 2 can still
            // serve the first stage from memory.
            if (stages > 1)
            {
                var fullRadius = radius * stages;
                if (border.Left >= fullRadius)
                    borderType |= IppiBorderType.ippBorderInMemLeft;
                else if (border.Left >= radius)
                    borderType |= IppiBorderType.ippBorderFirstStageInMemLeft;
                if (border.Top >= fullRadius)
                    borderType |= IppiBorderType.ippBorderInMemTop;
                else if (border.Top >= radius)
                    borderType |= IppiBorderType.ippBorderFirstStageInMemTop;
                if (border.Right >= fullRadius)
                    borderType |= IppiBorderType.ippBorderInMemRight;
                else if (border.Right >= radius)
                    borderType |= IppiBorderType.ippBorderFirstStageInMemRight;
                if (border.Bottom >= fullRadius)
                    borderType |= IppiBorderType.ippBorderInMemBottom;
                else if (border.Bottom >= radius)
                    borderType |= IppiBorderType.ippBorderFirstStageInMemBottom;
            }
            else
            {
                if (border.Left >= radius)
                    borderType |= IppiBorderType.ippBorderInMemLeft;
                if (border.Top >= radius)
                    borderType |= IppiBorderType.ippBorderInMemTop;
                if (border.Right >= radius)
                    borderType |= IppiBorderType.ippBorderInMemRight;
                if (border.Bottom >= radius)
                    borderType |= IppiBorderType.ippBorderInMemBottom;
            }
            return borderType;
        }

        public override string ToString()
        {
            var sizeMb = BufferSize / (1024.0 * 1024.0);
            // Padding is the number of stride bytes left over after the bordered row of pixels.
            return $"{Width}x{Height}x{IPP.GetChannelCount(Format)} | {IPP.GetString(Format)} | {sizeMb:F2}Mb | border={BorderInMem} | stride={Stride} | padding={Stride - (Width + BorderInMem.Width) * IPP.GetBytesPerPixel(Format)} | startoffset={startOffset} | OwnsHandle={OwnsHandle}";
        }

        public Int32Rect Bounds => new Int32Rect(0, 0, Width, Height);

        public Int32Rect BoundsWithBorder => new Int32Rect(-BorderInMem.Left, -BorderInMem.Top, Width + BorderInMem.Width, Height + BorderInMem.Height);

        /// <summary>
        /// Returns false instead of throwing for a closed or invalid handle. Channels are swapped
        /// only when the channel orders differ.
        /// </summary>
        public bool ConvertPixels(Int32Rect sourceRect, nint buffer, int bufferSize, int stride, IppFormat dstFormat, bool dstIsRGB = true)
        {
            if (IsClosed || IsInvalid)
                return false;
            return IPP.Convert(GetBuffer(sourceRect.X, sourceRect.Y), Stride, Format, buffer, stride, dstFormat, sourceRect.OffsetTo(0, 0), IsRGB != dstIsRGB) == IppStatus.ippStsNoErr;
        }

        #endregion

        #region Helpers

        private void CheckConvert(Int32Rect sourceRect, nint buffer, int bufferSize, int stride, IppFormat dstFormat)
        {
            if (buffer == IntPtr.Zero)
                throw new ArgumentNullException("buffer");
            if (stride <= 0)
                throw new ArgumentOutOfRangeException("stride", "Must be > 0");

            if (sourceRect.Width <= 0)
                sourceRect.Width = Width;
            if (sourceRect.Height <= 0)
                sourceRect.Height = Height;
            if (sourceRect.Width > Width)
                throw new ArgumentOutOfRangeException("sourceRect.Width", string.Format("Must be <= {0}", Width));
            if (sourceRect.Height > Height)
                throw new ArgumentOutOfRangeException("sourceRect.Height", string.Format("Must be <= {0}", Height));
            if (stride < 1)
                throw new ArgumentOutOfRangeException("stride", "Must be > 0");

            if (IsInvalid || DangerousGetHandle() == IntPtr.Zero)
                throw new ArgumentOutOfRangeException("src.buffer is null");

            // checked makes a size overflow throw instead of wrapping into a small value that
            // would pass the checks.
            var srcSize = checked(sourceRect.Width * IPP.GetBytesPerPixel(Format));
            if (Stride < srcSize)
                throw new ArgumentOutOfRangeException("src.stride", string.Format("Must be >= {0}", srcSize));
            // The last row only needs its pixel bytes, not a full stride. For example, stride
            // 1024, 10 rows and 1000 bytes per row need 9 × 1024 + 1000 = 10216 bytes.
            var srcEnd = checked(Stride * (sourceRect.Height - 1) + srcSize);
            if (BufferSize < srcEnd)
                throw new ArgumentOutOfRangeException("src.bufferSize", string.Format("Must be >= {0}", srcEnd));

            var dstSize = checked(sourceRect.Width * IPP.GetBytesPerPixel(dstFormat));
            if (stride < dstSize)
                throw new ArgumentOutOfRangeException("dst.stride", string.Format("Must be >= {0}", dstSize));
            var dstEnd = checked(stride * (sourceRect.Height - 1) + dstSize);
            if (bufferSize < dstEnd)
                throw new ArgumentOutOfRangeException("dst.bufferSize", string.Format("Must be >= {0}", dstEnd));
        }

        private static void CheckSet(IppImage a, IppImage b)
        {
        }

        private static void CheckMinMax(IppImage a, IppImage b)
        {
        }

        private static void CheckAddMul(IppImage a, IppImage b)
        {
        }

        /// <summary>
        /// An empty parameter list means zero. Only the first value is used for single-channel
        /// formats.
        /// </summary>
        private static float ParamToFloat(float[] param)
        {
            if (param.Length == 0)
                return 0f;
            return param[0];
        }

        private static byte ParamToByte(byte[] param)
        {
            if (param.Length == 0)
                return 0;
            return param[0];
        }

        private static ushort ParamToUShort(ushort[] param)
        {
            if (param.Length == 0)
                return 0;
            return param[0];
        }

        /// <summary>
        /// A list shorter than the channel count is filled with its first value, or with zero if
        /// empty. Longer lists are passed through unchanged.
        /// </summary>
        private static float[] ParamExpandTo(float[] param, int channels)
        {
            if (param.Length < channels)
            {
                if (param.Length == 0)
                    return MathHelper.Replicate(0f, channels);
                return MathHelper.Replicate(param[0], channels);
            }
            return param;
        }

        private static ushort[] ParamExpandTo(ushort[] param, int channels)
        {
            if (param.Length < channels)
            {
                if (param.Length == 0)
                    return MathHelper.Replicate((ushort)0, channels);
                return MathHelper.Replicate(param[0], channels);
            }
            return param;
        }

        private static byte[] ParamExpandTo(byte[] param, int channels)
        {
            if (param.Length < channels)
            {
                if (param.Length == 0)
                    return MathHelper.Replicate((byte)0, channels);
                return MathHelper.Replicate(param[0], channels);
            }
            return param;
        }

        #endregion

        #region Histogram

        /// <summary>
        /// Each output array has bins entries. The library takes bins + 1 level boundaries spread
        /// evenly between the lower and upper limits. For 8-bit data with 256 bins, the limits 0
        /// and 256 give one level per bin. Float data is binned over 0 to 1.
        /// </summary>
        public void Histogram(int bins, out int[] histR, out int[] histG, out int[] histB, out int[] histA)
        {
            switch (Format)
            {
                case IppFormat.ippFormat_8u_C1:
                case IppFormat.ippFormat_16u_C1:
                case IppFormat.ippFormat_32f_C1:
                {
                    histR = new int[bins];
                    histG = histB = histA = null;
                    // The arrays are pinned so the native call can write into them. Each pin is
                    // freed after the call.
                    var hH = GCHandle.Alloc(histR, GCHandleType.Pinned);
                    if (Format == IppFormat.ippFormat_8u_C1)
                        IPP.Histogram_8u_C1R(this, Stride, Bounds, hH.AddrOfPinnedObject(), IntPtr.Zero, bins + 1, 0f, 256f, true);
                    else if (Format == IppFormat.ippFormat_16u_C1)
                        IPP.Histogram_16u_C1R(this, Stride, Bounds, hH.AddrOfPinnedObject(), IntPtr.Zero, bins + 1, 0f, 65536f, true);
                    else
                        IPP.Histogram_32f_C1R(this, Stride, Bounds, hH.AddrOfPinnedObject(), IntPtr.Zero, bins + 1, 0f, 1f, true);
                    hH.Free();
                    break;
                }
                case IppFormat.ippFormat_8u_C3:
                case IppFormat.ippFormat_16u_C3:
                case IppFormat.ippFormat_32f_C3:
                {
                    histR = new int[bins];
                    histG = new int[bins];
                    histB = new int[bins];
                    histA = null;
                   
                    // Pinned values
                    var hH = GCHandle.Alloc(histR, GCHandleType.Pinned);
                    var hS = GCHandle.Alloc(histG, GCHandleType.Pinned);
                    var hV = GCHandle.Alloc(histB, GCHandleType.Pinned);
                    var psPtrs = new[] { hH.AddrOfPinnedObject(), hS.AddrOfPinnedObject(), hV.AddrOfPinnedObject() };
                    nint[] psPtrsNull = null;
                    var counts = new[] { bins + 1, bins + 1, bins + 1 };
                    var lowerLevels = new float[3];

                    if (Format == IppFormat.ippFormat_8u_C3)
                    {
                        var upperLevels = new[] { 256f, 256f, 256f };
                        IPP.Histogram_8u_C3R(this, Stride, Bounds, psPtrs, psPtrsNull, counts, lowerLevels, upperLevels, true);
                    }
                    else if (Format == IppFormat.ippFormat_16u_C3)
                    {
                        var upperLevels = new[] { 65536f, 65536f, 65536f };
                        IPP.Histogram_16u_C3R(this, Stride, Bounds, psPtrs, psPtrsNull, counts, lowerLevels, upperLevels, true);
                    }
                    else
                    {
                        var upperLevels = new[] { 1f, 1f, 1f };
                        IPP.Histogram_32f_C3R(this, Stride, Bounds, psPtrs, psPtrsNull, counts, lowerLevels, upperLevels, true);
                    }

                    hH.Free();
                    hS.Free();
                    hV.Free();
                    break;
                }
                case IppFormat.ippFormat_8u_C4:
                case IppFormat.ippFormat_16u_C4:
                case IppFormat.ippFormat_32f_C4:
                case IppFormat.ippFormat_8u_AC4:
                case IppFormat.ippFormat_16u_AC4:
                case IppFormat.ippFormat_32f_AC4:
                    {
                        histR = new int[bins];
                        histG = new int[bins];
                        histB = new int[bins];
                        histA = new int[bins];

                        // Pinned values
                        var hH = GCHandle.Alloc(histR, GCHandleType.Pinned);
                        var hS = GCHandle.Alloc(histG, GCHandleType.Pinned);
                        var hV = GCHandle.Alloc(histB, GCHandleType.Pinned);
                        var hA = GCHandle.Alloc(histA, GCHandleType.Pinned);
                        var psPtrs = new[] { hH.AddrOfPinnedObject(), hS.AddrOfPinnedObject(), hV.AddrOfPinnedObject(), hA.AddrOfPinnedObject() };
                        var psPtrsNull = (nint[])null;
                        var counts = new[] { bins + 1, bins + 1, bins + 1, bins + 1 };
                        var lowerLevels = new float[4];

                        if (Format == IppFormat.ippFormat_8u_C4 || Format == IppFormat.ippFormat_8u_AC4)
                        {
                            var upperLevels = new[] { 256f, 256f, 256f, 256f };
                            IPP.Histogram_8u_C4R(this, Stride, Bounds, psPtrs, psPtrsNull, counts, lowerLevels, upperLevels, true);
                        }
                        else if (Format == IppFormat.ippFormat_16u_C4 || Format == IppFormat.ippFormat_16u_AC4)
                        {
                            var upperLevels = new[] { 65536f, 65536f, 65536f, 65536f };
                            IPP.Histogram_16u_C4R(this, Stride, Bounds, psPtrs, psPtrsNull, counts, lowerLevels, upperLevels, true);
                        }
                        else
                        {
                            var upperLevels = new[] { 1f, 1f, 1f, 1f };
                            IPP.Histogram_32f_C4R(this, Stride, Bounds, psPtrs, psPtrsNull, counts, lowerLevels, upperLevels, true);
                        }

                        hH.Free();
                        hS.Free();
                        hV.Free();
                        hA.Free();
                        break;
                    }
                default:
                    throw new NotImplementedException();
            }

            // Histograms come back in memory order. R and B are swapped for BGR images so that
            // histR always holds red.
            if (ChannelOrder == IppChannelOrder.BGR)
            {
                var tmp = histR;
                histR = histB;
                histB = tmp;
            }
        }

        #endregion

        #region Inplace Arithmetic

        public void Add(IppImage image)
        {
            CheckAddMul(this, image);
            // An operation between two images covers the visible area plus the border that both
            // images share.
            var roi = Bounds.Inflate(BorderInMem.Min(image.BorderInMem));
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Add_32f_C1IR(image, image.Stride, this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Add_32f_C3IR(image, image.Stride, this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Add_32f_C4IR(image, image.Stride, this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Add_32f_AC4IR(image, image.Stride, this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void Add(params float[] value)
        {
            // Operations with a constant cover the whole buffer, including the border.
            var roi = BoundsWithBorder;
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.AddC_32f_C1IR(ParamToFloat(value), this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.AddC_32f_C3IR(ParamExpandTo(value, 3), this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.AddC_32f_C4IR(ParamExpandTo(value, 4), this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    // AC4 takes three values because the fourth channel is left untouched.
                    IPP.AddC_32f_AC4IR(ParamExpandTo(value, 3), this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }
        public void Min(params float[] value)
        {
            var roi = BoundsWithBorder;
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.MinC_32f_C1IR(ParamToFloat(value), this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.MinC_32f_C3IR(ParamExpandTo(value, 3), this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.MinC_32f_C4IR(ParamExpandTo(value, 4), this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.MinC_32f_AC4IR(ParamExpandTo(value, 3), this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }
        public void Max(params float[] value)
        {
            var roi = BoundsWithBorder;
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.MaxC_32f_C1IR(ParamToFloat(value), this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.MaxC_32f_C3IR(ParamExpandTo(value, 3), this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.MaxC_32f_C4IR(ParamExpandTo(value, 4), this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.MaxC_32f_AC4IR(ParamExpandTo(value, 3), this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }
        public void Pow(params float[] value)
        {
            var roi = BoundsWithBorder;
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.PowEst_32f_C1IR(ParamToFloat(value), this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.PowEst_32f_C3IR(ParamExpandTo(value, 3), this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.PowEst_32f_C4IR(ParamExpandTo(value, 4), this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.PowEst_32f_AC4IR(ParamExpandTo(value, 3), this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void AddScaled(IppImage image, IppImage scale)
        {
            CheckMinMax(image, scale);
            // The result accumulates image times scale. A single-channel scale goes through a
            // separate product routine.
            var roi = Bounds.Inflate(BorderInMem.Min(image.BorderInMem));
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.AddProduct_32f_C1IR(image, image.Stride, scale, scale.Stride, this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.AddScale_32f_C3IR(image, image.Stride, scale, scale.Stride, this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.AddScale_32f_C4IR(image, image.Stride, scale, scale.Stride, this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.AddScale_32f_AC4IR(image, image.Stride, scale, scale.Stride, this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void AddProduct(IppImage image, params float[] value)
        {
            CheckAddMul(this, image);
            var roi = Bounds.Inflate(BorderInMem.Min(image.BorderInMem));
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.AddProductC_32f_C1IR(image, image.Stride, ParamToFloat(value), this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }
        public void Set(IppImage image)
        {
            CheckSet(this, image);
            var roi = Bounds.Inflate(BorderInMem.Min(image.BorderInMem));
            IPP.Copy(image, image.Stride, this, Stride, roi, image.Format);
        }
        public void Set(params float[] value)
        {
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Set_32f_C1R(ParamToFloat(value), this, Stride, BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Set_32f_C3R(ParamExpandTo(value, 3), this, Stride, BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Set_32f_C4R(ParamExpandTo(value, 4), this, Stride, BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Set_32f_AC4R(ParamExpandTo(value, 3), this, Stride, BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }
        public void Set(params ushort[] value)
        {
            switch (Format)
            {
                case IppFormat.ippFormat_16u_C1:
                    IPP.Set_16u_C1R(ParamToUShort(value), this, Stride, BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_16u_C3:
                    IPP.Set_16u_C3R(ParamExpandTo(value, 3), this, Stride, BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_16u_C4:
                    IPP.Set_16u_C4R(ParamExpandTo(value, 4), this, Stride, BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_16u_AC4:
                    IPP.Set_16u_AC4R(ParamExpandTo(value, 3), this, Stride, BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }
        public void Set(params byte[] value)
        {
            switch (Format)
            {
                case IppFormat.ippFormat_8u_C1:
                    IPP.Set_8u_C1R(ParamToByte(value), this, Stride, BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_8u_C3:
                    IPP.Set_8u_C3R(ParamExpandTo(value, 3), this, Stride, BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_8u_C4:
                    IPP.Set_8u_C4R(ParamExpandTo(value, 4), this, Stride, BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_8u_AC4:
                    IPP.Set_8u_AC4R(ParamExpandTo(value, 3), this, Stride, BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void Lerp(IppImage image, float t)
        {
            CheckAddMul(this, image);
            var roi = Bounds.Inflate(BorderInMem.Min(image.BorderInMem));
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.LerpC_32f_C1IR(image, image.Stride, this, Stride, roi, t);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.LerpC_32f_C3IR(image, image.Stride, this, Stride, roi, t);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.LerpC_32f_C4IR(image, image.Stride, this, Stride, roi, t);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.LerpC_32f_AC4IR(image, image.Stride, this, Stride, roi, t);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void Subtract(IppImage image)
        {
            CheckAddMul(this, image);
            var roi = Bounds.Inflate(BorderInMem.Min(image.BorderInMem));
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    // In the library's in-place form, the argument is taken from this image: this
                    // = this - image.
                    IPP.Sub_32f_C1IR(image, image.Stride, this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Sub_32f_C3IR(image, image.Stride, this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Sub_32f_C4IR(image, image.Stride, this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Sub_32f_AC4IR(image, image.Stride, this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void Subtract(params float[] value)
        {
            var roi = BoundsWithBorder;
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.SubC_32f_C1IR(ParamToFloat(value), this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.SubC_32f_C3IR(ParamExpandTo(value, 3), this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.SubC_32f_C4IR(ParamExpandTo(value, 4), this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.SubC_32f_AC4IR(ParamExpandTo(value, 3), this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void Multiply(IppImage image)
        {
            CheckMinMax(this, image);
            var roi = Bounds.Inflate(BorderInMem.Min(image.BorderInMem));
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Mul_32f_C1IR(image, image.Stride, this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    // A single-channel factor scales every colour channel by the same value per
                    // pixel.
                    if (image.Format == IppFormat.ippFormat_32f_C1)
                        IPP.Scale_32f_C3IR(image, image.Stride, this, Stride, roi);
                    else
                        IPP.Mul_32f_C3IR(image, image.Stride, this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    if (image.Format == IppFormat.ippFormat_32f_C1)
                        IPP.Scale_32f_C4IR(image, image.Stride, this, Stride, roi);
                    else
                        IPP.Mul_32f_C4IR(image, image.Stride, this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    if (image.Format == IppFormat.ippFormat_32f_C1)
                        IPP.Scale_32f_AC4IR(image, image.Stride, this, Stride, roi);
                    else
                        IPP.Mul_32f_AC4IR(image, image.Stride, this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void Min(IppImage image)
        {
            CheckAddMul(this, image);
            var roi = Bounds.Inflate(BorderInMem.Min(image.BorderInMem));
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Min_32f_C1IR(image, image.Stride, this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Min_32f_C3IR(image, image.Stride, this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Min_32f_C4IR(image, image.Stride, this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Min_32f_AC4IR(image, image.Stride, this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void Max(IppImage image)
        {
            CheckAddMul(this, image);
            var roi = Bounds.Inflate(BorderInMem.Min(image.BorderInMem));
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Max_32f_C1IR(image, image.Stride, this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Max_32f_C3IR(image, image.Stride, this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Max_32f_C4IR(image, image.Stride, this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Max_32f_AC4IR(image, image.Stride, this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }
        
        public void Multiply(params float[] value)
        {
            var roi = BoundsWithBorder;
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.MulC_32f_C1IR(ParamToFloat(value), this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.MulC_32f_C3IR(ParamExpandTo(value, 3), this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.MulC_32f_C4IR(ParamExpandTo(value, 4), this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.MulC_32f_AC4IR(ParamExpandTo(value, 3), this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void Divide(IppImage image)
        {
            CheckAddMul(this, image);
            var roi = Bounds.Inflate(BorderInMem.Min(image.BorderInMem));
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    // In the in-place form, this image is divided by image.
                    IPP.Div_32f_C1IR(image, image.Stride, this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Div_32f_C3IR(image, image.Stride, this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Div_32f_C4IR(image, image.Stride, this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Div_32f_AC4IR(image, image.Stride, this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void Divide(params float[] value)
        {
            var roi = BoundsWithBorder;
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.DivC_32f_C1IR(ParamToFloat(value), this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.DivC_32f_C3IR(ParamExpandTo(value, 3), this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.DivC_32f_C4IR(ParamExpandTo(value, 4), this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.DivC_32f_AC4IR(ParamExpandTo(value, 3), this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }
        public void Abs()
        {
            var roi = BoundsWithBorder;
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Abs_32f_C1IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Abs_32f_C3IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Abs_32f_C4IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Abs_32f_AC4IR(this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }
        public void Sqrt()
        {
            var roi = BoundsWithBorder;
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Sqrt_32f_C1IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Sqrt_32f_C3IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Sqrt_32f_C4IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Sqrt_32f_AC4IR(this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }
        public void Reciprocal()
        {
            var roi = BoundsWithBorder;
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Reciprocal_32f_C1IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Reciprocal_32f_C3IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Reciprocal_32f_C4IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Reciprocal_32f_AC4IR(this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void ReciprocalEst()
        {
            var roi = BoundsWithBorder;
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.ReciprocalEst_32f_C1IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.ReciprocalEst_32f_C3IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.ReciprocalEst_32f_C4IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.ReciprocalEst_32f_AC4IR(this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void Negative()
        {
            var roi = BoundsWithBorder;
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Negative_32f_C1IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Negative_32f_C3IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Negative_32f_C4IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Negative_32f_AC4IR(this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void Saturate()
        {
            var roi = BoundsWithBorder;
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Saturate_32f_C1IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Saturate_32f_C3IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Saturate_32f_C4IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Saturate_32f_AC4IR(this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void Uncharted2Tonemap()
        {
            var roi = BoundsWithBorder;
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Uncharted2Tonemap_32f_C1IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Uncharted2Tonemap_32f_C3IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Uncharted2Tonemap_32f_C4IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Uncharted2Tonemap_32f_AC4IR(this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void Square()
        {
            var roi = BoundsWithBorder;
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Sqr_32f_C1IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Sqr_32f_C3IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Sqr_32f_C4IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Sqr_32f_AC4IR(this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void Log()
        {
            var roi = BoundsWithBorder;
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Ln_32f_C1IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Ln_32f_C3IR(this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void Exp()
        {
            var roi = BoundsWithBorder;
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Exp_32f_C1IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Exp_32f_C3IR(this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void LinearRGB()
        {
            var roi = BoundsWithBorder;
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.SRGBToRGB_32f_C1IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.SRGBToRGB_32f_C3IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.SRGBToRGB_32f_C4IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.SRGBToRGB_32f_AC4IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_16u_C1:
                    IPP.SRGBToRGB_16u_C1IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_16u_C3:
                    IPP.SRGBToRGB_16u_C3IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_16u_C4:
                    IPP.SRGBToRGB_16u_C4IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_16u_AC4:
                    IPP.SRGBToRGB_16u_AC4IR(this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void YCbCrToRGB()
        {
            ColorTwist(dng_matrices.YCbCrToRGB_Normalized.ToIpp32f_3x4());
        }

        public void RGBToYCbCr()
        {
            ColorTwist(dng_matrices.RGBToYCbCr_Normalized.ToIpp32f_3x4());
        }

        /// <summary>
        /// The twist matrix is applied in place over the border as well. AC4 and C4 share the
        /// routine that leaves the fourth channel alone.
        /// </summary>
        public void ColorTwist(float[] twist)
        {
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C3:
                    IPP.ColorTwist_32f_C3IR(this, Stride, BoundsWithBorder, twist);
                    break;
                case IppFormat.ippFormat_32f_C4:
                case IppFormat.ippFormat_32f_AC4:
                    IPP.ColorTwist_32f_AC4IR(this, Stride, BoundsWithBorder, twist);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void sRGB()
        {
            var roi = BoundsWithBorder;
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.RGBToSRGB_32f_C1IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.RGBToSRGB_32f_C3IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.RGBToSRGB_32f_C4IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.RGBToSRGB_32f_AC4IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_16u_C1:
                    IPP.RGBToSRGB_16u_C1IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_16u_C3:
                    IPP.RGBToSRGB_16u_C3IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_16u_C4:
                    IPP.RGBToSRGB_16u_C4IR(this, Stride, roi);
                    break;
                case IppFormat.ippFormat_16u_AC4:
                    IPP.RGBToSRGB_16u_AC4IR(this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void LinToLog(float midtones = 0.214041f, float range = 2f)
        {
            var roi = BoundsWithBorder;
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.LinToLog_32f_C1IR(this, Stride, roi, midtones, range);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.LinToLog_32f_C3IR(this, Stride, roi, midtones, range);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.LinToLog_32f_C4IR(this, Stride, roi, midtones, range);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.LinToLog_32f_AC4IR(this, Stride, roi, midtones, range);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void LinToLog10(float midtones = 1f, float epsilon = 1e-16f)
        {
            // The reciprocal of midtones is passed to the library. For example, midtones = 2 sends
            // 0.5. Log10ToLin passes its value unchanged.
            midtones = 1f / midtones;
            var roi = BoundsWithBorder;
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.LinearToLog10_32f_C1IR(midtones, epsilon, this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.LinearToLog10_32f_C3IR(MathHelper.Replicate(midtones, 3), MathHelper.Replicate(epsilon, 3), this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.LinearToLog10_32f_C4IR(MathHelper.Replicate(midtones, 4), MathHelper.Replicate(epsilon, 4), this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.LinearToLog10_32f_AC4IR(MathHelper.Replicate(midtones, 3), MathHelper.Replicate(epsilon, 3), this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void LogToLin(float midtones = 0.214041f, float range = 2f)
        {
            var roi = BoundsWithBorder;
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.LogToLin_32f_C1IR(this, Stride, roi, midtones, range);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.LogToLin_32f_C3IR(this, Stride, roi, midtones, range);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.LogToLin_32f_C4IR(this, Stride, roi, midtones, range);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.LogToLin_32f_AC4IR(this, Stride, roi, midtones, range);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void Log10ToLin(float midtones = 1f, float epsilon = 1e-16f)
        {
            var roi = BoundsWithBorder;
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Log10ToLinear_32f_C1IR(midtones, epsilon, this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Log10ToLinear_32f_C3IR(MathHelper.Replicate(midtones, 3), MathHelper.Replicate(epsilon, 3), this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Log10ToLinear_32f_C4IR(MathHelper.Replicate(midtones, 4), MathHelper.Replicate(epsilon, 4), this, Stride, roi);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Log10ToLinear_32f_AC4IR(MathHelper.Replicate(midtones, 3), MathHelper.Replicate(epsilon, 3), this, Stride, roi);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public static IppImage FastGlobalSmootherFilter(IppImage src, double lambda, double sigmaColor, int guideChannels = 3)
        {
            var dst = new IppImage(src.Width, src.Height, src.Format, src.BorderInMem, src.IsRGB, "1");
            // The guide is 8-bit, so a colour sigma given on a 0 to 1 scale is stretched to 0 to
            // 255.
            sigmaColor *= 255;
            const int numOfIter = 3;

            IppImage guide = null;

            switch (dst.Format)
            {
                case IppFormat.ippFormat_8u_C1:
                    CV.FastGlobalSmootherFilter(src, src.Stride, CV.CV_8UC1, src, src.Stride, CV.CV_8UC1, dst, dst.Stride, CV.CV_8UC1, dst.BoundsWithBorder, lambda, sigmaColor, 0.25, numOfIter);
                    break;
                case IppFormat.ippFormat_16u_C1:
                    // Non-8-bit sources are filtered against an 8-bit copy used as the guide.
                    // guideChannels chooses a colour or grey guide.
                    guide = Create(src, src.Bounds, src.BorderInMem, IppFormat.ippFormat_8u_C1);
                    CV.FastGlobalSmootherFilter(guide, guide.Stride, CV.CV_8UC1, src, src.Stride, CV.CV_16UC1, dst, dst.Stride, CV.CV_16UC1, dst.BoundsWithBorder, lambda, sigmaColor, 0.25, numOfIter);
                    break;
                case IppFormat.ippFormat_32f_C1:
                    guide = Create(src, src.Bounds, src.BorderInMem, IppFormat.ippFormat_8u_C1);
                    CV.FastGlobalSmootherFilter(guide, guide.Stride, CV.CV_8UC1, src, src.Stride, CV.CV_32FC1, dst, dst.Stride, CV.CV_32FC1, dst.BoundsWithBorder, lambda, sigmaColor, 0.25, numOfIter);
                    break;
                case IppFormat.ippFormat_8u_C3:
                    CV.FastGlobalSmootherFilter(src, src.Stride, CV.CV_8UC3, src, src.Stride, CV.CV_8UC3, dst, dst.Stride, CV.CV_8UC3, dst.BoundsWithBorder, lambda, sigmaColor, 0.25, numOfIter);
                    break;
                case IppFormat.ippFormat_16u_C3:
                    guide = Create(src, src.Bounds, src.BorderInMem, guideChannels == 3 ? IppFormat.ippFormat_8u_C3 : IppFormat.ippFormat_8u_C1);
                    CV.FastGlobalSmootherFilter(guide, guide.Stride, guideChannels == 3 ? CV.CV_8UC3 : CV.CV_8UC1, src, src.Stride, CV.CV_16UC3, dst, dst.Stride, CV.CV_16UC3, dst.BoundsWithBorder, lambda, sigmaColor, 0.25, numOfIter);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    guide = Create(src, src.Bounds, src.BorderInMem, guideChannels == 3 ? IppFormat.ippFormat_8u_C3 : IppFormat.ippFormat_8u_C1);
                    CV.FastGlobalSmootherFilter(guide, guide.Stride, guideChannels == 3 ? CV.CV_8UC3 : CV.CV_8UC1, src, src.Stride, CV.CV_32FC3, dst, dst.Stride, CV.CV_32FC3, dst.BoundsWithBorder, lambda, sigmaColor, 0.25, numOfIter);
                    break;
                case IppFormat.ippFormat_8u_C4:
                case IppFormat.ippFormat_8u_AC4:
                    guide = Create(src, src.Bounds, src.BorderInMem, guideChannels == 3 ? IppFormat.ippFormat_8u_C3 : IppFormat.ippFormat_8u_C1);
                    CV.FastGlobalSmootherFilter(guide, guide.Stride, guideChannels == 3 ? CV.CV_8UC3 : CV.CV_8UC1, src, src.Stride, CV.CV_8UC4, dst, dst.Stride, CV.CV_8UC4, dst.BoundsWithBorder, lambda, sigmaColor, 0.25, numOfIter);
                    break;
                case IppFormat.ippFormat_16u_C4:
                case IppFormat.ippFormat_16u_AC4:
                    guide = Create(src, src.Bounds, src.BorderInMem, guideChannels == 3 ? IppFormat.ippFormat_8u_C3 : IppFormat.ippFormat_8u_C1);
                    CV.FastGlobalSmootherFilter(guide, guide.Stride, guideChannels == 3 ? CV.CV_8UC3 : CV.CV_8UC1, src, src.Stride, CV.CV_16UC4, dst, dst.Stride, CV.CV_16UC4, dst.BoundsWithBorder, lambda, sigmaColor, 0.25, numOfIter);
                    break;
                case IppFormat.ippFormat_32f_C4:
                case IppFormat.ippFormat_32f_AC4:
                    guide = Create(src, src.Bounds, src.BorderInMem, guideChannels == 3 ? IppFormat.ippFormat_8u_C3 : IppFormat.ippFormat_8u_C1);
                    CV.FastGlobalSmootherFilter(guide, guide.Stride, guideChannels == 3 ? CV.CV_8UC3 : CV.CV_8UC1, src, src.Stride, CV.CV_32FC4, dst, dst.Stride, CV.CV_32FC4, dst.BoundsWithBorder, lambda, sigmaColor, 0.25, numOfIter);
                    break;
                default:
                    throw new NotImplementedException();
            }

            // The guide is only needed during the call. It is null for 8u C1 and C3, where the
            // source guides itself.
            guide?.Dispose();
            return dst;
        }

        public static IppImage GuidedFilter(IppImage I, int r, float eps, IppiBorderType borderType, params float[] borderValue)
        {
            if (I.Format == IppFormat.ippFormat_32f_C1)
            {
                var dst = new IppImage(I.Width, I.Height, I.Format, I.BorderInMem, true, "1");
                IPP.FilterSelfGuidedBorder_32f_C1R(I, I.Stride, dst, dst.Stride, dst.BoundsWithBorder, r, eps, borderType, ParamToFloat(borderValue));
                return dst;
            }

            throw new NotImplementedException();
        }

        public static IppImage GuidedFilter(IppImage I, IppImage p, int r, float eps, IppiBorderType borderType, params float[] borderValue)
        {
            if (p.Format == IppFormat.ippFormat_32f_C1)
            {
                var meanI = BoxFilter(I, r, IppiBorderType.ippBorderRepl);
                var varI = BoxFilter(I*I, r, IppiBorderType.ippBorderRepl) - meanI*meanI;
                var meanP = BoxFilter(p, r, IppiBorderType.ippBorderRepl);
                var a = (BoxFilter(I*p, r, IppiBorderType.ippBorderRepl) - meanI*meanP)/(varI + eps);
                var b = meanP - a*meanI;
                var meanA = BoxFilter(a, r, IppiBorderType.ippBorderRepl);
                var meanB = BoxFilter(b, r, IppiBorderType.ippBorderRepl);
                return meanA*I + meanB;
            }

            throw new NotImplementedException();
        }

        public void RollingGuidance_BF(int d = -1, double sigmaColor = 0.10, double sigmaSpace = 3, int numOfIter = 4, IppiBorderType borderType = IppiBorderType.ippBorderDefault)
        {
            // IPP border types are mapped onto OpenCV border codes. Default and unknown values
            // fall back to 4, the same code as mirror.
            int borderTypeInt = 4;
            switch (borderType)
            {
                case IppiBorderType.ippBorderNone:
                    borderTypeInt = 16;
                    break;
                case IppiBorderType.ippBorderRepl:
                    borderTypeInt = 1;
                    break;
                case IppiBorderType.ippBorderWrap:
                    borderTypeInt = 3;
                    break;
                case IppiBorderType.ippBorderMirror:
                case IppiBorderType.ippBorderDefault:
                    borderTypeInt = 4;
                    break;
                case IppiBorderType.ippBorderMirrorR:
                    borderTypeInt = 2;
                    break;
                case IppiBorderType.ippBorderConst:
                    borderTypeInt = 0;
                    break;
                case IppiBorderType.ippBorderTransp:
                    borderTypeInt = 5;
                    break;
                default:
                    borderTypeInt = 4;
                    break;
            }
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    // Source and destination are the same buffer, so the filter runs in place over
                    // the border as well.
                    CV.RollingGuidanceFilter(this.Buffer, Stride, this.Buffer, Stride, CV.CV_32FC1, this.BoundsWithBorder, d, sigmaColor, sigmaSpace, numOfIter, borderTypeInt);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    CV.RollingGuidanceFilter(this.Buffer, Stride, this.Buffer, Stride, CV.CV_32FC3, this.BoundsWithBorder, d, sigmaColor, sigmaSpace, numOfIter, borderTypeInt);
                    break;
                case IppFormat.ippFormat_8u_C1:
                    CV.RollingGuidanceFilter(this.Buffer, Stride, this.Buffer, Stride, CV.CV_8UC1, this.BoundsWithBorder, d, sigmaColor, sigmaSpace, numOfIter, borderTypeInt);
                    break;
                case IppFormat.ippFormat_8u_C3:
                    CV.RollingGuidanceFilter(this.Buffer, Stride, this.Buffer, Stride, CV.CV_8UC3, this.BoundsWithBorder, d, sigmaColor, sigmaSpace, numOfIter, borderTypeInt);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }
       
        #endregion

        #region Arithmetic

        public static IppImage Add(IppImage left, IppImage right)
        {
            CheckAddMul(left, right);
            // The result keeps only the border that both inputs share, because only that area
            // holds valid pixels in both.
            var dst = new IppImage(left.Width, left.Height, left.Format, left.BorderInMem.Min(right.BorderInMem), left.IsRGB, "1");
            switch (dst.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Add_32f_C1R(left, left.Stride, right, right.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Add_32f_C3R(left, left.Stride, right, right.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Add_32f_C4R(left, left.Stride, right, right.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Add_32f_AC4R(left, left.Stride, right, right.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public static IppImage Add(IppImage left, params float[] value)
        {
            var dst = new IppImage(left.Width, left.Height, left.Format, left.BorderInMem, left.IsRGB, "1");
            switch (dst.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.AddC_32f_C1R(left, left.Stride, ParamToFloat(value), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.AddC_32f_C3R(left, left.Stride, ParamExpandTo(value, 3), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.AddC_32f_C4R(left, left.Stride, ParamExpandTo(value, 4), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.AddC_32f_AC4R(left, left.Stride, ParamExpandTo(value, 3), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public static IppImage Min(IppImage left, params float[] value)
        {
            var dst = new IppImage(left.Width, left.Height, left.Format, left.BorderInMem, left.IsRGB, "1");
            switch (dst.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.MinC_32f_C1R(left, left.Stride, ParamToFloat(value), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.MinC_32f_C3R(left, left.Stride, ParamExpandTo(value, 3), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.MinC_32f_C4R(left, left.Stride, ParamExpandTo(value, 4), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.MinC_32f_AC4R(left, left.Stride, ParamExpandTo(value, 3), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public static IppImage Pow(IppImage left, params float[] value)
        {
            var dst = new IppImage(left.Width, left.Height, left.Format, left.BorderInMem, left.IsRGB, "1");
            switch (dst.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.PowEst_32f_C1R(left, left.Stride, ParamToFloat(value), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.PowEst_32f_C3R(left, left.Stride, ParamExpandTo(value, 3), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.PowEst_32f_C4R(left, left.Stride, ParamExpandTo(value, 4), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.PowEst_32f_AC4R(left, left.Stride, ParamExpandTo(value, 3), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public static IppImage Max(IppImage left, params float[] value)
        {
            var dst = new IppImage(left.Width, left.Height, left.Format, left.BorderInMem, left.IsRGB, "1");
            switch (dst.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.MaxC_32f_C1R(left, left.Stride, ParamToFloat(value), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.MaxC_32f_C3R(left, left.Stride, ParamExpandTo(value, 3), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.MaxC_32f_C4R(left, left.Stride, ParamExpandTo(value, 4), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.MaxC_32f_AC4R(left, left.Stride, ParamExpandTo(value, 3), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public static IppImage Subtract(IppImage left, IppImage right)
        {
            var dst = new IppImage(left.Width, left.Height, left.Format, left.BorderInMem.Min(right.BorderInMem), left.IsRGB, "1");
            switch (dst.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    // The library subtracts its first argument from its second, so passing right
                    // first gives left - right.
                    IPP.Sub_32f_C1R(right, right.Stride, left, left.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Sub_32f_C3R(right, right.Stride, left, left.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Sub_32f_C4R(right, right.Stride, left, left.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Sub_32f_AC4R(right, right.Stride, left, left.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public static IppImage Subtract(IppImage left, params float[] value)
        {
            var dst = new IppImage(left.Width, left.Height, left.Format, left.BorderInMem, left.IsRGB, "1");
            switch (dst.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.SubC_32f_C1R(left, left.Stride, ParamToFloat(value), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.SubC_32f_C3R(left, left.Stride, ParamExpandTo(value, 3), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.SubC_32f_C4R(left, left.Stride, ParamExpandTo(value, 4), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.SubC_32f_AC4R(left, left.Stride, ParamExpandTo(value, 3), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public static IppImage Multiply(IppImage left, IppImage right)
        {
            var dst = new IppImage(left.Width, left.Height, left.Format, left.BorderInMem.Min(right.BorderInMem), left.IsRGB, "1");
            switch (dst.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Mul_32f_C1R(left, left.Stride, right, right.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    if (right.Format == IppFormat.ippFormat_32f_C1)
                        IPP.Scale_32f_C3R(left, left.Stride, right, right.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    else
                        IPP.Mul_32f_C3R(left, left.Stride, right, right.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    if (right.Format == IppFormat.ippFormat_32f_C1)
                    {
                        IPP.Copy_32f_C4R(left, left.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                        IPP.Scale_32f_C4IR(right, right.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    }
                    else
                        IPP.Mul_32f_C4R(left, left.Stride, right, right.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    if (right.Format == IppFormat.ippFormat_32f_C1)
                    {
                        IPP.Copy_32f_AC4R(left, left.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                        IPP.Scale_32f_AC4IR(right, right.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    }
                    else
                        IPP.Mul_32f_AC4R(left, left.Stride, right, right.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public static IppImage Multiply(IppImage left, params float[] value)
        {
            var dst = new IppImage(left.Width, left.Height, left.Format, left.BorderInMem, left.IsRGB, "1");
            switch (dst.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.MulC_32f_C1R(left, left.Stride, ParamToFloat(value), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.MulC_32f_C3R(left, left.Stride, ParamExpandTo(value, 3), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.MulC_32f_C4R(left, left.Stride, ParamExpandTo(value, 4), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.MulC_32f_AC4R(left, left.Stride, ParamExpandTo(value, 3), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }
        public static IppImage Divide(IppImage left, IppImage right)
        {
            var dst = new IppImage(left.Width, left.Height, left.Format, left.BorderInMem.Min(right.BorderInMem), left.IsRGB, "1");
            switch (dst.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    // Operands are ordered so that the result is left / right.
                    IPP.Div_32f_C1R(right, right.Stride, left, left.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Div_32f_C3R(right, right.Stride, left, left.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Div_32f_C4R(right, right.Stride, left, left.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Div_32f_AC4R(right, right.Stride, left, left.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public static IppImage Divide(IppImage left, params float[] value)
        {
            var dst = new IppImage(left.Width, left.Height, left.Format, left.BorderInMem, left.IsRGB, "1");
            switch (dst.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.DivC_32f_C1R(left, left.Stride, ParamToFloat(value), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.DivC_32f_C3R(left, left.Stride, ParamExpandTo(value, 3), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.DivC_32f_C4R(left, left.Stride, ParamExpandTo(value, 4), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.DivC_32f_AC4R(left, left.Stride, ParamExpandTo(value, 3), dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public static IppImage Min(IppImage left, IppImage right)
        {
            var dst = new IppImage(left.Width, left.Height, left.Format, left.BorderInMem.Min(right.BorderInMem), left.IsRGB, "1");
            switch (dst.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Min_32f_C1R(left, left.Stride, right, right.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Min_32f_C3R(left, left.Stride, right, right.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Min_32f_C4R(left, left.Stride, right, right.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Min_32f_AC4R(left, left.Stride, right, right.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public static IppImage Max(IppImage left, IppImage right)
        {
            var dst = new IppImage(left.Width, left.Height, left.Format, left.BorderInMem.Min(right.BorderInMem), left.IsRGB, "1");
            switch (dst.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Max_32f_C1R(left, left.Stride, right, right.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Max_32f_C3R(left, left.Stride, right, right.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Max_32f_C4R(left, left.Stride, right, right.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Max_32f_AC4R(left, left.Stride, right, right.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public static IppImage Lerp(IppImage left, IppImage right, float t)
        {
            var dst = new IppImage(left.Width, left.Height, left.Format, left.BorderInMem.Min(right.BorderInMem), left.IsRGB, "1");
            switch (dst.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.LerpC_32f_C1R(left, left.Stride, right, right.Stride, dst, dst.Stride, dst.BoundsWithBorder, t);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.LerpC_32f_C3R(left, left.Stride, right, right.Stride, dst, dst.Stride, dst.BoundsWithBorder, t);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.LerpC_32f_C4R(left, left.Stride, right, right.Stride, dst, dst.Stride, dst.BoundsWithBorder, t);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.LerpC_32f_AC4R(left, left.Stride, right, right.Stride, dst, dst.Stride, dst.BoundsWithBorder, t);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        #endregion

        #region Operators

        public static IppImage operator +(IppImage left, IppImage right)
        {
            return Add(left, right);
        }

        public static IppImage operator +(IppImage left, float value)
        {
            return Add(left, value);
        }
        public static IppImage operator -(IppImage left, IppImage right)
        {
            return Subtract(left, right);
        }

        public static IppImage operator -(IppImage left, float value)
        {
            return Subtract(left, value);
        }
        public static IppImage operator *(IppImage left, IppImage right)
        {
            return Multiply(left, right);
        }

        public static IppImage operator *(IppImage left, float value)
        {
            return Multiply(left, value);
        }

        public static IppImage operator /(IppImage left, IppImage right)
        {
            return Divide(left, right);
        }

        public static IppImage operator /(IppImage left, float value)
        {
            return Divide(left, value);
        }

        #endregion

        #region Arithmetic operations

        public static IppImage Abs(IppImage image)
        {
            var dst = new IppImage(image.Width, image.Height, image.Format, image.BorderInMem, image.IsRGB, "1");
            switch (image.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Abs_32f_C1R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Abs_32f_C3R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Abs_32f_C4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Abs_32f_AC4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public static IppImage Square(IppImage image)
        {
            var dst = new IppImage(image.Width, image.Height, image.Format, image.BorderInMem, image.IsRGB, "1");
            switch (image.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Sqr_32f_C1R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Sqr_32f_C3R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Sqr_32f_C4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Sqr_32f_AC4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public static IppImage Sqrt(IppImage image)
        {
            var dst = new IppImage(image.Width, image.Height, image.Format, image.BorderInMem, image.IsRGB, "1");
            switch (image.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Sqrt_32f_C1R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Sqrt_32f_C3R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Sqrt_32f_C4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Sqrt_32f_AC4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public static IppImage Log(IppImage image)
        {
            var dst = new IppImage(image.Width, image.Height, image.Format, image.BorderInMem, image.IsRGB, "1");
            switch (image.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Ln_32f_C1R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Ln_32f_C3R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public static IppImage Exp(IppImage image)
        {
            var dst = new IppImage(image.Width, image.Height, image.Format, image.BorderInMem, image.IsRGB, "1");
            switch (image.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Exp_32f_C1R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Exp_32f_C3R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public static IppImage Negative(IppImage image)
        {
            var dst = new IppImage(image.Width, image.Height, image.Format, image.BorderInMem, image.IsRGB, "1");
            switch (image.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Negative_32f_C1R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Negative_32f_C3R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Negative_32f_C4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Negative_32f_AC4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public static IppImage Saturate(IppImage image)
        {
            var dst = new IppImage(image.Width, image.Height, image.Format, image.BorderInMem, image.IsRGB, "1");
            switch (image.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Saturate_32f_C1R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Saturate_32f_C3R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Saturate_32f_C4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Saturate_32f_AC4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public static IppImage Uncharted2Tonemap(IppImage image)
        {
            var dst = new IppImage(image.Width, image.Height, image.Format, image.BorderInMem, image.IsRGB, "1");
            switch (image.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Uncharted2Tonemap_32f_C1R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Uncharted2Tonemap_32f_C3R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Uncharted2Tonemap_32f_C4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Uncharted2Tonemap_32f_AC4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public static IppImage Reciprocal(IppImage image)
        {
            var dst = new IppImage(image.Width, image.Height, image.Format, image.BorderInMem, image.IsRGB, "1");
            switch (image.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.Reciprocal_32f_C1R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.Reciprocal_32f_C3R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.Reciprocal_32f_C4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Reciprocal_32f_AC4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public static IppImage ReciprocalEst(IppImage image)
        {
            var dst = new IppImage(image.Width, image.Height, image.Format, image.BorderInMem, image.IsRGB, "1");
            switch (image.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.ReciprocalEst_32f_C1R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.ReciprocalEst_32f_C3R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.ReciprocalEst_32f_C4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.ReciprocalEst_32f_AC4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public static IppImage ColorToGray(IppImage image)
        {
            var dstFormat = IPP.MakeFormat(IPP.GetDataType(image.Format), 1);
            var dst = new IppImage(image.Width, image.Height, dstFormat, image.BorderInMem, true, "1");
            // Channels are swapped for BGR input so that the gray weights meet the colours they
            // were made for.
            IPP.Convert(image, image.Stride, image.Format, dst, dst.Stride, dst.Format, dst.BoundsWithBorder, !image.IsRGB);
            return dst;
        }

        public static IppImage ColorToGray(IppImage image, float[] coeffs)
        {
            var dstFormat = IPP.MakeFormat(IPP.GetDataType(image.Format), 1);
            var dst = new IppImage(image.Width, image.Height, dstFormat, image.BorderInMem, true, "1");
            // The coefficients are given in RGB order and reversed to match BGR memory.
            if (!image.IsRGB)
                coeffs = new[] { coeffs[2], coeffs[1], coeffs[0] };
            switch (image.Format)
            {
                case IppFormat.ippFormat_32f_C3:
                    IPP.ColorToGray_32f_C3C1R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder, coeffs);
                    break;
                case IppFormat.ippFormat_32f_C4:
                case IppFormat.ippFormat_32f_AC4:
                    IPP.ColorToGray_32f_AC4C1R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder, coeffs);
                    break;
                case IppFormat.ippFormat_16u_C3:
                    IPP.ColorToGray_16u_C3C1R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder, coeffs);
                    break;
                case IppFormat.ippFormat_16u_C4:
                case IppFormat.ippFormat_16u_AC4:
                    IPP.ColorToGray_16u_AC4C1R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder, coeffs);
                    break;
                case IppFormat.ippFormat_8u_C3:
                    IPP.ColorToGray_8u_C3C1R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder, coeffs);
                    break;
                case IppFormat.ippFormat_8u_C4:
                case IppFormat.ippFormat_8u_AC4:
                    IPP.ColorToGray_8u_AC4C1R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder, coeffs);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public static IppImage RGBToLab(IppImage image)
        {
            var dst = new IppImage(image.Width, image.Height, image.Format, image.BorderInMem, image.IsRGB, "1");
            if (image.Format == IppFormat.ippFormat_32f_C3)
            {
                IPP.RGBToLab_32f_C3R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
            }
            else
                throw new NotImplementedException();
            return dst;
        }

        public static IppImage LabToRGB(IppImage image)
        {
            var dst = new IppImage(image.Width, image.Height, image.Format, image.BorderInMem, image.IsRGB, "1");
            if (image.Format == IppFormat.ippFormat_32f_C3)
            {
                IPP.LabToRGB_32f_C3R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
            }
            else
                throw new NotImplementedException();
            return dst;
        }

        #endregion

        #region Advanced

        public static IppImage LinearRGB(IppImage image)
        {
            var dst = new IppImage(image.Width, image.Height, image.Format, image.BorderInMem, image.IsRGB, "1");
            switch (image.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.SRGBToRGB_32f_C1R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.SRGBToRGB_32f_C3R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.SRGBToRGB_32f_C4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.SRGBToRGB_32f_AC4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_16u_C1:
                    IPP.SRGBToRGB_16u_C1R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_16u_C3:
                    IPP.SRGBToRGB_16u_C3R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_16u_C4:
                    IPP.SRGBToRGB_16u_C4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_16u_AC4:
                    IPP.SRGBToRGB_16u_AC4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }

            return dst;
        }

        public static IppImage sRGB(IppImage image)
        {
            var dst = new IppImage(image.Width, image.Height, image.Format, image.BorderInMem, image.IsRGB, "1");
            switch (image.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.RGBToSRGB_32f_C1R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.RGBToSRGB_32f_C3R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.RGBToSRGB_32f_C4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_32f_AC4:
                    IPP.RGBToSRGB_32f_AC4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_16u_C1:
                    IPP.RGBToSRGB_16u_C1R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_16u_C3:
                    IPP.RGBToSRGB_16u_C3R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_16u_C4:
                    IPP.RGBToSRGB_16u_C4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                case IppFormat.ippFormat_16u_AC4:
                    IPP.RGBToSRGB_16u_AC4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public static IppImage Convert(IppImage image, IppFormat format, bool swapChannels = false)
        {
            // Swapping channels flips the channel order recorded in the result.
            var dst = new IppImage(image.Width, image.Height, format, image.BorderInMem, swapChannels ? !image.IsRGB : image.IsRGB, "1");
            IPP.Convert(image, image.Stride, image.Format, dst, dst.Stride, dst.Format, dst.BoundsWithBorder, swapChannels);
            return dst;
        }

        public IppImage Clone(bool copyData = true)
        {
            var dst = new IppImage(Width, Height, Format, BorderInMem, IsRGB, "1");
            // Clone(false) keeps the size, format and border but leaves the pixels unset.
            if (copyData)
                dst.Set(this);
            return dst;
        }

        /// <summary>
        /// Returns null for an empty sequence. Otherwise the first image is copied and the rest are
        /// added onto that copy, so the inputs are not modified.
        /// </summary>
        public static IppImage CreateSum(IEnumerable<IppImage> images)
        {
            var e = images.GetEnumerator();
            if (e.MoveNext())
            {
                var result = e.Current.Clone();
                while (e.MoveNext())
                    result.Add(e.Current);
                return result;
            }
            return null;
        }

        #endregion

        #region Scaling
        public static IppImage ResizeNearest(IppImage image, Int32Size size)
        {
            // The output has no border. The source is read over its visible Size only, and edges
            // are replicated.
            var output = new IppImage(size.Width, size.Height, image.Format, 0, image.IsRGB, "1");
            var channels = IPP.GetChannelCount(image.Format);
            switch (image.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                case IppFormat.ippFormat_32f_C3:
                case IppFormat.ippFormat_32f_C4:
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Resize_32f(image, image.Size, image.Stride, output, output.Size, output.Stride, new Int32Point(0, 0), output.Size, channels, IppiInterpolationType.ippNearest, 1f / 3, 1f / 3, 3, IppiBorderType.ippBorderRepl);
                    break;
                case IppFormat.ippFormat_16u_C1:
                case IppFormat.ippFormat_16u_C3:
                case IppFormat.ippFormat_16u_C4:
                case IppFormat.ippFormat_16u_AC4:
                    IPP.Resize_16u(image, image.Size, image.Stride, output, output.Size, output.Stride, new Int32Point(0, 0), output.Size, channels, IppiInterpolationType.ippNearest, 1f / 3, 1f / 3, 3, IppiBorderType.ippBorderRepl);
                    break;
                case IppFormat.ippFormat_16s_C1:
                case IppFormat.ippFormat_16s_C3:
                case IppFormat.ippFormat_16s_C4:
                case IppFormat.ippFormat_16s_AC4:
                    IPP.Resize_16s(image, image.Size, image.Stride, output, output.Size, output.Stride, new Int32Point(0, 0), output.Size, channels, IppiInterpolationType.ippNearest, 1f / 3, 1f / 3, 3, IppiBorderType.ippBorderRepl);
                    break;
                case IppFormat.ippFormat_8u_C1:
                case IppFormat.ippFormat_8u_C3:
                case IppFormat.ippFormat_8u_C4:
                case IppFormat.ippFormat_8u_AC4:
                    IPP.Resize_8u(image, image.Size, image.Stride, output, output.Size, output.Stride, new Int32Point(0, 0), output.Size, channels, IppiInterpolationType.ippNearest, 1f / 3, 1f / 3, 3, IppiBorderType.ippBorderRepl);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return output;
        }

        public static IppImage ResizeLinear(IppImage image, Int32Size size)
        {
            var output = new IppImage(size.Width, size.Height, image.Format, 0, image.IsRGB, "1");
            var channels = IPP.GetChannelCount(image.Format);
            switch (image.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                case IppFormat.ippFormat_32f_C3:
                case IppFormat.ippFormat_32f_C4:
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Resize_32f(image, image.Size, image.Stride, output, output.Size, output.Stride, new Int32Point(0, 0), output.Size, channels, IppiInterpolationType.ippLinear, 1f / 3, 1f / 3, 3, IppiBorderType.ippBorderRepl);
                    break;
                case IppFormat.ippFormat_16u_C1:
                case IppFormat.ippFormat_16u_C3:
                case IppFormat.ippFormat_16u_C4:
                case IppFormat.ippFormat_16u_AC4:
                    IPP.Resize_16u(image, image.Size, image.Stride, output, output.Size, output.Stride, new Int32Point(0, 0), output.Size, channels, IppiInterpolationType.ippLinear, 1f / 3, 1f / 3, 3, IppiBorderType.ippBorderRepl);
                    break;
                case IppFormat.ippFormat_16s_C1:
                case IppFormat.ippFormat_16s_C3:
                case IppFormat.ippFormat_16s_C4:
                case IppFormat.ippFormat_16s_AC4:
                    IPP.Resize_16s(image, image.Size, image.Stride, output, output.Size, output.Stride, new Int32Point(0, 0), output.Size, channels, IppiInterpolationType.ippLinear, 1f / 3, 1f / 3, 3, IppiBorderType.ippBorderRepl);
                    break;
                case IppFormat.ippFormat_8u_C1:
                case IppFormat.ippFormat_8u_C3:
                case IppFormat.ippFormat_8u_C4:
                case IppFormat.ippFormat_8u_AC4:
                    IPP.Resize_8u(image, image.Size, image.Stride, output, output.Size, output.Stride, new Int32Point(0, 0), output.Size, channels, IppiInterpolationType.ippLinear, 1f / 3, 1f / 3, 3, IppiBorderType.ippBorderRepl);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return output;
        }

        /// <summary>
        /// b and c set the shape of the cubic kernel. Other modes pass one third for both, but
        /// those modes do not use them.
        /// </summary>
        public static IppImage ResizeCubic(IppImage image, Int32Size size, float b = 1f / 3, float c = 1f / 3)
        {
            var output = new IppImage(size.Width, size.Height, image.Format, 0, image.IsRGB, "1");
            var channels = IPP.GetChannelCount(image.Format);
            switch (image.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                case IppFormat.ippFormat_32f_C3:
                case IppFormat.ippFormat_32f_C4:
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Resize_32f(image, image.Size, image.Stride, output, output.Size, output.Stride, new Int32Point(0, 0), output.Size, channels, IppiInterpolationType.ippCubic, b, c, 3, IppiBorderType.ippBorderRepl);
                    break;
                case IppFormat.ippFormat_16u_C1:
                case IppFormat.ippFormat_16u_C3:
                case IppFormat.ippFormat_16u_C4:
                case IppFormat.ippFormat_16u_AC4:
                    IPP.Resize_16u(image, image.Size, image.Stride, output, output.Size, output.Stride, new Int32Point(0, 0), output.Size, channels, IppiInterpolationType.ippCubic, b, c, 3, IppiBorderType.ippBorderRepl);
                    break;
                case IppFormat.ippFormat_16s_C1:
                case IppFormat.ippFormat_16s_C3:
                case IppFormat.ippFormat_16s_C4:
                case IppFormat.ippFormat_16s_AC4:
                    IPP.Resize_16s(image, image.Size, image.Stride, output, output.Size, output.Stride, new Int32Point(0, 0), output.Size, channels, IppiInterpolationType.ippCubic, b, c, 3, IppiBorderType.ippBorderRepl);
                    break;
                case IppFormat.ippFormat_8u_C1:
                case IppFormat.ippFormat_8u_C3:
                case IppFormat.ippFormat_8u_C4:
                case IppFormat.ippFormat_8u_AC4:
                    IPP.Resize_8u(image, image.Size, image.Stride, output, output.Size, output.Stride, new Int32Point(0, 0), output.Size, channels, IppiInterpolationType.ippCubic, b, c, 3, IppiBorderType.ippBorderRepl);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return output;
        }

        public static IppImage ResizeLanczos(IppImage image, Int32Size size, int numLobes = 3)
        {
            var output = new IppImage(size.Width, size.Height, image.Format, 0, image.IsRGB, "1");
            var channels = IPP.GetChannelCount(image.Format);
            switch (image.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                case IppFormat.ippFormat_32f_C3:
                case IppFormat.ippFormat_32f_C4:
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Resize_32f(image, image.Size, image.Stride, output, output.Size, output.Stride, new Int32Point(0, 0), output.Size, channels, IppiInterpolationType.ippLanczos, 1f / 3, 1f / 3, numLobes, IppiBorderType.ippBorderRepl);
                    break;
                case IppFormat.ippFormat_16u_C1:
                case IppFormat.ippFormat_16u_C3:
                case IppFormat.ippFormat_16u_C4:
                case IppFormat.ippFormat_16u_AC4:
                    IPP.Resize_16u(image, image.Size, image.Stride, output, output.Size, output.Stride, new Int32Point(0, 0), output.Size, channels, IppiInterpolationType.ippLanczos, 1f / 3, 1f / 3, numLobes, IppiBorderType.ippBorderRepl);
                    break;
                case IppFormat.ippFormat_16s_C1:
                case IppFormat.ippFormat_16s_C3:
                case IppFormat.ippFormat_16s_C4:
                case IppFormat.ippFormat_16s_AC4:
                    IPP.Resize_16s(image, image.Size, image.Stride, output, output.Size, output.Stride, new Int32Point(0, 0), output.Size, channels, IppiInterpolationType.ippLanczos, 1f / 3, 1f / 3, numLobes, IppiBorderType.ippBorderRepl);
                    break;
                case IppFormat.ippFormat_8u_C1:
                case IppFormat.ippFormat_8u_C3:
                case IppFormat.ippFormat_8u_C4:
                case IppFormat.ippFormat_8u_AC4:
                    IPP.Resize_8u(image, image.Size, image.Stride, output, output.Size, output.Stride, new Int32Point(0, 0), output.Size, channels, IppiInterpolationType.ippLanczos, 1f / 3, 1f / 3, numLobes, IppiBorderType.ippBorderRepl);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return output;
        }

        public static IppImage ResizeSuper(IppImage image, Int32Size size)
        {
            var output = new IppImage(size.Width, size.Height, image.Format, 0, image.IsRGB, "1");
            var channels = IPP.GetChannelCount(image.Format);
            switch (image.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                case IppFormat.ippFormat_32f_C2:
                case IppFormat.ippFormat_32f_C3:
                case IppFormat.ippFormat_32f_C4:
                case IppFormat.ippFormat_32f_AC4:
                    IPP.Resize_32f(image, image.Size, image.Stride, output, output.Size, output.Stride, new Int32Point(0, 0), output.Size, channels, IppiInterpolationType.ippSuper, 1f/3, 1f/3, 3, IppiBorderType.ippBorderRepl);
                    break;
                case IppFormat.ippFormat_16u_C1:
                case IppFormat.ippFormat_16u_C2:
                case IppFormat.ippFormat_16u_C3:
                case IppFormat.ippFormat_16u_C4:
                case IppFormat.ippFormat_16u_AC4:
                    IPP.Resize_16u(image, image.Size, image.Stride, output, output.Size, output.Stride, new Int32Point(0, 0), output.Size, channels, IppiInterpolationType.ippSuper, 1f / 3, 1f / 3, 3, IppiBorderType.ippBorderRepl);
                    break;
                case IppFormat.ippFormat_16s_C1:
                case IppFormat.ippFormat_16s_C2:
                case IppFormat.ippFormat_16s_C3:
                case IppFormat.ippFormat_16s_C4:
                case IppFormat.ippFormat_16s_AC4:
                    IPP.Resize_16s(image, image.Size, image.Stride, output, output.Size, output.Stride, new Int32Point(0, 0), output.Size, channels, IppiInterpolationType.ippSuper, 1f / 3, 1f / 3, 3, IppiBorderType.ippBorderRepl);
                    break;
                case IppFormat.ippFormat_8u_C1:
                case IppFormat.ippFormat_8u_C2:
                case IppFormat.ippFormat_8u_C3:
                case IppFormat.ippFormat_8u_C4:
                case IppFormat.ippFormat_8u_AC4:
                    IPP.Resize_8u(image, image.Size, image.Stride, output, output.Size, output.Stride, new Int32Point(0, 0), output.Size, channels, IppiInterpolationType.ippSuper, 1f / 3, 1f / 3, 3, IppiBorderType.ippBorderRepl);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return output;
        }

        #endregion

        #region Filtering

        public static IppImage FilterSeparable(IppImage image, float[] kernel, IppiBorderType borderType = IppiBorderType.ippBorderRepl, params float[] borderValue)
        {
            return FilterSeparable(image, kernel, kernel, borderType, borderValue);
        }

        /// <summary>
        /// Convolves the image with kernelX along the rows and kernelY along the columns. The
        /// border type tells how pixels outside the image are made up.
        /// </summary>
        public static unsafe IppImage FilterSeparable(IppImage image, float[] kernelX, float[] kernelY, IppiBorderType borderType = IppiBorderType.ippBorderRepl, params float[] borderValue)
        {
            var dst = new IppImage(image.Width, image.Height, image.Format, image.BorderInMem, image.IsRGB, "1");
            switch (image.Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    fixed (float* pKerX = kernelX, pKerY = kernelY)
                        IPP.FilterSeparable_32f_C1R(image, image.Stride, dst, dst.Stride, dst.Bounds, (IntPtr)pKerX, kernelX.Length, (IntPtr)pKerY, kernelY.Length, borderType);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public static IppImage BoxFilter(IppImage image, int radius, IppiBorderType borderType = IppiBorderType.ippBorderRepl, params float[] borderValue)
        {
            var dst = new IppImage(image.Width, image.Height, image.Format, image.BorderInMem, image.IsRGB, "1");
            var size = new Int32Size(radius * 2 + 1, radius * 2 + 1);
            switch (image.Format)
            {
                case IppFormat.ippFormat_8u_C1:
                    IPP.FilterBoxBorder_8u_C1R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder, size, borderType, 0);
                    break;
                case IppFormat.ippFormat_8u_C3:
                    IPP.FilterBoxBorder_8u_C3R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder, size, borderType, new byte[3]);
                    break;
                case IppFormat.ippFormat_8u_C4:
                    IPP.FilterBoxBorder_8u_C4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder, size, borderType, new byte[4]);
                    break;
                case IppFormat.ippFormat_32f_C1:
                    IPP.FilterBoxBorder_32f_C1R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder, size, borderType, ParamToFloat(borderValue));
                    break;
                case IppFormat.ippFormat_32f_C4:
                    IPP.FilterBoxBorder_32f_C4R(image, image.Stride, dst, dst.Stride, dst.BoundsWithBorder, size, borderType, ParamExpandTo(borderValue, 4));
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        #endregion

        #region Morphology

        public IppImage MorphOpen(byte[,] mask)
        {
            var dst = Clone(false);
            // The mask's first dimension is taken as width and its second as height.
            var size = new Int32Size(mask.GetLength(0), mask.GetLength(1));
            switch (Format)
            {
                case IppFormat.ippFormat_8u_C1:
                    IPP.MorphOpen_8u_C1R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, 0);
                    break;
                case IppFormat.ippFormat_8u_C3:
                    IPP.MorphOpen_8u_C3R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, new byte[3]);
                    break;
                case IppFormat.ippFormat_8u_C4:
                case IppFormat.ippFormat_8u_AC4:
                    IPP.MorphOpen_8u_C4R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, new byte[4]);
                    break;
                case IppFormat.ippFormat_16u_C1:
                    IPP.MorphOpen_16u_C1R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, 0);
                    break;
                case IppFormat.ippFormat_32f_C1:
                    IPP.MorphOpen_32f_C1R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, 0f);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.MorphOpen_32f_C3R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, new float[3]);
                    break;
                case IppFormat.ippFormat_32f_C4:
                case IppFormat.ippFormat_32f_AC4:
                    IPP.MorphOpen_32f_C4R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, new float[4]);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public IppImage MorphClose(byte[,] mask)
        {
            var dst = Clone(false);
            var size = new Int32Size(mask.GetLength(0), mask.GetLength(1));
            switch (Format)
            {
                case IppFormat.ippFormat_8u_C1:
                    IPP.MorphClose_8u_C1R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, 0);
                    break;
                case IppFormat.ippFormat_8u_C3:
                    IPP.MorphClose_8u_C3R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, new byte[3]);
                    break;
                case IppFormat.ippFormat_8u_C4:
                case IppFormat.ippFormat_8u_AC4:
                    IPP.MorphClose_8u_C4R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, new byte[4]);
                    break;
                case IppFormat.ippFormat_16u_C1:
                    IPP.MorphClose_16u_C1R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, 0);
                    break;
                case IppFormat.ippFormat_32f_C1:
                    IPP.MorphClose_32f_C1R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, 0f);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.MorphClose_32f_C3R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, new float[3]);
                    break;
                case IppFormat.ippFormat_32f_C4:
                case IppFormat.ippFormat_32f_AC4:
                    IPP.MorphClose_32f_C4R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, new float[4]);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public IppImage MorphDilate(byte[,] mask)
        {
            var dst = Clone(false);
            var size = new Int32Size(mask.GetLength(0), mask.GetLength(1));
            switch (Format)
            {
                case IppFormat.ippFormat_8u_C1:
                    IPP.MorphDilate_8u_C1R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, 0);
                    break;
                case IppFormat.ippFormat_8u_C3:
                    IPP.MorphDilate_8u_C3R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, new byte[3]);
                    break;
                case IppFormat.ippFormat_8u_C4:
                case IppFormat.ippFormat_8u_AC4:
                    IPP.MorphDilate_8u_C4R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, new byte[4]);
                    break;
                case IppFormat.ippFormat_16u_C1:
                    IPP.MorphDilate_16u_C1R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, 0);
                    break;
                case IppFormat.ippFormat_32f_C1:
                    IPP.MorphDilate_32f_C1R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, 0f);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.MorphDilate_32f_C3R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, new float[3]);
                    break;
                case IppFormat.ippFormat_32f_C4:
                case IppFormat.ippFormat_32f_AC4:
                    IPP.MorphDilate_32f_C4R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, new float[4]);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public IppImage MorphErode(byte[,] mask)
        {
            var dst = Clone(false);
            var size = new Int32Size(mask.GetLength(0), mask.GetLength(1));
            switch (Format)
            {
                case IppFormat.ippFormat_8u_C1:
                    IPP.MorphErode_8u_C1R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, 0);
                    break;
                case IppFormat.ippFormat_8u_C3:
                    IPP.MorphErode_8u_C3R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, new byte[3]);
                    break;
                case IppFormat.ippFormat_8u_C4:
                case IppFormat.ippFormat_8u_AC4:
                    IPP.MorphErode_8u_C4R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, new byte[4]);
                    break;
                case IppFormat.ippFormat_16u_C1:
                    IPP.MorphErode_16u_C1R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, 0);
                    break;
                case IppFormat.ippFormat_32f_C1:
                    IPP.MorphErode_32f_C1R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, 0f);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.MorphErode_32f_C3R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, new float[3]);
                    break;
                case IppFormat.ippFormat_32f_C4:
                case IppFormat.ippFormat_32f_AC4:
                    IPP.MorphErode_32f_C4R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, new float[4]);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public IppImage MorphGradient(byte[,] mask)
        {
            var dst = Clone(false);
            var size = new Int32Size(mask.GetLength(0), mask.GetLength(1));
            switch (Format)
            {
                case IppFormat.ippFormat_8u_C1:
                    IPP.MorphGradient_8u_C1R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, 0);
                    break;
                case IppFormat.ippFormat_8u_C3:
                    IPP.MorphGradient_8u_C3R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, new byte[3]);
                    break;
                case IppFormat.ippFormat_8u_C4:
                case IppFormat.ippFormat_8u_AC4:
                    IPP.MorphGradient_8u_C4R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, new byte[4]);
                    break;
                case IppFormat.ippFormat_16u_C1:
                    IPP.MorphGradient_16u_C1R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, 0);
                    break;
                case IppFormat.ippFormat_32f_C1:
                    IPP.MorphGradient_32f_C1R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, 0f);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.MorphGradient_32f_C3R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, new float[3]);
                    break;
                case IppFormat.ippFormat_32f_C4:
                case IppFormat.ippFormat_32f_AC4:
                    IPP.MorphGradient_32f_C4R(this, Stride, dst, dst.Stride, dst.BoundsWithBorder, mask, size, IppiBorderType.ippBorderRepl, new float[4]);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public IppImage MorphOpen(int maskSize, bool circular)
        {
            var m = circular ? BrushBuilder.CreateDiscMask(maskSize) : BrushBuilder.CreateSquareMask(maskSize);
            return MorphOpen(m);
        }

        public IppImage MorphClose(int maskSize, bool circular)
        {
            var m = circular ? BrushBuilder.CreateDiscMask(maskSize) : BrushBuilder.CreateSquareMask(maskSize);
            return MorphClose(m);
        }

        public IppImage MorphDilate(int maskSize, bool circular)
        {
            var m = circular ? BrushBuilder.CreateDiscMask(maskSize) : BrushBuilder.CreateSquareMask(maskSize);
            return MorphDilate(m);
        }

        public IppImage MorphErode(int maskSize, bool circular)
        {
            var m = circular ? BrushBuilder.CreateDiscMask(maskSize) : BrushBuilder.CreateSquareMask(maskSize);
            return MorphErode(m);
        }

        public IppImage MorphGradient(int maskSize, bool circular)
        {
            var m = circular ? BrushBuilder.CreateDiscMask(maskSize) : BrushBuilder.CreateSquareMask(maskSize);
            return MorphGradient(m);
        }

        #endregion

        #region Pyramids

        public IppImage PyrDown(float[] kernel)
        {
            // Odd sizes round up. For example, 5 × 3 becomes 3 × 2.
            var dstSize = new Int32Size((Width + 1)/2, (Height + 1)/2);
            var dst = new IppImage(dstSize.Width, dstSize.Height, Format, 0, IsRGB, "1");
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.PyramidLayerDown_32f_C1R(this, Size, Stride, dst, dst.Size, dst.Stride, kernel.Length, kernel);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.PyramidLayerDown_32f_C3R(this, Size, Stride, dst, dst.Size, dst.Stride, kernel.Length, kernel);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        public IppImage PyrUp(float[] kernel, Int32Size dstSize = default(Int32Size))
        {
            // The default is double the size. A caller rebuilding a level passes the exact size,
            // since the level above may have been odd.
            if (dstSize == default(Int32Size))
                dstSize = new Int32Size(Width*2, Height*2);
            var dst = new IppImage(dstSize.Width, dstSize.Height, Format, 0, IsRGB, "1");
            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.PyramidLayerUp_32f_C1R(this, Size, Stride, dst, dst.Size, dst.Stride, kernel.Length, kernel);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.PyramidLayerUp_32f_C3R(this, Size, Stride, dst, dst.Size, dst.Stride, kernel.Length, kernel);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return dst;
        }

        /// <summary>
        /// Each level halves the previous one, rounding up. Without copySelf, level 0 is this same
        /// instance, and the caller must not dispose it separately. Formats other than 32f C1 and
        /// C3 leave the upper levels unfilled.
        /// </summary>
        public IppImage[] GaussianPyramid(float[] kernel, bool copySelf, int maxLevels = int.MaxValue)
        {
            var nLevels = System.Math.Min(maxLevels, MathHelper.PyramidLevelCount(Size));
            var pyramid = new IppImage[nLevels];
            var pyramidPtr = new IntPtr[nLevels];
            var pyramidStride = new int[nLevels];

            for (var i = 0; i < nLevels; i++)
            {
                if (i == 0)
                    pyramid[i] = copySelf ? Clone() : this;
                else
                    pyramid[i] = new IppImage((pyramid[i - 1].Width + 1) / 2, (pyramid[i-1].Height + 1) / 2, pyramid[i-1].Format, 0, pyramid[i - 1].IsRGB, "1");
                pyramidPtr[i] = pyramid[i].Buffer;
                pyramidStride[i] = pyramid[i].Stride;
            }

            switch (Format)
            {
                case IppFormat.ippFormat_32f_C1:
                    IPP.GaussianPyramid_32f_C1R(pyramidPtr, pyramidStride, Size, nLevels, kernel, kernel.Length);
                    break;
                case IppFormat.ippFormat_32f_C3:
                    IPP.GaussianPyramid_32f_C3R(pyramidPtr, pyramidStride, Size, nLevels, kernel, kernel.Length);
                    break;
            }

            return pyramid;
        }

        public IppImage[] GaussianPyramid(short[] kernel, bool copySelf, int maxLevels = int.MaxValue)
        {
            var nLevels = System.Math.Min(maxLevels, MathHelper.PyramidLevelCount(Size));
            var pyramid = new IppImage[nLevels];
            var pyramidPtr = new IntPtr[nLevels];
            var pyramidStride = new int[nLevels];

            for (var i = 0; i < nLevels; i++)
            {
                if (i == 0)
                    pyramid[i] = copySelf ? Clone() : this;
                else
                    pyramid[i] = new IppImage((pyramid[i - 1].Width + 1) / 2, (pyramid[i - 1].Height + 1) / 2, pyramid[i - 1].Format, 0, pyramid[i - 1].IsRGB, "1");
                pyramidPtr[i] = pyramid[i].Buffer;
                pyramidStride[i] = pyramid[i].Stride;
            }

            switch (Format)
            {
                case IppFormat.ippFormat_8u_C1:
                    IPP.GaussianPyramid_8u_C1R(pyramidPtr, pyramidStride, Size, nLevels, kernel, kernel.Length);
                    break;
                case IppFormat.ippFormat_8u_C3:
                    IPP.GaussianPyramid_8u_C3R(pyramidPtr, pyramidStride, Size, nLevels, kernel, kernel.Length);
                    break;
                case IppFormat.ippFormat_16u_C1:
                    IPP.GaussianPyramid_16u_C1R(pyramidPtr, pyramidStride, Size, nLevels, kernel, kernel.Length);
                    break;
                case IppFormat.ippFormat_16u_C3:
                    IPP.GaussianPyramid_16u_C3R(pyramidPtr, pyramidStride, Size, nLevels, kernel, kernel.Length);
                    break;
            }

            return pyramid;
        }

        public IppImage[] LaplacianPyramid(float[] kernel, int maxLevels = int.MaxValue)
        {
            var nLevels = System.Math.Min(maxLevels, MathHelper.PyramidLevelCount(Size));
            // Each level becomes itself minus the next coarser level upsampled to its size. The
            // last level stays a Gaussian level.
            var pyramid = GaussianPyramid(kernel, true, maxLevels); // clone first level

            for (var i = 0; i < nLevels - 1; i++)
                pyramid[i].Subtract(pyramid[i + 1].PyrUp(kernel, pyramid[i].Size));
            
            return pyramid;
        }

        public static IppImage[] LaplacianPyramid(IppImage[] gPyr, float[] kernel, int maxLevels = int.MaxValue, bool cloneLastLevel = true)
        {
            var nLevels = System.Math.Min(maxLevels, gPyr.Length);
            var pyramid = new IppImage[nLevels];

            for (var i = 0; i < nLevels - 1; i++)
                pyramid[i] = Subtract(gPyr[i], gPyr[i + 1].PyrUp(kernel, gPyr[i].Size));
            // The coarsest level is a copy unless cloneLastLevel is false, in which case it is
            // shared with gPyr.
            pyramid[nLevels - 1] = cloneLastLevel ? gPyr[nLevels - 1].Clone(true) : gPyr[nLevels - 1];

            return pyramid;
        }

        public static IppImage[] CreatePyramid(IppFormat format, Int32Size size, int maxLevels = int.MaxValue)
        {
            var nLevels = System.Math.Min(maxLevels, MathHelper.PyramidLevelCount(size));
            var pyramid = new IppImage[nLevels];
            pyramid[0] = new IppImage(size.Width, size.Height, format, 0, true, "1");
            for (var i = 1; i < nLevels; i++)
            {
                pyramid[i] = new IppImage((pyramid[i - 1].Width + 1) / 2, (pyramid[i - 1].Height + 1) / 2, format, 0, true, "1");
            }

            return pyramid;
        }

        /// <summary>
        /// Reconstruction runs from the coarsest level to the finest, adding each upsampled result
        /// to the next level.
        /// </summary>
        public static IppImage CreateFromLaplacianPyramid(IppImage[] laplacianPyramid, float[] kernel, bool disposePyramid = false)
        {
            var nLevels = laplacianPyramid.Length;

            // This path adds into the pyramid's own images and disposes each coarser level once it
            // has been used. Level 0 is returned, and the array is left holding disposed images.
            if (disposePyramid)
            {
                for (var i = nLevels - 2; i >= 0; i--)
                {
                    laplacianPyramid[i].Add(laplacianPyramid[i + 1].PyrUp(kernel, laplacianPyramid[i].Size));
                    laplacianPyramid[i + 1].Dispose();
                }

                return laplacianPyramid[0];
            }

            var output = laplacianPyramid[nLevels - 1];
            for (var i = nLevels - 2; i >= 0; i--)
                output = Add(laplacianPyramid[i], output.PyrUp(kernel, laplacianPyramid[i].Size));

            return output;
        }
        #endregion

        #region Border Copy
        public static IppImage Crop(IppImage source, Int32Rect cropRect, bool copyPixels = true)
        {
            var srcBorderRect = source.BoundsWithBorder;
            // The crop is clipped to the source including its border, so the view never reaches
            // outside memory.
            cropRect = cropRect.Intersect(srcBorderRect);
            return Create(source, cropRect, copyPixels: copyPixels);
        }

        public static IppImage CropBorder(IppImage source, Int32Rect cropRect, IppiBorderType borderType = IppiBorderType.ippBorderConst)
        {
            // Parts of cropRect outside the source stay unset in dst. Only the overlap is copied.
            var finalRect = source.BoundsWithBorder.Intersect(cropRect);
            var isEmpty = finalRect.IsEmpty;
            // With no overlap, a blank image of the requested size is returned, or null for
            // ippBorderDefault.
            if (isEmpty)
            {
                if (borderType != IppiBorderType.ippBorderDefault)
                    return new IppImage(cropRect.Width, cropRect.Height, source.Format, 0, source.IsRGB, "1");
                return null;
            }

            var dst = new IppImage(cropRect.Width, cropRect.Height, source.Format, 0, source.IsRGB, "1");
            var srcX = finalRect.X;
            var srcY = finalRect.Y;
            // This is the position of the overlap inside dst. For example, cropRect.X = -4 and
            // overlap X = 0 give dstX = 4.
            var dstX = finalRect.X - cropRect.X;
            var dstY = finalRect.Y - cropRect.Y;
            IPP.Copy(source[srcX, srcY], source.Stride, dst[dstX, dstY], dst.Stride, finalRect.OffsetTo(0, 0), source.Format);
            return dst;
        }


        public static IppImage CreateStitch(IList<IppImage> sources, IList<Int32Point> offsets, Int32Rect roiRect)
        {
            var weights = new List<IppImage>();
            var masks = new List<IppImage>();
            var imageRect = new List<Int32Rect>();
            for (var index = 0; index < sources.Count; index++)
            {
                // This is where the source lands in stitch coordinates. Sources that do not reach
                // roiRect are skipped.
                var location = sources[index].BoundsWithBorder.Offset(offsets[index].X, offsets[index].Y);
                var finalLocation = location.Intersect(roiRect);
                
                if (finalLocation.IsEmpty)
                    continue;

                imageRect.Add(location.Offset(-roiRect.X, -roiRect.Y));
                // The mask is a constant 1 with half the source's border. For example, a border of
                // 8 gives 4.
                var singleChannel = new IppImage(sources[index].Width, sources[index].Height, IppFormat.ippFormat_32f_C1,
                    new Int32Thickness(sources[index].BorderInMem.Left/2, sources[index].BorderInMem.Top/2, sources[index].BorderInMem.Right/2, sources[index].BorderInMem.Bottom/2), true, "1");
                IPP.Set_32f_C1R(1f, singleChannel, singleChannel.Stride, singleChannel.BoundsWithBorder);
                
                // Need to add a border to the mask or any pixel near the border of the result images will appear like black pixels
                var mask = CropBorder(singleChannel, roiRect.Offset(-offsets[index].X, -offsets[index].Y), IppiBorderType.ippBorderConst);
                var cropped = CropBorder(sources[index], roiRect.Offset(-offsets[index].X, -offsets[index].Y), IppiBorderType.ippBorderConst);
                // Blending works on 32-bit float three-channel data. The result is converted back
                // to the first source's format.
                var imageTemp = Convert(cropped, IppFormat.ippFormat_32f_C3, false);
                cropped.Dispose();
                weights.Add(imageTemp);
                masks.Add(mask);
                singleChannel.Dispose();
            }
            
            if (weights.Count == 0) 
                return null;
            // A single contributor needs no blending and is just cropped to roiRect.
            if (weights.Count == 1) 
                return Convert(Crop(weights[0], roiRect), sources[0].Format, false);
            return Convert(ExposureFusion.Blend(weights.ToArray(), masks.ToArray(), false, false), sources[0].Format, false);
        }


        #endregion
    }
}
