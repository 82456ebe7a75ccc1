/*
 * Extension methods for WPF bitmaps. They read EXIF orientation, capture date and ICC colour
 * contexts; strip or add format converters; and copy, blend and draw pixel rectangles into
 * WriteableBitmap back buffers. Other members extract single channels, walk images row by row,
 * split rectangles into tiles, analyse pixel content and encode to files. Every write into a back
 * buffer follows the same order: Lock, write at the byte offset from OffsetTo, AddDirtyRect,
 * Unlock. Stride and size arithmetic goes through BufferStride and BufferSize, and full-image
 * rectangles come from Bounds. Reflection handles resolved once in the static constructor are
 * shared by ChannelCount, SafeHandle and LockCount.
 */
using System;
using System.Collections.Generic;
using System.Colorimetry;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.Imaging.Helpers;
using Telranix.SolneVo.Imaging.Memory;
using Microsoft.Win32.SafeHandles;

namespace System.Windows.Media.Imaging
{
	public static partial class BitmapSourceExtensions
	{
		// ICC signatures: 'mntr', 'prtr', 'CMYK', 'RGB '
		private const int MonitorDeviceClass = 0x6D6E7472;
		private const int PrinterDeviceClass = 0x70727472;
		private const int CmykColorSpace = 0x434D594B;
		private const int RgbColorSpace = 0x52474220;

		/// <summary>
		/// Fixed texts for ArgumentOutOfRangeException; the second is a composite format whose
		/// single placeholder receives the limit that was exceeded.
		/// </summary>
		private const string ValueMustBePositive = "Value must be positive.";
		private const string ValueOutOfRange = "Value is out of range: {0}.";

		/// <summary>
		/// Handle to BitmapSource's private WIC source field, read by SafeHandle; with
		/// LockCountField and ChannelCountCoreMethod it depends on WPF internals existing under
		/// these exact names.
		/// </summary>
		private static readonly FieldInfo WicSourceField;
		/// <summary>
		/// Private WPF method that ChannelCount calls through reflection to get the channel count
		/// WPF itself computes.
		/// </summary>
		private static readonly MethodInfo ChannelCountCoreMethod;
		/// <summary>
		/// Private lock counter of WriteableBitmap, read by LockCount.
		/// </summary>
		private static readonly FieldInfo LockCountField;
		private static AlignedMemoryBuffer _alignedBuffer;

		/// <summary>
		/// Runs once, before any member of the class is used, so every reflection handle is ready
		/// before the first extension call.
		/// </summary>
		static BitmapSourceExtensions()
		{
			_alignedBuffer = new AlignedMemoryBuffer(4, 4, 16, 16, 1, 1);
			Type bitmapSourceType = typeof(BitmapSource);
			// The lookups match private instance members by name; when a name is absent, GetField
			// or GetMethod returns null and the first method that uses the handle throws.
			WicSourceField = bitmapSourceType.GetField("_wicSource", BindingFlags.Instance | BindingFlags.NonPublic);
			ChannelCountCoreMethod = bitmapSourceType.GetMethod("GetChannelCountCore", BindingFlags.Instance | BindingFlags.NonPublic);
			LockCountField = typeof(WriteableBitmap).GetField("_lockCount", BindingFlags.Instance | BindingFlags.NonPublic);
		}

		/// <summary>
		/// Any exception raised while reading metadata is swallowed. A null frame, a frame without
		/// BitmapMetadata and a frame without an orientation tag all yield ExifOrientation.Normal.
		/// </summary>
		public static ExifOrientation GetOrientation(this BitmapSource frame)
		{
			if (frame != null)
			{
				try
				{
					if (frame.Metadata is BitmapMetadata metadata && metadata.TryGetExifOrientation(out ExifOrientation orientation))
					{
						return orientation;
					}
				}
				catch (Exception)
				{
				}
			}
			return ExifOrientation.Normal;
		}

		/// <summary>
		/// Returns default(DateTime) when the frame is null, has no BitmapMetadata, has no date or
		/// the text fails DateTime.TryParse under the current culture; callers can detect "no date"
		/// by comparing against default.
		/// </summary>
		public static DateTime GetDateTaken(this BitmapSource frame)
		{
			if (frame != null)
			{
				try
				{
					if (frame.Metadata is BitmapMetadata metadata)
					{
						string dateTaken = metadata.DateTaken;
						if (!string.IsNullOrEmpty(dateTaken) && DateTime.TryParse(dateTaken, out DateTime date))
						{
							return date;
						}
					}
				}
				catch (Exception)
				{
				}
			}
			return default(DateTime);
		}

		/// <summary>
		/// Returns the first embedded profile that IsValid accepts for the given pixel format, or
		/// null. The count check has its own try because reading ColorContexts can throw
		/// ArgumentException. The loop's catch encloses the whole foreach, so a profile that throws
		/// ends the search with null instead of moving on to the next one.
		/// </summary>
		public static ColorContext GetColorContext(this BitmapFrame frame, PixelFormat format)
		{
			try
			{
				if (frame == null || frame.ColorContexts == null || frame.ColorContexts.Count == 0)
				{
					return null;
				}
			}
			catch (ArgumentException)
			{
				return null;
			}
			try
			{
				foreach (ColorContext colorContext in frame.ColorContexts)
				{
					if (IsValid(colorContext, format))
					{
						return colorContext;
					}
				}
			}
			catch (Exception)
			{
			}
			return null;
		}

		/// <summary>
		/// Same search as the overload above, but it validates each profile against the frame's own
		/// Format.
		/// </summary>
		public static ColorContext GetColorContext(this BitmapFrame frame)
		{
			try
			{
				if (frame == null || frame.ColorContexts == null || frame.ColorContexts.Count == 0)
				{
					return null;
				}
			}
			catch (ArgumentException)
			{
				return null;
			}
			try
			{
				foreach (ColorContext colorContext in frame.ColorContexts)
				{
					if (IsValid(colorContext, frame.Format))
					{
						return colorContext;
					}
				}
			}
			catch (Exception)
			{
			}
			return null;
		}

		/// <summary>
		/// Collects every valid profile instead of the first. Each profile is checked inside its
		/// own try, so one that throws is skipped and the rest are still tested. The result is
		/// never null: it is an empty list when nothing qualifies. A null format means the frame's
		/// own format.
		/// </summary>
		public static List<ColorContext> GetColorContexts(this BitmapFrame frame, PixelFormat? format = null)
		{
			List<ColorContext> contexts = new List<ColorContext>();
			try
			{
				if (frame == null || frame.ColorContexts == null || frame.ColorContexts.Count == 0)
				{
					return contexts;
				}
			}
			catch (ArgumentException)
			{
				return contexts;
			}
			PixelFormat pixelFormat = format ?? frame.Format;
			foreach (ColorContext colorContext in frame.ColorContexts)
			{
				try
				{
					if (IsValid(colorContext, pixelFormat))
					{
						contexts.Add(colorContext);
					}
				}
				catch (Exception)
				{
				}
			}
			return contexts;
		}

		public static bool IsSRGB(this ColorContext cc)
		{
			if (cc == null)
			{
				return true;
			}
			if (cc.ProfileUri?.OriginalString?.Contains("sRGB") == true)
			{
				return true;
			}
			try
			{
				ICCProfile profile = AsICCProfile(cc);
				if (profile != null && !string.IsNullOrEmpty(profile.Description))
				{
					string description = profile.Description.ToLowerInvariant();
					if (description == "c2" && profile.Copyright == "IX" && profile.Creator == "lcms")
					{
						return true;
					}
					return description.Contains("srgb");
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// Same tests as IsSRGB, with one extra exact description accepted as close enough to sRGB;
		/// a profile that fails to load or has an empty description still yields false.
		/// </summary>
		public static bool IsAlmostSRGB(this ColorContext cc)
		{
			if (cc == null)
			{
				return true;
			}
			if (cc.ProfileUri?.OriginalString?.Contains("sRGB") == true)
			{
				return true;
			}
			try
			{
				ICCProfile profile = AsICCProfile(cc);
				if (profile != null && !string.IsNullOrEmpty(profile.Description))
				{
					string description = profile.Description.ToLowerInvariant();
					if (description == "c2" && profile.Copyright == "IX" && profile.Creator == "lcms")
					{
						return true;
					}
					if (description == "apple wide color sharing profile")
					{
						return true;
					}
					return description.Contains("srgb");
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// For a null context it returns the profile WPF pairs with Rgb24 through
		/// ColorContext(PixelFormat), so null input never gives null output. For a real context,
		/// any failure to read or parse the profile bytes returns null.
		/// </summary>
		public static ICCProfile AsICCProfile(this ColorContext colorContext)
		{
			if (colorContext == null)
			{
				return new ICCProfile(new ColorContext(PixelFormats.Rgb24).GetProfileBytes());
			}
			try
			{
				return new ICCProfile(colorContext.GetProfileBytes());
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// True for either the monitor or the printer device class, as long as the colour space is
		/// CMYK. Both enum values are compared as raw 32-bit signatures against the constants
		/// above. A null profile throws here, and the GetColorContext methods absorb that in their
		/// catch blocks.
		/// </summary>
		public static bool IsMonitorCmyk(this ICCProfile profile)
		{
			return ((int)profile.DeviceClass == MonitorDeviceClass || (int)profile.DeviceClass == PrinterDeviceClass) && (int)profile.ColorSpace == CmykColorSpace;
		}

		/// <summary>
		/// Only the monitor class with an RGB colour space qualifies; input, printer or other
		/// device classes return false.
		/// </summary>
		public static bool IsMonitorRgb(this ICCProfile profile)
		{
			return (int)profile.DeviceClass == MonitorDeviceClass && (int)profile.ColorSpace == RgbColorSpace;
		}

		/// <summary>
		/// CMYK pixel formats need a CMYK profile. Every other format, gray included, needs a
		/// monitor RGB profile; for example, a Gray8 frame carrying a monitor gray profile is
		/// rejected.
		/// </summary>
		public static bool IsValid(this ColorContext colorContext, PixelFormat format)
		{
			ICCProfile profile = AsICCProfile(colorContext);
			if (format.IsCMYK())
			{
				if (!IsMonitorCmyk(profile))
				{
					return false;
				}
			}
			else if (!IsMonitorRgb(profile))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Recursively unwraps IppFormatConvertedBitmap and CastedBitmap layers. A
		/// FormatConvertedBitmap is unwrapped only when its source is neither palettized nor CMYK;
		/// otherwise that converter stays as the outermost layer. Example: a CastedBitmap over a
		/// FormatConvertedBitmap over a Bgra32 decoder returns the Bgra32 decoder.
		/// </summary>
		public static BitmapSource RemoveFormatConverters(this BitmapSource source)
		{
			if (source is IppFormatConvertedBitmap ippConverted)
			{
				return RemoveFormatConverters(ippConverted.Source);
			}
			if (source is FormatConvertedBitmap converted)
			{
				if (!converted.Source.Format.IsPalettized() && !converted.Source.Format.IsCMYK())
				{
					return RemoveFormatConverters(converted.Source);
				}
			}
			else if (source is CastedBitmap casted)
			{
				return RemoveFormatConverters(casted.Source);
			}
			return source;
		}

		/// <summary>
		/// Strips converters first, so the result is never stacked on a converter chain. If the
		/// bare source already has one of the listed formats, it is returned as is. Otherwise
		/// formats[0] is the target, which requires at least one format. When source and target
		/// share the same IPP format and channel order, a CastedBitmap reinterprets the pixels
		/// without conversion; any other difference goes through IppFormatConvertedBitmap.
		/// </summary>
		public static BitmapSource EnsureFormat(this BitmapSource source, params PixelFormat[] formats)
		{
			BitmapSource unconverted = RemoveFormatConverters(source);
			if (!formats.Contains(unconverted.Format))
			{
				PixelFormat targetFormat = formats[0];
				IppFormat sourceIppFormat = IPP.GetIppFormat(unconverted.Format);
				IppFormat targetIppFormat = IPP.GetIppFormat(targetFormat);
				if (sourceIppFormat == targetIppFormat)
				{
					IppChannelOrder sourceOrder = unconverted.Format.GetIppChannelOrder();
					IppChannelOrder targetOrder = targetFormat.GetIppChannelOrder();
					if (sourceOrder == targetOrder)
					{
						return new CastedBitmap(unconverted, targetFormat, null);
					}
				}
				return new IppFormatConvertedBitmap(unconverted, formats[0]);
			}
			return unconverted;
		}

		/// <summary>
		/// Rows are sized by ByteWidth with 4 as its padding argument. The array holds stride times
		/// the full PixelHeight, so it is always at least as tall as sourceRect. The returned Array
		/// is a byte[] whatever the format.
		/// </summary>
		public static Array GetPixels(this BitmapSource bitmapSource, Int32Rect sourceRect, out int stride)
		{
			stride = bitmapSource.Format.ByteWidth(sourceRect.Width, 4);
			byte[] pixels = new byte[stride * bitmapSource.PixelHeight];
			bitmapSource.CopyPixels(sourceRect, pixels, stride, 0);
			return pixels;
		}

		public static int PixelCount(this BitmapSource bitmapSource)
		{
			return bitmapSource.PixelWidth * bitmapSource.PixelHeight;
		}

		/// <summary>
		/// Byte offset of pixel (x, y) within the back buffer. Example: Bgra32 with
		/// BackBufferStride 400 gives x = 3, y = 2 → 3 × 4 + 2 × 400 = 812. Coordinates are not
		/// range-checked.
		/// </summary>
		public static int OffsetTo(this WriteableBitmap writeableBitmap, int x, int y)
		{
			return x * writeableBitmap.Format.BytesPerPixel() + y * writeableBitmap.BackBufferStride;
		}

		/// <summary>
		/// Raw pointer into the back buffer, meaningful only while the bitmap is locked or
		/// otherwise kept alive by the caller.
		/// </summary>
		public static IntPtr BackBufferAt(this WriteableBitmap writeableBitmap, int x, int y)
		{
			return IntPtr.Add(writeableBitmap.BackBuffer, OffsetTo(writeableBitmap, x, y));
		}

		/// <summary>
		/// bufferSize is the number of bytes from the returned pointer to the end of the back
		/// buffer. For a WriteableBitmap, BufferSize returns BackBufferStride × PixelHeight
		/// regardless of the padding argument.
		/// </summary>
		public static IntPtr BackBufferAt(this WriteableBitmap writeableBitmap, int x, int y, out int bufferSize)
		{
			int offset = OffsetTo(writeableBitmap, x, y);
			bufferSize = BufferSize(writeableBitmap, 2) - offset;
			return IntPtr.Add(writeableBitmap.BackBuffer, offset);
		}

		/// <summary>
		/// The reflected value is unboxed straight to uint, so the private field must be exactly
		/// that type.
		/// </summary>
		public static uint LockCount(this WriteableBitmap writeableBitmap)
		{
			return (uint)LockCountField.GetValue(writeableBitmap);
		}

		/// <summary>
		/// Blends one 16-bit sample per pixel. Offsets and strides count elements, not bytes:
		/// ushort steps for destination and source, byte steps for the mask, because pointer
		/// arithmetic scales by element size. The weight is mask/255, so 0 keeps the destination,
		/// 255 copies the source and 128 gives about the midpoint.
		/// </summary>
		internal static unsafe void BlendMasked16(ushort* destination, int destinationSize, int destinationStride, int destinationOffset, ushort* source, int sourceSize, int sourceStride, int sourceOffset, byte* mask, int maskSize, int maskStride, int maskOffset, int width, int height)
		{
			source += sourceOffset;
			destination += destinationOffset;
			mask += maskOffset;
			for (int y = 0; y < height; y++)
			{
				ushort* dst = destination + y * destinationStride;
				ushort* src = source + y * sourceStride;
				byte* alpha = mask + y * maskStride;
				for (int x = 0; x < width; x++, dst++, src++, alpha++)
				{
					*dst = MathHelper.Lerp(*dst, *src, *alpha / 255f);
				}
			}
		}

		/// <summary>
		/// Unlike BlendMasked16, the strides here are byte counts: each row pointer is advanced as
		/// a byte* before being cast back to ushort*. One mask byte drives every channel of its
		/// pixel, and both pointers then advance by channels samples.
		/// </summary>
		internal static unsafe void BlendMaskedChannels16(ushort* destination, int destinationStride, ushort* source, int sourceStride, byte* mask, int maskStride, int width, int height, int channels)
		{
			for (int y = 0; y < height; y++)
			{
				ushort* dst = (ushort*)((byte*)destination + y * destinationStride);
				ushort* src = (ushort*)((byte*)source + y * sourceStride);
				byte* alpha = mask + y * maskStride;
				for (int x = 0; x < width; x++, dst += channels, src += channels, alpha++)
				{
					for (int channel = 0; channel < channels; channel++)
					{
						dst[channel] = MathHelper.Lerp(dst[channel], src[channel], *alpha / 255f);
					}
				}
			}
		}

		/// <summary>
		/// Rows are processed in parallel; each touches only its own destination row, so no locking
		/// is needed. The table is indexed as destination + source × 256, so it must hold 65536
		/// entries. Example: destination 10 and source 2 read lut[522]. Note the argument order,
		/// height before width.
		/// </summary>
		internal static unsafe void BlendLut(byte* destination, int destinationSize, int destinationStride, int destinationOffset, byte* source, int sourceSize, int sourceStride, int sourceOffset, int height, int width, byte[] lut)
		{
			source += sourceOffset;
			destination += destinationOffset;
			Parallel.For(0, height, y =>
			{
				byte* dst = destination + y * destinationStride;
				byte* src = source + y * sourceStride;
				for (int x = 0; x < width; x++, dst++, src++)
				{
					*dst = lut[*dst + (*src << 8)];
				}
			});
		}

		/// <summary>
		/// An empty rectangle writes nothing. When formats differ, a cast that keeps the
		/// destination palette is preferred, and WPF's FormatConvertedBitmap is used otherwise;
		/// both then take the generic copy at the end. When formats already match, WriteableBitmap
		/// and IppMemoryBitmap sources hand their raw buffers to WPF's pointer-based WritePixels.
		/// Destination coordinates are not clipped; CoerceCoords or WritePixelsSafe must do that
		/// first.
		/// </summary>
		public static void WritePixels(this WriteableBitmap writeableBitmap, Int32Rect sourceRect, BitmapSource source, int destinationX, int destinationY)
		{
			if (!sourceRect.HasArea)
			{
				return;
			}
			if (source.Format != writeableBitmap.Format)
			{
				if (source.Format.CanCastTo(writeableBitmap.Format))
				{
					source = new CastedBitmap(source, writeableBitmap.Format, writeableBitmap.Palette);
				}
				else
				{
					FormatConvertedBitmap converted = new FormatConvertedBitmap();
					converted.BeginInit();
					converted.Source = source;
					converted.DestinationFormat = writeableBitmap.Format;
					converted.EndInit();
					source = converted;
				}
			}
			else
			{
				if (source is WriteableBitmap sourceBitmap)
				{
					writeableBitmap.WritePixels(sourceRect, sourceBitmap.BackBuffer, sourceBitmap.BackBufferStride * sourceBitmap.PixelHeight, sourceBitmap.BackBufferStride, destinationX, destinationY);
					return;
				}
				if (source is IppMemoryBitmap memoryBitmap)
				{
					writeableBitmap.WritePixels(sourceRect, memoryBitmap.Buffer, memoryBitmap.BufferSize, memoryBitmap.Stride, destinationX, destinationY);
					return;
				}
			}
			// Generic path: the source copies straight into the locked back buffer. The size
			// passed is the space from the destination offset to the end of the buffer, so
			// CopyPixels refuses rather than overruns when the rectangle does not fit.
			writeableBitmap.Lock();
			int offset = OffsetTo(writeableBitmap, destinationX, destinationY);
			source.CopyPixels(sourceRect, IntPtr.Add(writeableBitmap.BackBuffer, offset), BufferSize(writeableBitmap, 2) - offset, writeableBitmap.BackBufferStride);
			writeableBitmap.AddDirtyRect(new Int32Rect(destinationX, destinationY, sourceRect.Width, sourceRect.Height));
			writeableBitmap.Unlock();
		}

		/// <summary>
		/// Normal mode delegates to plain writing. Every other mode converts with
		/// FormatConvertedBitmap without trying a cast, because the blend code reads bytes in the
		/// destination layout.
		/// </summary>
		public static void BlendPixels(this WriteableBitmap writeableBitmap, Int32Rect sourceRect, BitmapSource source, int destinationX, int destinationY, BlendMode blendMode)
		{
			if (blendMode == BlendMode.Normal)
			{
				WritePixels(writeableBitmap, sourceRect, source, destinationX, destinationY);
				return;
			}
			if (!sourceRect.HasArea)
			{
				return;
			}
			if (source.Format != writeableBitmap.Format)
			{
				FormatConvertedBitmap converted = new FormatConvertedBitmap();
				converted.BeginInit();
				converted.Source = source;
				converted.DestinationFormat = writeableBitmap.Format;
				converted.EndInit();
				source = converted;
			}
			// The source rectangle is read into a pinned buffer and blended with the chosen mode.
			byte[] pixels = (byte[])GetPixels(source, sourceRect, out int sourceStride);
			// Pinning keeps the array from moving while the pointer-based overload reads it. The
			// rectangle becomes (0, 0) because the array holds only the requested region.
			GCHandle pixelsHandle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
			WritePixels(writeableBitmap, new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height), pixelsHandle.AddrOfPinnedObject(), pixels.Length, sourceStride, destinationX, destinationY, blendMode);
			pixelsHandle.Free();
		}

		/// <summary>
		/// Only 8-bit gray and indexed destinations are handled, and any other format throws
		/// NotImplementedException. The source offset X + Y × stride assumes one byte per source
		/// pixel.
		/// </summary>
		public static unsafe void Draw(this WriteableBitmap writeableBitmap, Int32Rect sourceRect, IntPtr sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY, byte value, int[] histogram)
		{
			if (writeableBitmap.Format == PixelFormats.Gray8 || writeableBitmap.Format == PixelFormats.Indexed8)
			{
				writeableBitmap.Lock();
				DrawMask((byte*)writeableBitmap.BackBuffer, BufferSize(writeableBitmap, 2), writeableBitmap.BackBufferStride, OffsetTo(writeableBitmap, destinationX, destinationY), (byte*)sourceBuffer, sourceBufferSize, sourceBufferStride, sourceRect.X + sourceRect.Y * sourceBufferStride, sourceRect.Height, sourceRect.Width, value, histogram);
				writeableBitmap.AddDirtyRect(new Int32Rect(destinationX, destinationY, sourceRect.Width, sourceRect.Height));
				writeableBitmap.Unlock();
				return;
			}
			throw new NotImplementedException();
		}

		/// <summary>
		/// A mask byte above 127 counts as set. A pixel is repainted only when it differs from
		/// value, so the histogram moves exactly one count from the old bin to the new one.
		/// Example: a pixel at 40 painted with 200 gives histogram[40]-- and histogram[200]++. The
		/// histogram therefore needs 256 bins.
		/// </summary>
		internal static unsafe void DrawMask(byte* destination, int destinationSize, int destinationStride, int destinationOffset, byte* mask, int maskSize, int maskStride, int maskOffset, int height, int width, byte value, int[] histogram)
		{
			mask += maskOffset;
			destination += destinationOffset;
			for (int y = 0; y < height; y++)
			{
				byte* dst = destination + y * destinationStride;
				byte* src = mask + y * maskStride;
				for (int x = 0; x < width; x++, dst++, src++)
				{
					if (*src > 127 && *dst != value)
					{
						histogram[*dst]--;
						histogram[value]++;
						*dst = value;
					}
				}
			}
		}

		/// <summary>
		/// Normal mode uses WPF's own pointer-based WritePixels. Other modes run BlendLut with the
		/// table BlendHelper supplies for the mode, but only for 8-bit gray and indexed
		/// destinations; every other format throws.
		/// </summary>
		public static unsafe void WritePixels(this WriteableBitmap writeableBitmap, Int32Rect sourceRect, IntPtr sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY, BlendMode blendMode)
		{
			if (blendMode == BlendMode.Normal)
			{
				writeableBitmap.WritePixels(sourceRect, sourceBuffer, sourceBufferSize, sourceBufferStride, destinationX, destinationY);
				return;
			}
			if (writeableBitmap.Format == PixelFormats.Gray8 || writeableBitmap.Format == PixelFormats.Indexed8)
			{
				writeableBitmap.Lock();
				BlendLut((byte*)writeableBitmap.BackBuffer, BufferSize(writeableBitmap, 2), writeableBitmap.BackBufferStride, OffsetTo(writeableBitmap, destinationX, destinationY), (byte*)sourceBuffer, sourceBufferSize, sourceBufferStride, sourceRect.X + sourceRect.Y * sourceBufferStride, sourceRect.Height, sourceRect.Width, BlendHelper.GetLut(blendMode));
				writeableBitmap.AddDirtyRect(new Int32Rect(destinationX, destinationY, sourceRect.Width, sourceRect.Height));
				writeableBitmap.Unlock();
				return;
			}
			throw new NotImplementedException();
		}

		/// <summary>
		/// Expands one gray byte into an RGB colour with equal components and fills as WriteColor
		/// does.
		/// </summary>
		public static void WriteColor(this WriteableBitmap writeableBitmap, byte gray, Int32Rect destinationRect)
		{
			WriteColor(writeableBitmap, Color.FromRgb(gray, gray, gray), destinationRect);
		}

		/// <summary>
		/// Int32Rect.Empty means the whole bitmap. ColorToValues supplies the bytes of one pixel in
		/// the bitmap's layout, written repeatedly along each row, so the format must be a whole
		/// number of bytes per pixel. The rectangle is not clipped to the bitmap.
		/// </summary>
		public static unsafe void WriteColor(this WriteableBitmap writeableBitmap, Color color, Int32Rect destinationRect)
		{
			if (destinationRect == Int32Rect.Empty)
			{
				destinationRect = Bounds(writeableBitmap);
			}
			byte[] values = (byte[])writeableBitmap.Format.ColorToValues(color);
			writeableBitmap.Lock();
			IntPtr start = BackBufferAt(writeableBitmap, destinationRect.X, destinationRect.Y);
			for (int y = 0; y < destinationRect.Height; y++)
			{
				byte* pixel = (byte*)IntPtr.Add(start, y * writeableBitmap.BackBufferStride);
				for (int x = 0; x < destinationRect.Width; x++)
				{
					for (int i = 0; i < values.Length; i++)
					{
						*pixel++ = values[i];
					}
				}
			}
			writeableBitmap.AddDirtyRect(destinationRect);
			writeableBitmap.Unlock();
		}

		/// <summary>
		/// Writes only the chosen channel's byte and steps a full pixel each time, so the other
		/// channels of every pixel keep their values. An empty rectangle again means the whole
		/// bitmap.
		/// </summary>
		public static unsafe void WriteChannelColor(this WriteableBitmap writeableBitmap, Color color, Int32Rect destinationRect, Channel destinationChannel)
		{
			if (destinationRect == Int32Rect.Empty)
			{
				destinationRect = Bounds(writeableBitmap);
			}
			byte[] values = (byte[])writeableBitmap.Format.ColorToValues(color);
			int channelIndex = writeableBitmap.Format.GetChannelIndex(destinationChannel);
			byte channelValue = values[channelIndex];
			writeableBitmap.Lock();
			IntPtr start = BackBufferAt(writeableBitmap, destinationRect.X, destinationRect.Y);
			int bytesPerPixel = writeableBitmap.Format.BytesPerPixel();
			for (int y = 0; y < destinationRect.Height; y++)
			{
				byte* pixel = (byte*)IntPtr.Add(start, y * writeableBitmap.BackBufferStride);
				for (int x = 0; x < destinationRect.Width; x++)
				{
					pixel[channelIndex] = channelValue;
					pixel += bytesPerPixel;
				}
			}
			writeableBitmap.AddDirtyRect(destinationRect);
			writeableBitmap.Unlock();
		}

		/// <summary>
		/// Both formats must be byte-aligned because channels are addressed by byte index. The
		/// source is read one row at a time through CopyPixels, so any BitmapSource works and only
		/// a single row buffer is allocated. One byte per pixel is copied from the source channel
		/// position to the destination channel position.
		/// </summary>
		public static unsafe void WriteChannelPixels(this WriteableBitmap writeableBitmap, Int32Rect sourceRect, Channel sourceChannel, BitmapSource source, int destinationX, int destinationY, Channel destinationChannel)
		{
			if (writeableBitmap.Format.BitsPerPixel % 8 != 0)
			{
				throw new InvalidOperationException("destination BitsPerPixel must be multiple of 8.");
			}
			if (source.Format.BitsPerPixel % 8 != 0)
			{
				throw new InvalidOperationException("source BitsPerPixel must be multiple of 8.");
			}
			writeableBitmap.Lock();
			int sourceChannelIndex = source.Format.GetChannelIndex(sourceChannel);
			int destinationChannelIndex = writeableBitmap.Format.GetChannelIndex(destinationChannel);
			int sourceBytesPerPixel = source.Format.BytesPerPixel();
			int destinationBytesPerPixel = writeableBitmap.Format.BytesPerPixel();
			IntPtr start = BackBufferAt(writeableBitmap, destinationX, destinationY);
			Int32Rect rowRect = sourceRect;
			rowRect.Height = 1;
			int rowStride = sourceRect.Width * sourceBytesPerPixel;
			byte[] row = new byte[rowStride];
			for (int y = 0; y < sourceRect.Height; y++)
			{
				// rowRect starts at sourceRect's X and Y and moves down one row per pass, while
				// the destination row is addressed from the fixed start pointer plus y strides.
				source.CopyPixels(rowRect, row, rowStride, 0);
				byte* destination = (byte*)IntPtr.Add(start, y * writeableBitmap.BackBufferStride);
				for (int x = 0; x < sourceRect.Width; x++)
				{
					destination[x * destinationBytesPerPixel + destinationChannelIndex] = row[x * sourceBytesPerPixel + sourceChannelIndex];
				}
				rowRect.Y++;
			}
			writeableBitmap.AddDirtyRect(new Int32Rect(destinationX, destinationY, sourceRect.Width, sourceRect.Height));
			writeableBitmap.Unlock();
		}

		/// <summary>
		/// WPF's private method can report 0, meaning it has no count; the count derived from the
		/// pixel format is used in that case.
		/// </summary>
		public static int ChannelCount(this BitmapSource bitmapSource)
		{
			int count = (int)ChannelCountCoreMethod.Invoke(bitmapSource, null);
			if (count == 0)
			{
				return bitmapSource.Format.ChannelCount();
			}
			return count;
		}

		/// <summary>
		/// Locks the region through WIC on the handle from SafeHandle and returns the lock handle.
		/// The rectangle goes by reference as the native signature requires.
		/// </summary>
		public static SafeMILHandle Lock(this BitmapSource bitmapSource, Int32Rect sourceRect, LockFlags flags)
		{
			UnsafeNativeMethods.WICBitmap.Lock(SafeHandle(bitmapSource), ref sourceRect, flags, out SafeMILHandle handle);
			return handle;
		}

		/// <summary>
		/// The reflected value is cast to SafeHandleZeroOrMinusOneIsInvalid, so a field of any
		/// other type throws InvalidCastException, while a null field value is returned as null.
		/// </summary>
		public static System.Runtime.InteropServices.SafeHandle SafeHandle(this BitmapSource bitmapSource)
		{
			return (SafeHandleZeroOrMinusOneIsInvalid)WicSourceField.GetValue(bitmapSource);
		}

		/// <summary>
		/// A fixed list of eleven formats: 8-bit, 16-bit and float gray; 24-bit BGR/RGB; Bgr32;
		/// Rgb48; the RGB/RGBA float formats; Bgra32; and Rgba64.
		/// </summary>
		public static bool IsCompatibleFormat(this BitmapSource bitmapSource)
		{
			return bitmapSource.Format == PixelFormats.Gray8
				|| bitmapSource.Format == PixelFormats.Gray16
				|| bitmapSource.Format == PixelFormats.Gray32Float
				|| bitmapSource.Format == PixelFormats.Bgr24
				|| bitmapSource.Format == PixelFormats.Rgb24
				|| bitmapSource.Format == PixelFormats.Bgr32
				|| bitmapSource.Format == PixelFormats.Rgb48
				|| bitmapSource.Format == PixelFormats.Rgb128Float
				|| bitmapSource.Format == PixelFormats.Bgra32
				|| bitmapSource.Format == PixelFormats.Rgba128Float
				|| bitmapSource.Format == PixelFormats.Rgba64;
		}

		/// <summary>
		/// Buffer-backed bitmaps report their real stride; any other source gets a stride padded to
		/// 4 bytes.
		/// </summary>
		public static int BufferStride(this BitmapSource bitmapSource)
		{
			if (bitmapSource is BufferedBitmap bufferedBitmap)
			{
				return bufferedBitmap.Stride;
			}
			if (bitmapSource is WriteableBitmap writeableBitmap)
			{
				return writeableBitmap.BackBufferStride;
			}
			return BufferStride(bitmapSource, 4);
		}

		/// <summary>
		/// For bitmaps without their own buffer, the row's bit count is rounded up to a multiple of
		/// padBytes × 8 bits. Example: Bgr24, width 10, pad 4 → (240 + 31) / 32 = 8 units × 4 = 32
		/// bytes; with pad 2 → (240 + 15) / 16 = 15 × 2 = 30 bytes. For buffer-backed bitmaps
		/// padBytes has no effect.
		/// </summary>
		public static int BufferStride(this BitmapSource bitmapSource, int padBytes)
		{
			if (bitmapSource is BufferedBitmap bufferedBitmap)
			{
				return bufferedBitmap.Stride;
			}
			if (bitmapSource is WriteableBitmap writeableBitmap)
			{
				return writeableBitmap.BackBufferStride;
			}
			int padBits = padBytes << 3;
			return (bitmapSource.Format.BitsPerPixel * bitmapSource.PixelWidth + padBits - 1) / padBits * padBytes;
		}

		/// <summary>
		/// Full buffer size as stride × height, with the stride padded to 2 bytes unless the bitmap
		/// has its own buffer.
		/// </summary>
		public static int BufferSize(this BitmapSource bitmapSource, int padBytes = 2)
		{
			return BufferStride(bitmapSource, padBytes) * bitmapSource.PixelHeight;
		}

		/// <summary>
		/// Reads the pixel through GetColor and passes the components normalised to 0..1. A missing
		/// hue from the helper becomes null; otherwise the result is multiplied by 360.
		/// </summary>
		public static double? GetHue(this BitmapSource bitmapSource, int x, int y)
		{
			Color color = GetColor(bitmapSource, x, y);
			float? hue = ColorUtility.sRgbToHue(color.R / 255f, color.G / 255f, color.B / 255f);
			if (!hue.HasValue)
			{
				return null;
			}
			return (double)(hue.Value * 360f);
		}

		/// <summary>
		/// Validates arguments before a conversion writes into buffer. A non-positive width or
		/// height means the full bitmap dimension, but since sourceRect is a copy, the caller has
		/// to apply the same defaulting. The last row needs only its pixel bytes, not a full
		/// stride: width 100, 4 bytes per pixel, stride 512 and height 10 require 512 × 9 + 400 =
		/// 5008 bytes. The checked arithmetic throws OverflowException on sizes beyond int.
		/// </summary>
		public static void CheckConvertPixels(BitmapSource source, Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride, IppFormat dstFormat)
		{
			if (buffer == IntPtr.Zero)
			{
				throw new ArgumentNullException("buffer");
			}
			if (stride <= 0)
			{
				throw new ArgumentOutOfRangeException("stride", ValueMustBePositive);
			}
			if (sourceRect.Width <= 0)
			{
				sourceRect.Width = source.PixelWidth;
			}
			if (sourceRect.Height <= 0)
			{
				sourceRect.Height = source.PixelHeight;
			}
			if (sourceRect.Width > source.PixelWidth)
			{
				throw new ArgumentOutOfRangeException("sourceRect.Width", string.Format(ValueOutOfRange, source.PixelWidth));
			}
			if (sourceRect.Height > source.PixelHeight)
			{
				throw new ArgumentOutOfRangeException("sourceRect.Height", string.Format(ValueOutOfRange, source.PixelHeight));
			}
			if (stride < 1)
			{
				throw new ArgumentOutOfRangeException("dst.stride", ValueMustBePositive);
			}
			// Only an IppMemoryBitmap exposes its buffer, so only that kind of source gets its
			// stride and size verified with the same last-row rule.
			if (source is IppMemoryBitmap memoryBitmap)
			{
				if (memoryBitmap.IsDisposed || memoryBitmap.IsDisposing || memoryBitmap.Buffer == IntPtr.Zero)
				{
					throw new ArgumentOutOfRangeException("src.buffer is null");
				}
				int sourceRowBytes = checked(sourceRect.Width * memoryBitmap.Format.BytesPerPixel());
				if (memoryBitmap.Stride < sourceRowBytes)
				{
					throw new ArgumentOutOfRangeException("src.stride", string.Format(ValueOutOfRange, sourceRowBytes));
				}
				int sourceRequiredSize = checked(memoryBitmap.Stride * (sourceRect.Height - 1) + sourceRowBytes);
				if (memoryBitmap.BufferSize < sourceRequiredSize)
				{
					throw new ArgumentOutOfRangeException("src.bufferSize", string.Format(ValueOutOfRange, sourceRequiredSize));
				}
			}
			int rowBytes = checked(sourceRect.Width * IPP.GetBytesPerPixel(dstFormat));
			if (stride < rowBytes)
			{
				throw new ArgumentOutOfRangeException("dst.stride", string.Format(ValueOutOfRange, rowBytes));
			}
			int requiredSize = checked(stride * (sourceRect.Height - 1) + rowBytes);
			if (bufferSize < requiredSize)
			{
				throw new ArgumentOutOfRangeException("dst.bufferSize", string.Format(ValueOutOfRange, requiredSize));
			}
		}

		/// <summary>
		/// Maps the WPF format to its IPP counterpart and whether it is RGB-ordered, then defers to
		/// the IPP-based overload.
		/// </summary>
		public static bool ConvertPixels(this BitmapSource bitmapSource, Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride, PixelFormat format)
		{
			return ConvertPixels(bitmapSource, sourceRect, buffer, bufferSize, stride, IPP.GetIppFormat(format), format.IsRGB());
		}

		/// <summary>
		/// Cuts along the longer side; a square is cut into top and bottom. Each tile carries the
		/// byte offset of its top-left corner: a horizontal cut adds width × bytesPerPixel, a
		/// vertical cut adds height × stride. Example: 100×40, 4 bytes per pixel, offset 0 → left
		/// 50×40 at 0 and right 50×40 at 200. An odd width such as 101 gives 50 and 51. A 1×1 tile
		/// is returned unsplit, since halving it would leave an empty tile.
		/// </summary>
		private static Tuple<Int32Rect, int>[] SplitInHalves(Int32Rect sourceRect, int stride, int bytesPerPixel, int offset)
		{
			if (sourceRect.Width <= 0 || sourceRect.Height <= 0)
			{
				throw new ArgumentOutOfRangeException("sourceRect");
			}
			if (sourceRect.Width == 1 && sourceRect.Height == 1)
			{
				return new[] { new Tuple<Int32Rect, int>(sourceRect, offset) };
			}
			if (sourceRect.Width > sourceRect.Height)
			{
				Int32Rect left = new Int32Rect(sourceRect.X, sourceRect.Y, sourceRect.Width >> 1, sourceRect.Height);
				Int32Rect right = new Int32Rect(sourceRect.X + left.Width, sourceRect.Y, sourceRect.Width - left.Width, left.Height);
				int step = left.Width * bytesPerPixel;
				return new[] { new Tuple<Int32Rect, int>(left, offset), new Tuple<Int32Rect, int>(right, offset + step) };
			}
			Int32Rect top = new Int32Rect(sourceRect.X, sourceRect.Y, sourceRect.Width, sourceRect.Height >> 1);
			Int32Rect bottom = new Int32Rect(sourceRect.X, sourceRect.Y + top.Height, top.Width, sourceRect.Height - top.Height);
			int rowStep = top.Height * stride;
			return new[] { new Tuple<Int32Rect, int>(top, offset), new Tuple<Int32Rect, int>(bottom, offset + rowStep) };
		}

		/// <summary>
		/// Thirds along the longer side. The first two parts get the rounded-down third and the
		/// last part takes the remainder. Example: width 100, 3 bytes per pixel → widths 33, 33, 34
		/// at offsets 0, 99, 198. The call throws when both sides are under 3 pixels.
		/// </summary>
		private static Tuple<Int32Rect, int>[] SplitInThirds(Int32Rect sourceRect, int stride, int bytesPerPixel, int offset)
		{
			if (sourceRect.Width <= 0 || sourceRect.Height <= 0)
			{
				throw new ArgumentOutOfRangeException("sourceRect");
			}
			if (sourceRect.Width < 3 && sourceRect.Height < 3)
			{
				throw new ArgumentOutOfRangeException("sourceRect is smaller than 3 pixels");
			}
			if (sourceRect.Width > sourceRect.Height)
			{
				Int32Rect first = new Int32Rect(sourceRect.X, sourceRect.Y, sourceRect.Width / 3, sourceRect.Height);
				Int32Rect second = new Int32Rect(sourceRect.X + first.Width, sourceRect.Y, first.Width, first.Height);
				Int32Rect third = new Int32Rect(sourceRect.X + (first.Width << 1), sourceRect.Y, sourceRect.Width - (first.Width << 1), first.Height);
				int step = first.Width * bytesPerPixel;
				return new[] { new Tuple<Int32Rect, int>(first, offset), new Tuple<Int32Rect, int>(second, offset + step), new Tuple<Int32Rect, int>(third, offset + (step << 1)) };
			}
			Int32Rect top = new Int32Rect(sourceRect.X, sourceRect.Y, sourceRect.Width, sourceRect.Height / 3);
			Int32Rect middle = new Int32Rect(sourceRect.X, sourceRect.Y + top.Height, top.Width, top.Height);
			Int32Rect bottom = new Int32Rect(sourceRect.X, sourceRect.Y + (top.Height << 1), top.Width, sourceRect.Height - (top.Height << 1));
			int rowStep = top.Height * stride;
			return new[] { new Tuple<Int32Rect, int>(top, offset), new Tuple<Int32Rect, int>(middle, offset + rowStep), new Tuple<Int32Rect, int>(bottom, offset + (rowStep << 1)) };
		}

		/// <summary>
		/// Starts from one tile at offset 0, so every offset is relative to the rectangle's first
		/// byte. Rectangles with both sides under 64 stay whole. Otherwise the tile count doubles
		/// while doubling stays within parts, and a pass splits into thirds when parts is exactly
		/// three times the current count. Traces: parts 4 → 1, 2, 4; parts 6 → 1, 2, 6; parts 3 →
		/// 1, 3; parts 5 → 1, 2, 4, so the result can hold fewer tiles than parts.
		/// </summary>
		public static List<Tuple<Int32Rect, int>> Subdivide(Int32Rect sourceRect, int stride, int bytesPerPixel, int parts)
		{
			if (parts <= 0)
			{
				throw new ArgumentOutOfRangeException("parts must be positive");
			}
			List<Tuple<Int32Rect, int>> tiles = new List<Tuple<Int32Rect, int>>();
			tiles.Add(new Tuple<Int32Rect, int>(sourceRect, 0));
			if (sourceRect.Width >= 64 || sourceRect.Height >= 64)
			{
				while (tiles.Count * 2 <= parts)
				{
					List<Tuple<Int32Rect, int>> subdivided = new List<Tuple<Int32Rect, int>>();
					foreach (Tuple<Int32Rect, int> tile in tiles)
					{
						if (parts == 3 * tiles.Count)
						{
							subdivided.AddRange(SplitInThirds(tile.Item1, stride, bytesPerPixel, tile.Item2));
						}
						else
						{
							subdivided.AddRange(SplitInHalves(tile.Item1, stride, bytesPerPixel, tile.Item2));
						}
					}
					tiles = subdivided;
				}
			}
			return tiles;
		}

		/// <summary>
		/// Full-image form: it passes the bitmap's bounds to the rectangle overload.
		/// </summary>
		public static bool CopyPixelsParallel(this BitmapSource bitmapSource, IntPtr buffer, int bufferSize, int stride, ParallelOptions options = null)
		{
			return CopyPixelsParallel(bitmapSource, Bounds(bitmapSource), buffer, bufferSize, stride, options);
		}

		/// <summary>
		/// Full-image form of the tiled copy, with the same tile size forwarded.
		/// </summary>
		public static bool CopyPixelsTiled(this BitmapSource bitmapSource, IntPtr buffer, int bufferSize, int stride, int tileWidth, int tileHeight, ParallelOptions options = null)
		{
			return CopyPixelsTiled(bitmapSource, Bounds(bitmapSource), buffer, bufferSize, stride, tileWidth, tileHeight, options);
		}

		/// <summary>
		/// The channel index is a byte position and must fall inside one pixel's bytes. Each source
		/// row goes into an unmanaged buffer, and one byte per pixel is gathered from it into row y
		/// × stride of the destination, so the destination needs at least PixelWidth bytes per row.
		/// </summary>
		public static unsafe void CopyChannelPixels(this BitmapSource bitmapSource, Channel channel, IntPtr buffer, int bufferSize, int stride)
		{
			int channelIndex = bitmapSource.Format.GetChannelIndex(channel);
			int bytesPerPixel = bitmapSource.Format.BytesPerPixel();
			if (channelIndex >= bytesPerPixel)
			{
				throw new ArgumentOutOfRangeException("channel");
			}
			int rowStride = BufferStride(bitmapSource);
			IntPtr row = Marshal.AllocHGlobal(rowStride);
			Int32Rect rowRect = new Int32Rect(0, 0, bitmapSource.PixelWidth, 1);
			for (int y = 0; y < bitmapSource.PixelHeight; y++)
			{
				bitmapSource.CopyPixels(rowRect, row, rowStride, rowStride);
				byte* source = (byte*)row + channelIndex;
				byte* destination = (byte*)buffer + y * stride;
				for (int x = 0; x < bitmapSource.PixelWidth; x++)
				{
					*destination++ = *source;
					source += bytesPerPixel;
				}
				rowRect.Y++;
			}
			Marshal.FreeHGlobal(row);
		}

		/// <summary>
		/// Builds a Gray8 image with the same size and DPI and fills it directly from the back
		/// buffer while locked, then marks the whole image dirty.
		/// </summary>
		public static BitmapSource GetChannelImage(this BitmapSource bitmapSource, Channel channel)
		{
			int channelIndex = bitmapSource.Format.GetChannelIndex(channel);
			int bytesPerPixel = bitmapSource.Format.BytesPerPixel();
			if (channelIndex >= bytesPerPixel)
			{
				throw new ArgumentOutOfRangeException("channel");
			}
			WriteableBitmap channelImage = new WriteableBitmap(bitmapSource.PixelWidth, bitmapSource.PixelHeight, bitmapSource.DpiX, bitmapSource.DpiY, PixelFormats.Gray8, null);
			channelImage.Lock();
			CopyChannelPixels(bitmapSource, channel, channelImage.BackBuffer, BufferSize(channelImage, 2), channelImage.BackBufferStride);
			channelImage.AddDirtyRect(new Int32Rect(0, 0, bitmapSource.PixelWidth, bitmapSource.PixelHeight));
			channelImage.Unlock();
			return channelImage;
		}

		/// <summary>
		/// The result's format comes from ChannelFormat of the source format, and the source
		/// palette is carried over.
		/// </summary>
		public static BitmapSource GetChannelBitmapSource(this BitmapSource bitmapSource, Channel channel)
		{
			Array pixels = GetChannelPixels(bitmapSource, channel, out int stride, 4);
			return BitmapSource.Create(bitmapSource.PixelWidth, bitmapSource.PixelHeight, bitmapSource.DpiX, bitmapSource.DpiY, bitmapSource.Format.ChannelFormat(), bitmapSource.Palette, pixels, stride);
		}

		/// <summary>
		/// The palette is not passed on, so an Indexed8 channel format is replaced by Gray8 for the
		/// inverted data.
		/// </summary>
		public static BitmapSource GetInverseChannelBitmapSource(this BitmapSource bitmapSource, Channel channel)
		{
			Array pixels = GetInverseChannelPixels(bitmapSource, channel, out int stride, 4);
			PixelFormat channelFormat = bitmapSource.Format.ChannelFormat();
			return BitmapSource.Create(bitmapSource.PixelWidth, bitmapSource.PixelHeight, bitmapSource.DpiX, bitmapSource.DpiY, channelFormat == PixelFormats.Indexed8 ? PixelFormats.Gray8 : channelFormat, null, pixels, stride);
		}

		/// <summary>
		/// When the channel format equals the source format, the source already has a single
		/// channel and is copied whole. Otherwise ForEachRow supplies 8-bit rows, and the channel
		/// is gathered by stepping bytesPerPixel from the channel's byte index; this loop runs only
		/// for one-byte channel formats.
		/// </summary>
		public static Array GetChannelPixels(this BitmapSource bitmapSource, Channel channel, out int stride, int padBytes = 4)
		{
			int channelIndex = bitmapSource.Format.GetChannelIndex(channel);
			PixelFormat channelFormat = bitmapSource.Format.ChannelFormat();
			int channelBytes = channelFormat.BytesPerPixel();
			int channelStride = channelFormat.ComputeStride(bitmapSource.PixelWidth, padBytes);
			int size = channelStride * bitmapSource.PixelHeight;
			byte[] pixels = new byte[size];
			if (channelFormat == bitmapSource.Format)
			{
				bitmapSource.CopyPixels(pixels, channelStride, 0);
			}
			else
			{
				int bytesPerPixel = bitmapSource.Format.BytesPerPixel();
				if (channelBytes == 1)
				{
					ForEachRow(bitmapSource, row =>
					{
						byte[] rowPixels = (byte[])row.Pixels;
						int offset = row.Index * channelStride;
						for (int x = 0, i = channelIndex; x < bitmapSource.PixelWidth; x++, i += bytesPerPixel)
						{
							pixels[offset++] = rowPixels[i];
						}
					}, BitmapRowAccess.Read);
				}
			}
			stride = channelStride;
			return pixels;
		}

		/// <summary>
		/// Here the row arrays are typed by bit depth, so the channel index and the step of
		/// channelCount count samples, not bytes. 8-bit values become 255 − v (30 → 225) and 16-bit
		/// values 65535 − v. The ushort array and its row offsets use half the byte stride. Other
		/// channel widths return null.
		/// </summary>
		public static Array GetInverseChannelPixels(this BitmapSource bitmapSource, Channel channel, out int stride, int padBytes = 4)
		{
			int channelIndex = bitmapSource.Format.GetChannelIndex(channel);
			PixelFormat channelFormat = bitmapSource.Format.ChannelFormat();
			int channelBytes = channelFormat.BytesPerPixel();
			int channelStride = channelFormat.ComputeStride(bitmapSource.PixelWidth, padBytes);
			int size = channelStride * bitmapSource.PixelHeight;
			Array result = null;
			int channelCount = bitmapSource.Format.ChannelCount();
			if (channelBytes == 1)
			{
				byte[] inverse = new byte[size];
				ForEachRow(bitmapSource, row =>
				{
					byte[] rowPixels = (byte[])row.Pixels;
					int offset = row.Index * channelStride;
					for (int x = 0, i = channelIndex; x < bitmapSource.PixelWidth; x++, i += channelCount)
					{
						inverse[offset++] = (byte)(255 - rowPixels[i]);
					}
				}, BitmapRowAccess.Read);
				result = inverse;
			}
			else if (channelBytes == 2)
			{
				ushort[] inverse = new ushort[size / 2];
				ForEachRow(bitmapSource, row =>
				{
					ushort[] rowPixels = (ushort[])row.Pixels;
					int offset = row.Index * (channelStride / 2);
					for (int x = 0, i = channelIndex; x < bitmapSource.PixelWidth; x++, i += channelCount)
					{
						inverse[offset++] = (ushort)(65535 - rowPixels[i]);
					}
				}, BitmapRowAccess.Read);
				result = inverse;
			}
			stride = channelStride;
			return result;
		}

		/// <summary>
		/// Builds a pipeline: crop when sourceRect is not the full image, scale when the target
		/// size differs, then cast or convert when the format differs, and copy the result into a
		/// new ImageData. PixelFormats.Default keeps the source format. When both sizes are 0 the
		/// original size is kept; when one is 0 it follows the aspect ratio, rounded. Example:
		/// 4000×3000 with width 800 → height (int)(3000 × 0.2 + 0.5) = 600.
		/// </summary>
		public static ImageData GetImageData(this BitmapSource bitmapSource, Int32Rect sourceRect, PixelFormat destinationFormat, BitmapPalette destinationPalette = null, int destinationPixelWidth = 0, int destinationPixelHeight = 0, ColorContext destinationColorContext = null, int padBytes = 2, int alignment = 8)
		{
			if (destinationFormat == PixelFormats.Default)
			{
				destinationFormat = bitmapSource.Format;
			}
			if (destinationPixelWidth == 0 && destinationPixelHeight == 0)
			{
				destinationPixelWidth = bitmapSource.PixelWidth;
				destinationPixelHeight = bitmapSource.PixelHeight;
			}
			else if (destinationPixelHeight == 0)
			{
				destinationPixelHeight = (int)(bitmapSource.PixelHeight * ((double)destinationPixelWidth / bitmapSource.PixelWidth) + 0.5);
			}
			else if (destinationPixelWidth == 0)
			{
				destinationPixelWidth = (int)(bitmapSource.PixelWidth * ((double)destinationPixelHeight / bitmapSource.PixelHeight) + 0.5);
			}
			BitmapSource source = bitmapSource;
			if (bitmapSource.PixelWidth != sourceRect.Width || bitmapSource.PixelHeight != sourceRect.Height || sourceRect.X != 0 || sourceRect.Y != 0)
			{
				source = new CroppedBitmap(source, sourceRect);
			}
			if (bitmapSource.PixelWidth != destinationPixelWidth || bitmapSource.PixelHeight != destinationPixelHeight)
			{
				source = new TransformedBitmap(source, new ScaleTransform((double)destinationPixelWidth / bitmapSource.PixelWidth, (double)destinationPixelHeight / bitmapSource.PixelHeight));
			}
			if (bitmapSource.Format != destinationFormat)
			{
				// The cast or convert choice is made from the original bitmap's format, since crop
				// and scale keep the format.
				if (bitmapSource.Format.CanCastTo(destinationFormat))
				{
					source = new CastedBitmap(source, destinationFormat, destinationPalette);
				}
				else
				{
					source = new FormatConvertedBitmap(source, destinationFormat, destinationPalette, 0d);
				}
			}
			ImageData imageData = new ImageData(source.PixelWidth, source.PixelHeight, source.Format, padBytes, alignment);
			source.CopyPixels(new Int32Rect(0, 0, source.PixelWidth, source.PixelHeight), imageData.Buffer, imageData.BufferSize, imageData.Stride);
			return imageData;
		}

		/// <summary>
		/// Clips a copy so it stays inside both the source and the destination. left and top are
		/// how far either origin is negative. right and bottom are how far the rectangle runs past
		/// either far edge; all four are computed from the values passed in, before any adjustment.
		/// Example: destination 100 wide, destinationX −10, source 50 wide, sourceRect X 0, width
		/// 50 → left 10, right 0; the result is destinationX 0, sourceRect X 10, width 40. When
		/// nothing remains it returns Int32Rect.Empty, yet the ref arguments stay adjusted.
		/// </summary>
		public static Int32Rect CoerceCoords(int destinationWidth, int destinationHeight, ref int destinationX, ref int destinationY, int sourceWidth, int sourceHeight, ref Int32Rect sourceRect)
		{
			int left = -Math.Min(0, Math.Min(sourceRect.X, destinationX));
			int top = -Math.Min(0, Math.Min(sourceRect.Y, destinationY));
			int right = Math.Max(0, Math.Max(destinationX - (destinationWidth - sourceRect.Width), sourceRect.X - (sourceWidth - sourceRect.Width)));
			int bottom = Math.Max(0, Math.Max(destinationY - (destinationHeight - sourceRect.Height), sourceRect.Y - (sourceHeight - sourceRect.Height)));
			if (left > 0)
			{
				sourceRect.Width -= left;
				destinationX += left;
				sourceRect.X += left;
			}
			if (top > 0)
			{
				sourceRect.Height -= top;
				destinationY += top;
				sourceRect.Y += top;
			}
			if (right > 0)
			{
				sourceRect.Width -= right;
			}
			if (bottom > 0)
			{
				sourceRect.Height -= bottom;
			}
			if (sourceRect.Width > 0 && sourceRect.Height > 0)
			{
				return new Int32Rect(destinationX, destinationY, sourceRect.Width, sourceRect.Height);
			}
			return Int32Rect.Empty;
		}

		/// <summary>
		/// Takes both sizes from the bitmaps themselves and clips as the integer overload does.
		/// </summary>
		public static Int32Rect CoerceCoords(this BitmapSource destination, ref int destinationX, ref int destinationY, BitmapSource source, ref Int32Rect sourceRect)
		{
			return CoerceCoords(destination.PixelWidth, destination.PixelHeight, ref destinationX, ref destinationY, source.PixelWidth, source.PixelHeight, ref sourceRect);
		}

		/// <summary>
		/// Clips first and writes only a non-empty remainder. The returned rectangle is the area
		/// actually written in destination coordinates, or Empty when nothing was written.
		/// </summary>
		public static Int32Rect WritePixelsSafe(this WriteableBitmap writeableBitmap, Int32Rect sourceRect, IntPtr sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY, int sourcePixelWidth, int sourcePixelHeight)
		{
			Int32Rect written = CoerceCoords(writeableBitmap.PixelWidth, writeableBitmap.PixelHeight, ref destinationX, ref destinationY, sourcePixelWidth, sourcePixelHeight, ref sourceRect);
			if (!written.IsEmpty)
			{
				writeableBitmap.WritePixels(sourceRect, sourceBuffer, sourceBufferSize, sourceBufferStride, destinationX, destinationY);
			}
			return written;
		}

		/// <summary>
		/// Copies one byte per pixel from sourceChannelIndex into the destination channel after
		/// clipping. Source bytes per pixel are inferred as stride divided by width with integer
		/// division; for example, stride 400 and width 100 → 4. Only the clipped area is marked
		/// dirty.
		/// </summary>
		public static unsafe Int32Rect WriteChannelSafe(this WriteableBitmap writeableBitmap, Int32Rect sourceRect, IntPtr sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY, int sourcePixelWidth, int sourcePixelHeight, Channel destinationChannel, int sourceChannelIndex)
		{
			Int32Rect written = CoerceCoords(writeableBitmap.PixelWidth, writeableBitmap.PixelHeight, ref destinationX, ref destinationY, sourcePixelWidth, sourcePixelHeight, ref sourceRect);
			if (!written.IsEmpty)
			{
				writeableBitmap.Lock();
				int destinationBytesPerPixel = writeableBitmap.Format.BytesPerPixel();
				int sourceBytesPerPixel = sourceBufferStride / sourcePixelWidth;
				byte* destination = (byte*)writeableBitmap.BackBuffer + destinationX * destinationBytesPerPixel + destinationY * writeableBitmap.BackBufferStride;
				byte* source = (byte*)sourceBuffer + sourceRect.X * sourceBytesPerPixel + sourceRect.Y * sourceBufferStride;
				int destinationChannelIndex = writeableBitmap.Format.GetChannelIndex(destinationChannel);
				for (int y = 0; y < sourceRect.Height; y++)
				{
					byte* dst = destination + y * writeableBitmap.BackBufferStride;
					byte* src = source + y * sourceBufferStride;
					for (int x = 0; x < sourceRect.Width; x++)
					{
						dst[destinationChannelIndex] = src[sourceChannelIndex];
						dst += destinationBytesPerPixel;
						src += sourceBytesPerPixel;
					}
				}
				writeableBitmap.AddDirtyRect(written);
				writeableBitmap.Unlock();
			}
			return written;
		}

		/// <summary>
		/// Tests every byte of every row, alpha included, against 0 or 255, and stops at the first
		/// mismatch. Row padding past rowBytes is ignored. A Bgra32 image with black colour but
		/// opaque alpha is therefore not black.
		/// </summary>
		private static bool IsUniform(BitmapSource bitmapSource, bool black)
		{
			Int32Rect rowRect = new Int32Rect(0, 0, bitmapSource.PixelWidth, 1);
			int rowBytes = bitmapSource.PixelWidth * bitmapSource.Format.BytesPerPixel();
			byte expected = (byte)(black ? 0 : 255);
			int stride = BufferStride(bitmapSource);
			byte[] row = new byte[stride];
			while (rowRect.Y < bitmapSource.PixelHeight)
			{
				bitmapSource.CopyPixels(rowRect, row, stride, 0);
				for (int i = 0; i < rowBytes; i++)
				{
					if (row[i] != expected)
					{
						return false;
					}
				}
				rowRect.Y++;
			}
			return true;
		}

		/// <summary>
		/// Supports gray and Indexed8 formats only and compares only the first sample of each pixel
		/// with color.R; for Indexed8 that sample is a palette index. 16-bit samples are compared
		/// by their high byte, so 0x80FF matches R = 0x80. Rows are requested with an unpadded
		/// stride equal to their exact byte length.
		/// </summary>
		public static bool ContainsColor(this BitmapSource bitmapSource, Color color)
		{
			if (!bitmapSource.Format.IsGray() && bitmapSource.Format != PixelFormats.Indexed8)
			{
				throw new NotImplementedException();
			}
			Int32Rect rowRect = new Int32Rect(0, 0, bitmapSource.PixelWidth, 1);
			int channelCount = bitmapSource.Format.ChannelCount();
			if (bitmapSource.Format.BitDepth() == GrayBitDepth.SixteenBit)
			{
				ushort[] row = new ushort[bitmapSource.PixelWidth * channelCount];
				while (rowRect.Y < bitmapSource.PixelHeight)
				{
					bitmapSource.CopyPixels(rowRect, row, row.Length * 2, 0);
					for (int i = 0; i < row.Length; i += channelCount)
					{
						if (row[i] >> 8 == color.R)
						{
							return true;
						}
					}
					rowRect.Y++;
				}
			}
			else
			{
				byte[] row = new byte[bitmapSource.PixelWidth * channelCount];
				while (rowRect.Y < bitmapSource.PixelHeight)
				{
					bitmapSource.CopyPixels(rowRect, row, row.Length, 0);
					for (int i = 0; i < row.Length; i += channelCount)
					{
						if (row[i] == color.R)
						{
							return true;
						}
					}
					rowRect.Y++;
				}
			}
			return false;
		}

		public static bool IsBlack(this BitmapSource bitmapSource)
		{
			return IsUniform(bitmapSource, true);
		}

		public static bool IsWhite(this BitmapSource bitmapSource)
		{
			return IsUniform(bitmapSource, false);
		}

		/// <summary>
		/// Tracks up to four channels. Each channel's minimum and maximum are seeded from the first
		/// pixel of row 0. The else-if is enough because, after seeding, a value below the minimum
		/// cannot also exceed the maximum. Any depth that is not 16-bit is read as bytes. With zero
		/// rows both colours come from all-zero values.
		/// </summary>
		public static void GetMinMaxColors(this BitmapSource bitmapSource, out Color minColor, out Color maxColor)
		{
			Int32Rect rowRect = new Int32Rect(0, 0, bitmapSource.PixelWidth, 1);
			int channelCount = bitmapSource.Format.ChannelCount();
			if (bitmapSource.Format.BitDepth() == GrayBitDepth.SixteenBit)
			{
				ushort[] min = new ushort[4];
				ushort[] max = new ushort[4];
				ushort[] row = new ushort[bitmapSource.PixelWidth * channelCount];
				while (rowRect.Y < bitmapSource.PixelHeight)
				{
					bitmapSource.CopyPixels(rowRect, row, row.Length * 2, 0);
					if (rowRect.Y == 0)
					{
						for (int channel = 0; channel < channelCount; channel++)
						{
							min[channel] = max[channel] = row[channel];
						}
					}
					for (int i = 0; i < row.Length; i += channelCount)
					{
						for (int channel = 0; channel < channelCount; channel++)
						{
							if (row[i + channel] < min[channel])
							{
								min[channel] = row[i + channel];
							}
							else if (row[i + channel] > max[channel])
							{
								max[channel] = row[i + channel];
							}
						}
					}
					rowRect.Y++;
				}
				minColor = bitmapSource.Format.ColorFromValues(min);
				maxColor = bitmapSource.Format.ColorFromValues(max);
				return;
			}
			byte[] minBytes = new byte[4];
			byte[] maxBytes = new byte[4];
			byte[] rowBytes = new byte[bitmapSource.PixelWidth * channelCount];
			while (rowRect.Y < bitmapSource.PixelHeight)
			{
				bitmapSource.CopyPixels(rowRect, rowBytes, rowBytes.Length, 0);
				if (rowRect.Y == 0)
				{
					for (int channel = 0; channel < channelCount; channel++)
					{
						minBytes[channel] = maxBytes[channel] = rowBytes[channel];
					}
				}
				for (int i = 0; i < rowBytes.Length; i += channelCount)
				{
					for (int channel = 0; channel < channelCount; channel++)
					{
						if (rowBytes[i + channel] < minBytes[channel])
						{
							minBytes[channel] = rowBytes[i + channel];
						}
						else if (rowBytes[i + channel] > maxBytes[channel])
						{
							maxBytes[channel] = rowBytes[i + channel];
						}
					}
				}
				rowRect.Y++;
			}
			minColor = bitmapSource.Format.ColorFromValues(minBytes);
			maxColor = bitmapSource.Format.ColorFromValues(maxBytes);
		}

		/// <summary>
		/// Formats without alpha are returned unchanged. A row or column counts as empty only when
		/// every alpha byte in it is 0; the alpha is read as a byte, so this assumes 8-bit samples.
		/// Leading and trailing empty rows and columns are counted and cut off. Example: width 10
		/// with columns 0, 1 and 9 empty → left 2, right 9, width 7. A fully transparent image
		/// returns null, and one with nothing to trim returns the same instance.
		/// </summary>
		public static BitmapSource Trim(this BitmapSource bitmapSource)
		{
			if (!bitmapSource.Format.HasAlpha())
			{
				return bitmapSource;
			}
			bool[] emptyColumns = new bool[bitmapSource.PixelWidth];
			bool[] emptyRows = new bool[bitmapSource.PixelHeight];
			for (int x = 0; x < bitmapSource.PixelWidth; x++)
			{
				emptyColumns[x] = true;
			}
			for (int y = 0; y < bitmapSource.PixelHeight; y++)
			{
				emptyRows[y] = true;
			}
			int channelCount = bitmapSource.Format.ChannelCount();
			int alphaIndex = bitmapSource.Format.GetChannelIndex(Channel.Alpha);
			ForEachRow(bitmapSource, row =>
			{
				byte[] pixels = (byte[])row.Pixels;
				for (int x = 0, i = alphaIndex; x < bitmapSource.PixelWidth; x++, i += channelCount)
				{
					bool transparent = pixels[i] == 0;
					emptyRows[row.Index] &= transparent;
					emptyColumns[x] &= transparent;
				}
			}, BitmapRowAccess.Read);
			int left = 0;
			int top = 0;
			int right = bitmapSource.PixelWidth;
			int bottom = bitmapSource.PixelHeight;
			for (int x = 0; x < bitmapSource.PixelWidth && emptyColumns[x]; x++)
			{
				left++;
			}
			for (int y = 0; y < bitmapSource.PixelHeight && emptyRows[y]; y++)
			{
				top++;
			}
			for (int x = 0; x < bitmapSource.PixelWidth && emptyColumns[bitmapSource.PixelWidth - x - 1]; x++)
			{
				right--;
			}
			for (int y = 0; y < bitmapSource.PixelHeight && emptyRows[bitmapSource.PixelHeight - y - 1]; y++)
			{
				bottom--;
			}
			if (right > left && bottom > top)
			{
				Int32Rect trimmed = new Int32Rect(left, top, right - left, bottom - top);
				if (trimmed != Bounds(bitmapSource))
				{
					return new CroppedBitmap(bitmapSource, trimmed);
				}
				return bitmapSource;
			}
			return null;
		}

		/// <summary>
		/// Lets the action see each row in destinationFormat and writes changes back in the
		/// bitmap's own format. The row array's element type follows destinationFormat: float for
		/// the float formats, ushort for Rgba64 and byte otherwise. A converted row is copied into
		/// an unmanaged buffer with 64 spare bytes; a one-row bitmap built over that buffer is
		/// converted back and copied into the row's place in the bitmap. Without conversion,
		/// BufferStride returns the bitmap's own stride, so rows copy back byte for byte.
		/// </summary>
		public static void ForEachRow(this BufferedBitmap bufferedBitmap, Action<BitmapRowData> action, BitmapRowAccess access, PixelFormat destinationFormat, bool parallel = true)
		{
			if (destinationFormat == PixelFormats.Default)
			{
				destinationFormat = bufferedBitmap.Format;
			}
			bool converted = destinationFormat != bufferedBitmap.Format;
			BitmapSource source = converted ? new FormatConvertedBitmap(bufferedBitmap, destinationFormat, null, 0.5) : (BitmapSource)bufferedBitmap;
			// A converted row's stride is padded to 32 bytes; an unconverted row uses the bitmap's
			// own stride.
			int stride = converted ? destinationFormat.ComputeStride(bufferedBitmap.PixelWidth, 32) : BufferStride(bufferedBitmap, 32);
			Array row;
			if (destinationFormat == PixelFormats.Rgba128Float || destinationFormat == PixelFormats.Gray32Float)
			{
				row = new float[stride / 4];
			}
			else if (destinationFormat == PixelFormats.Rgba64)
			{
				row = new ushort[stride / 2];
			}
			else
			{
				row = new byte[stride];
			}
			Int32Rect rowRect = new Int32Rect(0, 0, bufferedBitmap.PixelWidth, 1);
			GCHandle handle = GCHandle.Alloc(row, GCHandleType.Pinned);
			IntPtr rowPointer = handle.AddrOfPinnedObject();
			IntPtr conversionBuffer = Marshal.AllocHGlobal(stride + 64);
			FormatConvertedBitmap backConverter = new FormatConvertedBitmap(BitmapSource.Create(bufferedBitmap.PixelWidth, 1, 96d, 96d, destinationFormat, null, conversionBuffer, stride + 64, stride + 64), bufferedBitmap.Format, null, 0.5);
			if ((access & BitmapRowAccess.Write) != 0)
			{
				if ((access & BitmapRowAccess.Read) != 0)
				{
					while (rowRect.Y < source.PixelHeight)
					{
						IntPtr target = IntPtr.Add(bufferedBitmap.Buffer, rowRect.Y * bufferedBitmap.Stride);
						source.CopyPixels(rowRect, row, stride, 0);
						action(new BitmapRowData(rowRect.Y, row));
						if (converted)
						{
							MemoryUtil.CopyUnmanagedMemory(rowPointer, conversionBuffer, stride);
							// The converter is rebuilt on every row so that it reads the row the
							// action has just produced.
							backConverter = new FormatConvertedBitmap(BitmapSource.Create(bufferedBitmap.PixelWidth, 1, 96d, 96d, destinationFormat, null, conversionBuffer, stride + 64, stride + 64), bufferedBitmap.Format, null, 0.5);
							backConverter.CopyPixels(new Int32Rect(0, 0, bufferedBitmap.PixelWidth, 1), target, bufferedBitmap.Stride, bufferedBitmap.Stride);
						}
						else
						{
							MemoryUtil.CopyUnmanagedMemory(rowPointer, target, stride);
						}
						rowRect.Y++;
					}
				}
				else
				{
					// Write-only mode never reads the bitmap: the same array is handed over each
					// time, still holding whatever the action left in it for the previous row
					// (zeros at first).
					while (rowRect.Y < source.PixelHeight)
					{
						IntPtr target = IntPtr.Add(bufferedBitmap.Buffer, rowRect.Y * bufferedBitmap.Stride);
						action(new BitmapRowData(rowRect.Y, row));
						if (converted)
						{
							MemoryUtil.CopyUnmanagedMemory(rowPointer, conversionBuffer, stride);
							backConverter = new FormatConvertedBitmap(BitmapSource.Create(bufferedBitmap.PixelWidth, 1, 96d, 96d, destinationFormat, null, conversionBuffer, stride + 64, stride + 64), bufferedBitmap.Format, null, 0.5);
							backConverter.CopyPixels(new Int32Rect(0, 0, bufferedBitmap.PixelWidth, 1), target, bufferedBitmap.Stride, bufferedBitmap.Stride);
						}
						else
						{
							MemoryUtil.CopyUnmanagedMemory(rowPointer, target, stride);
						}
						rowRect.Y++;
					}
				}
			}
			else
			{
				while (rowRect.Y < source.PixelHeight)
				{
					source.CopyPixels(rowRect, row, stride, 0);
					action(new BitmapRowData(rowRect.Y, row));
					rowRect.Y++;
				}
			}
			handle.Free();
			Marshal.FreeHGlobal(conversionBuffer);
		}

		/// <summary>
		/// The row array is typed by bit depth: byte, ushort or float. Read-only access just copies
		/// each row and calls the action. For writing, a WriteableBitmap round-trips every row
		/// through CopyPixels and WritePixels under one lock, and a BufferedBitmap is edited in its
		/// own memory. Any other source goes through a WIC lock; if the lock fails, the method
		/// returns without calling the action. In write-only modes the reused array still holds the
		/// previous row's content.
		/// </summary>
		public static void ForEachRow(this BitmapSource bitmapSource, Action<BitmapRowData> action, BitmapRowAccess access = BitmapRowAccess.Read)
		{
			Int32Rect rowRect = new Int32Rect(0, 0, bitmapSource.PixelWidth, 1);
			int stride = BufferStride(bitmapSource);
			Array row;
			if (bitmapSource.Format.BitDepth() == GrayBitDepth.EightBit)
			{
				row = new byte[stride];
			}
			else if (bitmapSource.Format.BitDepth() == GrayBitDepth.SixteenBit)
			{
				row = new ushort[stride / 2];
			}
			else
			{
				row = new float[stride / 4];
			}
			if ((access & BitmapRowAccess.Write) == 0)
			{
				while (rowRect.Y < bitmapSource.PixelHeight)
				{
					bitmapSource.CopyPixels(rowRect, row, stride, 0);
					action(new BitmapRowData(rowRect.Y, row));
					rowRect.Y++;
				}
				return;
			}
			if (bitmapSource is WriteableBitmap writeableBitmap)
			{
				writeableBitmap.Lock();
				if ((access & BitmapRowAccess.Read) != 0)
				{
					while (rowRect.Y < bitmapSource.PixelHeight)
					{
						writeableBitmap.CopyPixels(rowRect, row, stride, 0);
						action(new BitmapRowData(rowRect.Y, row));
						writeableBitmap.WritePixels(rowRect, row, stride, 0);
						rowRect.Y++;
					}
				}
				else
				{
					while (rowRect.Y < bitmapSource.PixelHeight)
					{
						action(new BitmapRowData(rowRect.Y, row));
						writeableBitmap.WritePixels(rowRect, row, stride, 0);
						rowRect.Y++;
					}
				}
				writeableBitmap.AddDirtyRect(new Int32Rect(0, 0, bitmapSource.PixelWidth, bitmapSource.PixelHeight));
				writeableBitmap.Unlock();
				return;
			}
			if (bitmapSource is BufferedBitmap bufferedBitmap)
			{
				if ((access & BitmapRowAccess.Read) != 0)
				{
					if (row is byte[] bytes)
					{
						while (rowRect.Y < bitmapSource.PixelHeight)
						{
							// Offsets use the stride from BufferStride, which for a BufferedBitmap
							// is its own Stride, so row y begins at Buffer + y × Stride.
							IntPtr target = IntPtr.Add(bufferedBitmap.Buffer, rowRect.Y * stride);
							Marshal.Copy(target, bytes, 0, stride);
							action(new BitmapRowData(rowRect.Y, row));
							Marshal.Copy(bytes, 0, target, stride);
							rowRect.Y++;
						}
						return;
					}
					// Arrays other than byte[] cannot go through these Marshal.Copy calls, so the
					// array is pinned and copied as raw memory in both directions.
					GCHandle handle = GCHandle.Alloc(row, GCHandleType.Pinned);
					IntPtr rowPointer = handle.AddrOfPinnedObject();
					while (rowRect.Y < bitmapSource.PixelHeight)
					{
						IntPtr target = IntPtr.Add(bufferedBitmap.Buffer, rowRect.Y * stride);
						MemoryUtil.CopyUnmanagedMemory(target, rowPointer, stride);
						action(new BitmapRowData(rowRect.Y, row));
						MemoryUtil.CopyUnmanagedMemory(rowPointer, target, stride);
						rowRect.Y++;
					}
					handle.Free();
					return;
				}
				if (row is byte[] writeBytes)
				{
					while (rowRect.Y < bitmapSource.PixelHeight)
					{
						action(new BitmapRowData(rowRect.Y, row));
						Marshal.Copy(writeBytes, 0, IntPtr.Add(bufferedBitmap.Buffer, rowRect.Y * stride), stride);
						rowRect.Y++;
					}
					return;
				}
				GCHandle writeHandle = GCHandle.Alloc(row, GCHandleType.Pinned);
				IntPtr writePointer = writeHandle.AddrOfPinnedObject();
				while (rowRect.Y < bitmapSource.PixelHeight)
				{
					action(new BitmapRowData(rowRect.Y, row));
					MemoryUtil.CopyUnmanagedMemory(writePointer, IntPtr.Add(bufferedBitmap.Buffer, rowRect.Y * stride), stride);
					rowRect.Y++;
				}
				writeHandle.Free();
				return;
			}
			WICBitmap wicBitmap = new WICBitmap(bitmapSource);
			// BitmapRowAccess is cast straight to LockFlags, so the Read and Write bits must carry
			// the same values in both enums.
			if (!wicBitmap.TryLock((LockFlags)access, out WICBitmapLock bitmapLock))
			{
				return;
			}
			if ((access & BitmapRowAccess.Read) != 0)
			{
				if (row is byte[] bytes)
				{
					while (rowRect.Y < bitmapSource.PixelHeight)
					{
						IntPtr target = IntPtr.Add(bitmapLock.DataPointer, rowRect.Y * stride);
						Marshal.Copy(target, bytes, 0, stride);
						action(new BitmapRowData(rowRect.Y, row));
						Marshal.Copy(bytes, 0, target, stride);
						rowRect.Y++;
					}
				}
				else
				{
					GCHandle handle = GCHandle.Alloc(row, GCHandleType.Pinned);
					IntPtr rowPointer = handle.AddrOfPinnedObject();
					while (rowRect.Y < bitmapSource.PixelHeight)
					{
						IntPtr target = IntPtr.Add(bitmapLock.DataPointer, rowRect.Y * stride);
						MemoryUtil.CopyUnmanagedMemory(target, rowPointer, stride);
						action(new BitmapRowData(rowRect.Y, row));
						MemoryUtil.CopyUnmanagedMemory(rowPointer, target, stride);
						rowRect.Y++;
					}
					handle.Free();
				}
			}
			else if (row is byte[])
			{
				while (rowRect.Y < bitmapSource.PixelHeight)
				{
					action(new BitmapRowData(rowRect.Y, row));
					Marshal.Copy((byte[])row, 0, IntPtr.Add(bitmapLock.DataPointer, rowRect.Y * stride), stride);
					rowRect.Y++;
				}
			}
			else
			{
				GCHandle handle = GCHandle.Alloc(row, GCHandleType.Pinned);
				IntPtr rowPointer = handle.AddrOfPinnedObject();
				while (rowRect.Y < bitmapSource.PixelHeight)
				{
					action(new BitmapRowData(rowRect.Y, row));
					MemoryUtil.CopyUnmanagedMemory(rowPointer, IntPtr.Add(bitmapLock.DataPointer, rowRect.Y * stride), stride);
					rowRect.Y++;
				}
				handle.Free();
			}
			bitmapLock.Dispose();
		}

		/// <summary>
		/// Freezes the source before wrapping it, which makes it readable from other threads;
		/// Freeze throws for a source that cannot be frozen.
		/// </summary>
		public static TileCachedBitmap AsParallel(this BitmapSource source)
		{
			source.Freeze();
			return new TileCachedBitmap(source);
		}

		public static Int32Size Size(this BitmapSource bitmapSource)
		{
			return new Int32Size(bitmapSource.PixelWidth, bitmapSource.PixelHeight);
		}

		public static Int32Thickness BorderInMem(this BitmapSource bitmapSource, Int32Rect sourceRect)
		{
			// Left and top are the rectangle's X and Y; right and bottom subtract the rectangle's
			// Right() and Bottom() from the pixel width and height.
			return new Int32Thickness(sourceRect.X, sourceRect.Y, bitmapSource.PixelWidth - sourceRect.Right(), bitmapSource.PixelHeight - sourceRect.Bottom());
		}

		public static Int32Rect Bounds(this BitmapSource bitmapSource)
		{
			return new Int32Rect(0, 0, bitmapSource.PixelWidth, bitmapSource.PixelHeight);
		}

		public static int LongEdge(this BitmapSource bitmapSource)
		{
			return Math.Max(bitmapSource.PixelWidth, bitmapSource.PixelHeight);
		}

		public static int ShortEdge(this BitmapSource bitmapSource)
		{
			return Math.Min(bitmapSource.PixelWidth, bitmapSource.PixelHeight);
		}

		public static double Diagonal(this BitmapSource bitmapSource)
		{
			return Math.Sqrt(bitmapSource.PixelWidth * bitmapSource.PixelWidth + bitmapSource.PixelHeight * bitmapSource.PixelHeight);
		}

		public static bool TryGetBuffer(this BitmapSource bitmapSource, Int32Rect sourceRect, out IntPtr buffer, out int stride)
		{
			// Only the rectangle's X and Y are forwarded; its size has no effect on the buffer
			// lookup.
			return TryGetBuffer(bitmapSource, sourceRect.X, sourceRect.Y, out buffer, out stride);
		}

		public static bool TryGetBuffer(this BitmapSource bitmapSource, out IntPtr buffer, out int stride)
		{
			return TryGetBuffer(bitmapSource, 0, 0, out buffer, out stride);
		}

		public static void FreezeSelfAndAncestors(this BitmapSource bitmapSource)
		{
			// Walks from this bitmap up through every source that GetParent finds and freezes each
			// one, starting with this bitmap.
			GetHierarchy(bitmapSource, true).ForEach(im => im.Freeze());
		}

		public static bool AreSelfAndAncestorsFrozen(this BitmapSource bitmapSource)
		{
			// False as soon as any bitmap in the chain, this one included, is not frozen.
			foreach (BitmapSource source in GetHierarchy(bitmapSource, true))
			{
				if (!source.IsFrozen)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Ordered from this bitmap (when included) up to the root source; the walk ends when
		/// GetParent returns null.
		/// </summary>
		public static List<BitmapSource> GetHierarchy(this BitmapSource bitmapSource, bool includeItself = true)
		{
			List<BitmapSource> hierarchy = new List<BitmapSource>();
			if (includeItself)
			{
				hierarchy.Add(bitmapSource);
			}
			for (BitmapSource parent = GetParent(bitmapSource); parent != null; parent = GetParent(parent))
			{
				hierarchy.Add(parent);
			}
			return hierarchy;
		}

		public static string GetHierarchyString(this BitmapSource bitmapSource, bool includeItself = true)
		{
			List<BitmapSource> hierarchy = GetHierarchy(bitmapSource, includeItself);
			// Reversed so the string runs from the root source down to this bitmap, joining each
			// object's ToString with arrows.
			hierarchy.Reverse();
			return string.Join(" --> ", hierarchy);
		}

		/// <summary>
		/// Same walk as GetHierarchy, but the caller must state whether this bitmap is included.
		/// </summary>
		public static List<BitmapSource> GetAncestors(this BitmapSource bitmapSource, bool includeSelf)
		{
			List<BitmapSource> ancestors = new List<BitmapSource>();
			if (includeSelf)
			{
				ancestors.Add(bitmapSource);
			}
			for (BitmapSource parent = GetParent(bitmapSource); parent != null; parent = GetParent(parent))
			{
				ancestors.Add(parent);
			}
			return ancestors;
		}

		public static BitmapSource GetParent(this BitmapSource bitmapSource)
		{
			// ChainedBitmap and TransformedBitmap are read directly. Any other type is probed
			// through reflection for a public Source property, which covers WPF wrappers such as
			// CroppedBitmap and FormatConvertedBitmap. A missing property, or a value that is not
			// a BitmapSource, yields null.
			if (bitmapSource is ChainedBitmap chainedBitmap)
			{
				return chainedBitmap.Source;
			}
			if (bitmapSource is TransformedBitmap transformedBitmap)
			{
				return transformedBitmap.Source;
			}
			PropertyInfo sourceProperty = bitmapSource.GetType().GetProperty("Source");
			if (sourceProperty == null)
			{
				return null;
			}
			return sourceProperty.GetValue(bitmapSource, null) as BitmapSource;
		}

		public static bool IsMatchExtension(this string fileName, string extension)
		{
			// Matching goes through the same regular expression used for save file filters,
			// rebuilt on every call.
			FilterHelperEx.GetSaveImageFileFilter(new[] { extension }, out Regex regex);
			return regex.IsMatch(fileName);
		}

		public static bool IsMatchExtensions(this string fileName, params string[] extensions)
		{
			FilterHelperEx.GetSaveImageFileFilter(extensions, out Regex regex);
			return regex.IsMatch(fileName);
		}

		/// <summary>
		/// Sources that are not 8-bit are converted to Rgb24 first, which drops any alpha. A source
		/// that is already a BitmapFrame is added as is; any other source is wrapped in a new
		/// frame.
		/// </summary>
		public static void SaveJpeg(this BitmapSource bitmapSource, Stream stream, int qualityLevel = 75)
		{
			JpegBitmapEncoder encoder = new JpegBitmapEncoder();
			BitmapSource source = bitmapSource;
			if (!source.Format.Is8Bit())
			{
				source = new IppFormatConvertedBitmap(source, PixelFormats.Rgb24);
			}
			encoder.Frames.Add(source as BitmapFrame ?? BitmapFrame.Create(source));
			encoder.QualityLevel = qualityLevel;
			encoder.Save(stream);
		}

		public static void SaveJpeg(this BitmapSource bitmapSource, string fileName, int qualityLevel = 75)
		{
			using (FileStream stream = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				SaveJpeg(bitmapSource, stream, qualityLevel);
			}
		}

		/// <summary>
		/// Adds the source without any format conversion; lossless selects the encoder's lossless
		/// mode.
		/// </summary>
		public static void SaveJpegXR(this BitmapSource bitmapSource, Stream stream, bool lossless = true)
		{
			WmpBitmapEncoder encoder = new WmpBitmapEncoder { Lossless = lossless };
			encoder.Frames.Add(bitmapSource as BitmapFrame ?? BitmapFrame.Create(bitmapSource));
			encoder.Save(stream);
		}

		public static void SaveJpegXR(this BitmapSource bitmapSource, string fileName, bool loseless = true)
		{
			using (FileStream stream = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				SaveJpegXR(bitmapSource, stream, loseless);
			}
		}

		/// <summary>
		/// Adds the source unchanged and applies the requested TIFF compression.
		/// </summary>
		public static void SaveTiff(this BitmapSource bitmapSource, Stream stream, TiffCompressOption compression = TiffCompressOption.None)
		{
			TiffBitmapEncoder encoder = new TiffBitmapEncoder();
			encoder.Frames.Add(bitmapSource as BitmapFrame ?? BitmapFrame.Create(bitmapSource));
			encoder.Compression = compression;
			encoder.Save(stream);
		}

		public static void SaveTiff(this BitmapSource bitmapSource, string fileName, TiffCompressOption compression = TiffCompressOption.None)
		{
			using (FileStream stream = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				SaveTiff(bitmapSource, stream, compression);
			}
		}

		/// <summary>
		/// Sources that are not 8-bit become Bgra32 when they carry alpha and Rgb24 otherwise. An
		/// empty rectangle saves the whole image; any other rectangle is cropped after conversion.
		/// </summary>
		public static void SavePng(this BitmapSource bitmapSource, Stream stream, Int32Rect sourceRect)
		{
			PngBitmapEncoder encoder = new PngBitmapEncoder();
			BitmapSource source = bitmapSource;
			if (!source.Format.Is8Bit())
			{
				bool hasAlpha = source.Format.HasAlpha();
				source = new IppFormatConvertedBitmap(source, hasAlpha ? PixelFormats.Bgra32 : PixelFormats.Rgb24);
			}
			if (sourceRect.IsEmpty)
			{
				encoder.Frames.Add(source as BitmapFrame ?? BitmapFrame.Create(source));
			}
			else
			{
				CroppedBitmap cropped = new CroppedBitmap(source, sourceRect);
				encoder.Frames.Add(BitmapFrame.Create(cropped));
			}
			encoder.Save(stream);
		}

		/// <summary>
		/// Saves the whole image, since the empty rectangle means no crop.
		/// </summary>
		public static void SavePng(this BitmapSource bitmapSource, string fileName)
		{
			SavePng(bitmapSource, fileName, Int32Rect.Empty);
		}

		public static void SavePng(this BitmapSource bitmapSource, string fileName, Int32Rect sourceRect)
		{
			using (FileStream stream = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				SavePng(bitmapSource, stream, sourceRect);
			}
		}

		/// <summary>
		/// Adds the source unchanged to a BMP encoder.
		/// </summary>
		public static void SaveBmp(this BitmapSource bitmapSource, Stream stream)
		{
			BmpBitmapEncoder encoder = new BmpBitmapEncoder();
			encoder.Frames.Add(bitmapSource as BitmapFrame ?? BitmapFrame.Create(bitmapSource));
			encoder.Save(stream);
		}

		public static void SaveBmp(this BitmapSource bitmapSource, string fileName)
		{
			using (FileStream stream = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				SaveBmp(bitmapSource, stream);
			}
		}

		/// <summary>
		/// Crops only when cropRect differs from the full image. Encoders are tried in the order
		/// PNG, JPEG, TIFF, BMP, JPEG XR, matched from the file name. Each branch opens the file
		/// itself, so an unsupported extension throws NotSupportedException before any file is
		/// created. This overload uses fixed settings: JPEG quality 75, uncompressed TIFF and
		/// lossless JPEG XR.
		/// </summary>
		public static void Save(this BitmapSource bitmapSource, string fileName, Int32Rect cropRect)
		{
			BitmapSource source = bitmapSource;
			if (cropRect.X != 0 || cropRect.Y != 0 || cropRect.Width != bitmapSource.PixelWidth || cropRect.Height != bitmapSource.PixelHeight)
			{
				source = new CroppedBitmap(source, cropRect);
			}
			if (IsMatchExtension(fileName, ".png"))
			{
				using (FileStream stream = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					SavePng(source, stream, Int32Rect.Empty);
				}
			}
			else if (IsMatchExtension(fileName, ".jpg"))
			{
				using (FileStream stream = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					SaveJpeg(source, stream, 75);
				}
			}
			else if (IsMatchExtension(fileName, ".tiff"))
			{
				using (FileStream stream = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					SaveTiff(source, stream, TiffCompressOption.None);
				}
			}
			else if (IsMatchExtension(fileName, ".bmp"))
			{
				using (FileStream stream = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					SaveBmp(source, stream);
				}
			}
			else if (IsMatchExtension(fileName, ".jxr"))
			{
				using (FileStream stream = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					SaveJpegXR(source, stream, true);
				}
			}
			else
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// bestQuality raises JPEG quality from 75 to 100 and makes JPEG XR lossless. TIFF uses the
		/// encoder's default compression here, unlike the cropping overload, which writes it
		/// uncompressed.
		/// </summary>
		public static void Save(this BitmapSource bitmapSource, string fileName, bool bestQuality = false)
		{
			if (IsMatchExtension(fileName, ".png"))
			{
				using (FileStream stream = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					SavePng(bitmapSource, stream, Int32Rect.Empty);
				}
			}
			else if (IsMatchExtension(fileName, ".jpg"))
			{
				using (FileStream stream = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					SaveJpeg(bitmapSource, stream, bestQuality ? 100 : 75);
				}
			}
			else if (IsMatchExtension(fileName, ".tiff"))
			{
				using (FileStream stream = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					SaveTiff(bitmapSource, stream, TiffCompressOption.Default);
				}
			}
			else if (IsMatchExtension(fileName, ".bmp"))
			{
				using (FileStream stream = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					SaveBmp(bitmapSource, stream);
				}
			}
			else if (IsMatchExtension(fileName, ".jxr"))
			{
				using (FileStream stream = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					SaveJpegXR(bitmapSource, stream, bestQuality);
				}
			}
			else
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Works only on 8-bit formats. It labels pixels that pass predicate with
		/// eight-connectivity, looking at up to three neighbours in the row above and one to the
		/// left, so neighbours holds at most four labels. Failing pixels get −1. A new label opens
		/// a union-find set stored at index label − 1. When several neighbours carry labels, the
		/// pixel takes the first one and the sets are merged. Labels are shorts, so at most 32767
		/// fit.
		/// </summary>
		public static void GetRegions(this BitmapSource bitmapSource, Predicate<byte> predicate, out IList<Region> regions)
		{
			if (bitmapSource.Format.BitsPerPixel != 8)
			{
				throw new NotImplementedException();
			}
			regions = new List<Region>();
			int width = bitmapSource.PixelWidth;
			short[,] labels = new short[bitmapSource.PixelWidth, bitmapSource.PixelHeight];
			Int32Rect rowRect = new Int32Rect(0, 0, bitmapSource.PixelWidth, 1);
			byte[] row = new byte[width];
			bitmapSource.CopyPixels(rowRect, row, width, 0);
			short[] neighbours = new short[4];
			short labelCount = 0;
			List<RegionLabel> sets = new List<RegionLabel>();
			for (int y = 0; y < bitmapSource.PixelHeight; y++)
			{
				rowRect.Y = y;
				bitmapSource.CopyPixels(rowRect, row, width, 0);
				for (int x = 0; x < bitmapSource.PixelWidth; x++)
				{
					if (predicate(row[x]))
					{
						int count = 0;
						if (y > 0)
						{
							if (x > 0)
							{
								neighbours[count] = labels[x - 1, y - 1];
								if (neighbours[count] != -1)
								{
									count++;
								}
							}
							neighbours[count] = labels[x, y - 1];
							if (neighbours[count] != -1)
							{
								count++;
							}
							if (x < width - 1)
							{
								neighbours[count] = labels[x + 1, y - 1];
								if (neighbours[count] != -1)
								{
									count++;
								}
							}
						}
						if (x > 0)
						{
							// Left neighbour, on every row.
							neighbours[count] = labels[x - 1, y];
							if (neighbours[count] != -1)
							{
								count++;
							}
						}
						if (count == 0)
						{
							labelCount++;
							sets.Add(new RegionLabel(labelCount));
							labels[x, y] = labelCount;
						}
						else if (count == 1)
						{
							labels[x, y] = neighbours[0];
						}
						else
						{
							labels[x, y] = neighbours[0];
							// Sets are numbered from 1, so a label's node lives at index label − 1
							// in sets.
							RegionLabel first = sets[neighbours[0] - 1];
							for (int i = 1; i < count; i++)
							{
								RegionLabel other = sets[neighbours[i] - 1];
								if (first.Parent != other.Parent)
								{
									first.Union(other);
								}
							}
						}
					}
					else
					{
						labels[x, y] = -1;
					}
				}
			}
		}

		/// <summary>
		/// Union-find node for a provisional region label: a node whose Parent is itself is a set
		/// root, and Rank bounds the height of its tree.
		/// </summary>
		internal class RegionLabel
		{
			public int Label { get; set; }

			public RegionLabel Parent { get; set; }

			public int Rank { get; set; }

			public RegionLabel(int label)
			{
				Label = label;
				Parent = this;
				Rank = 0;
			}

			/// <summary>
			/// Recursively finds the root and points every node on the path straight at it, so
			/// later lookups are shorter.
			/// </summary>
			internal RegionLabel Find()
			{
				if (Parent != this)
				{
					Parent = Parent.Find();
				}
				return Parent;
			}

			/// <summary>
			/// A lower-ranked other is attached under this node. Otherwise this node is attached
			/// under other, and other's rank rises by one when the ranks were equal.
			/// </summary>
			internal void Union(RegionLabel other)
			{
				if (other.Rank < Rank)
				{
					other.Parent = this;
					return;
				}
				Parent = other;
				if (Rank == other.Rank)
				{
					other.Rank++;
				}
			}
		}

		/// <summary>
		/// Result record for one labelled region: where it starts, how many pixels it has and its
		/// label.
		/// </summary>
		public class Region
		{
			public Int32Point StartPoint { get; set; }

			public int Count { get; set; }

			public int Label { get; set; }
		}

		/// <summary>
		/// Sixteen bytes viewed through overlapping fixed buffers, so each view reinterprets the
		/// same memory; for example, Pixel_u8[0..3] are the bytes of Pixel_f32[0]. Access requires
		/// an unsafe context.
		/// </summary>
		[StructLayout(LayoutKind.Explicit, Size = 16)]
		public unsafe struct Pixel128
		{
			[FieldOffset(0)]
			public fixed float Pixel_f32[4];

			[FieldOffset(0)]
			public fixed sbyte Pixel_i8[16];

			[FieldOffset(0)]
			public fixed short Pixel_i16[8];

			[FieldOffset(0)]
			public fixed int Pixel_i32[4];

			[FieldOffset(0)]
			public fixed long Pixel_i64[2];

			[FieldOffset(0)]
			public fixed byte Pixel_u8[16];

			[FieldOffset(0)]
			public fixed ushort Pixel_u16[8];

			[FieldOffset(0)]
			public fixed uint Pixel_u32[4];

			[FieldOffset(0)]
			public fixed ulong Pixel_u64[2];
		}

		/// <summary>
		/// Same sixteen-byte overlay as Pixel128, declared with Pack = 16.
		/// </summary>
		[StructLayout(LayoutKind.Explicit, Pack = 16, Size = 16)]
		public unsafe struct Pixel128A
		{
			[FieldOffset(0)]
			public fixed float Pixel_f32[4];

			[FieldOffset(0)]
			public fixed sbyte Pixel_i8[16];

			[FieldOffset(0)]
			public fixed short Pixel_i16[8];

			[FieldOffset(0)]
			public fixed int Pixel_i32[4];

			[FieldOffset(0)]
			public fixed long Pixel_i64[2];

			[FieldOffset(0)]
			public fixed byte Pixel_u8[16];

			[FieldOffset(0)]
			public fixed ushort Pixel_u16[8];

			[FieldOffset(0)]
			public fixed uint Pixel_u32[4];

			[FieldOffset(0)]
			public fixed ulong Pixel_u64[2];
		}
	}
}
