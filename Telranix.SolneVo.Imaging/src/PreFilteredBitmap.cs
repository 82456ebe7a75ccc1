/*
 * Defines bitmap wrappers that sit on a source BitmapSource and either report a chosen output
 * pixel format or, when pixels are copied out, filter them or convert them between sRGB and linear
 * RGB with IPP routines. Each class passes its source to ChainedBitmap and picks its Format in the
 * constructor. CopyPixelsCore overrides first copy or convert the source pixels into the caller's
 * buffer, then process that buffer. The sRGB classes work in place on the buffer, so their region
 * of interest is the requested rectangle moved to the origin.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
	public class PreprocessedBitmap : ChainedBitmap
	{
		/// <summary>
		/// Only the bit depth of the source decides the output: 16-bit sources report Rgba64, and
		/// every other source reports Bgra32.
		/// </summary>
		public PreprocessedBitmap(BitmapSource source, int radius, double epsilon) : base(source)
		{
			if (source.Format.Is16Bit())
			{
				_format = PixelFormats.Rgba64;
			}
			else
			{
				_format = PixelFormats.Bgra32;
			}
			_radius = radius;
			_epsilon = (float)epsilon;
		}

		private int _radius;

		private float _epsilon;

		private PixelFormat _format;

		public override PixelFormat Format
		{
			get
			{
				return _format;
			}
		}
	}

	public class PreFilteredBitmap : ChainedBitmap
	{
		public PreFilteredBitmap(BitmapSource source, PixelFormat destinationFormat, int radius, double epsilon) : base(source)
		{
			// Only five destination formats are accepted: Bgra32, Bgr32, Rgba64, Rgba128Float and
			// Rgb128Float. Any other format throws before any field is set.
			if (destinationFormat != PixelFormats.Bgra32 && destinationFormat != PixelFormats.Bgr32 && destinationFormat != PixelFormats.Rgba64 && destinationFormat != PixelFormats.Rgba128Float && destinationFormat != PixelFormats.Rgb128Float)
			{
				throw new ArgumentException("Bad destinationFormat");
			}
			_format = destinationFormat;
			_radius = radius;
			_epsilon = (float)epsilon;
		}

		private int _radius;

		private float _epsilon;

		private PixelFormat _format;

		public override PixelFormat Format
		{
			get
			{
				return _format;
			}
		}
	}

	public class GuidedFilterBitmap : ChainedBitmap
	{
		public override PixelFormat Format
		{
			get
			{
				return _format;
			}
		}

		/// <summary>
		/// A destinationFormat of PixelFormats.Default means the output keeps the source format.
		/// The chained constructor resolves that.
		/// </summary>
		public GuidedFilterBitmap(BitmapSource source, int radius, double epsilon) : this(source, null, radius, epsilon, PixelFormats.Default)
		{
		}

		public GuidedFilterBitmap(BitmapSource source, int radius, double epsilon, PixelFormat destinationFormat) : this(source, null, radius, epsilon, destinationFormat)
		{
		}

		public GuidedFilterBitmap(BitmapSource source, BitmapSource guide, int radius, double epsilon, PixelFormat destinationFormat) : base(source)
		{
			_radius = radius;
			_epsilon = (float)epsilon;
			_guide = guide;
			_format = ((destinationFormat == PixelFormats.Default) ? source.Format : destinationFormat);
		}

		/// <summary>
		/// Filters the requested rectangle with IPP's self-guided filter, one channel at a time, in
		/// 32-bit float. The source is read with a margin twice the radius, so the filter window
		/// has real neighbour pixels near the rectangle's edges. For example, radius 3 gives a
		/// border of 6. Only the case with no guide and one source channel is handled; other cases
		/// throw NotImplementedException.
		/// </summary>
		protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
		{
			int border = _radius + _radius;
			int channelCount = base.Format.ChannelCount();
			if (_guide != null)
			{
				throw new NotImplementedException();
			}
			if (channelCount == 1)
			{
				// The result image is allocated with the same size, format and in-memory border as
				// the source image, so that the two strides and bounds match for the IPP call.
				IppImage sourceImage = IppImage.Create(Source, sourceRect, (Int32Thickness)border, IppFormat.ippFormat_32f_C1, IppChannelOrder.Default);
				IppImage filteredImage = new IppImage(sourceImage.Width, sourceImage.Height, sourceImage.Format, sourceImage.BorderInMem, true, "1");
				IPP.FilterSelfGuidedBorder_32f_C1R((IntPtr)sourceImage, sourceImage.Stride, (IntPtr)filteredImage, filteredImage.Stride, sourceImage.Bounds, _radius, _epsilon, IppiBorderType.ippBorderRepl, 0f);
				// The filtered pixels are in their own buffer, so the source image can be released
				// before converting to the output format.
				sourceImage.Dispose();
				// ConvertPixels writes from float to the IPP format matching _format, with the
				// IsRGB flag telling it the channel order.
				filteredImage.ConvertPixels(filteredImage.Bounds, buffer, bufferSize, stride, IPP.GetIppFormat(_format), _format.IsRGB());
				filteredImage.Dispose();
				return;
			}
			throw new NotImplementedException();
		}

		private int _radius;

		private float _epsilon;

		private BitmapSource _guide;

		private PixelFormat _format;
	}

	public class SRGBToRGBBitmapEx : ChainedBitmap
	{
		/// <summary>
		/// Builds a lookup table that maps each possible source code value to a linearised value at
		/// the destination depth. The table size follows the source depth: 256 entries for 8-bit,
		/// 65536 for 16-bit and 1024 otherwise. The entries sample the range 0 to 1 evenly, so for
		/// 8-bit input, step is 1/255 and entry 255 is computed at exactly 1.0. The output format
		/// then follows the destination depth and the source channel count: one channel gives gray,
		/// three give RGB, and anything else gives a four-channel format.
		/// </summary>
		public unsafe SRGBToRGBBitmapEx(BitmapSource source, GrayBitDepth destinationBitDepth = GrayBitDepth.ThirtyTwoBit) : base(source)
		{
			GrayBitDepth sourceBitDepth = source.Format.BitDepth();
			int channelCount = source.Format.ChannelCount();
			_destinationBitDepth = destinationBitDepth;
			_tableSize = 1024;
			if (sourceBitDepth == GrayBitDepth.EightBit)
			{
				_tableSize = 256;
			}
			else if (sourceBitDepth == GrayBitDepth.SixteenBit)
			{
				_tableSize = 65536;
			}
			float step = 1f / (float)(_tableSize - 1);
			if (destinationBitDepth == GrayBitDepth.EightBit)
			{
				_table = new IppImage(_tableSize, 1, IppFormat.ippFormat_8u_C1, new Int32Thickness(), true, "1");
				byte* bytePointer = (byte*)(void*)_table.Buffer;
				for (int i = 0; i < _tableSize; i++)
				{
					// Scales to 0..255 and adds 0.5 before truncating, which rounds to the nearest
					// byte. For example, 0.5 becomes 127.5 + 0.5 = 128.
					float value = (i * step).ToLinearRGB();
					byte* current = bytePointer;
					bytePointer = current + 1;
					*current = (byte)(value * 255f + 0.5f);
				}
				if (channelCount == 1)
				{
					_format = PixelFormats.Gray8;
					return;
				}
				else if (channelCount == 3)
				{
					_format = PixelFormats.Rgb24;
					return;
				}
				else
				{
					_format = PixelFormats.Bgr32;
					return;
				}
			}
			else if (destinationBitDepth == GrayBitDepth.SixteenBit)
			{
				_table = new IppImage(_tableSize, 1, IppFormat.ippFormat_16u_C1, new Int32Thickness(), true, "1");
				ushort* ushortPointer = (ushort*)(void*)_table.Buffer;
				for (int j = 0; j < _tableSize; j++)
				{
					// Uses the same rounding at 16-bit scale: the value times 65535, plus 0.5,
					// then truncated.
					float value = (j * step).ToLinearRGB();
					ushort* current = ushortPointer;
					ushortPointer = current + 1;
					*current = (ushort)(value * 65535f + 0.5f);
				}
				if (channelCount == 1)
				{
					_format = PixelFormats.Gray16;
					return;
				}
				else if (channelCount == 3)
				{
					_format = PixelFormats.Rgb48;
					return;
				}
				else
				{
					_format = PixelFormats.Rgba64;
					return;
				}
			}
			else
			{
				_table = new IppImage(_tableSize, 1, IppFormat.ippFormat_32f_C1, new Int32Thickness(), true, "1");
				float* floatPointer = (float*)(void*)_table.Buffer;
				for (int k = 0; k < _tableSize; k++)
				{
					// The float table stores the curve value as it is, with no scaling or
					// rounding.
					float x = k * step;
					float* current = floatPointer;
					floatPointer = current + 1;
					*current = x.ToLinearRGB();
				}
				if (channelCount == 1)
				{
					_format = PixelFormats.Gray32Float;
					return;
				}
				else if (channelCount == 3)
				{
					_format = PixelFormats.Rgb128Float;
					return;
				}
				else
				{
					_format = PixelFormats.Rgba128Float;
					return;
				}
			}
		}

		public override PixelFormat Format
		{
			get
			{
				return _format;
			}
		}

		protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
		{
			if (Source.Format == Format)
			{
				base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
			}
		}

		/// <summary>
		/// Sends a block of pixels to the IPP routine that matches the source bytes per channel,
		/// the destination bytes per channel and the channel count. 1- and 2-byte sources go
		/// through a palette lookup with pTable, which is used for every channel. The last argument
		/// is the number of source bits that index the table (8 or 16), so the table must hold 256
		/// or 65536 entries. A 4-byte source ignores the table and uses IPP's float sRGB-to-RGB
		/// conversion on four channels. Combinations not listed return without writing to pDst.
		/// </summary>
		public static void Process(IntPtr pSrc, IppFormat srcFormat, int srcStep, IntPtr pDst, IppFormat dstFormat, int dstStep, Int32Rect roiRect, IntPtr pTable)
		{
			int channelCount = IPP.GetChannelCount(srcFormat);
			int bytesPerChannel = IPP.GetBytesPerChannel(srcFormat);
			int dstBytesPerChannel = IPP.GetBytesPerChannel(dstFormat);
			if (bytesPerChannel != 1)
			{
				if (bytesPerChannel != 2)
				{
					if (bytesPerChannel != 4)
					{
						return;
					}
					// The AC4 form works on four-channel float pixels and leaves the fourth
					// channel as it is.
					IPP.SRGBToRGB_32f_AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
					return;
				}
				else if (dstBytesPerChannel == 2)
				{
					if (channelCount == 1)
					{
						IPP.LUTPalette_16u_C1R(pSrc, srcStep, pDst, dstStep, roiRect, pTable, 16);
						return;
					}
					if (channelCount == 3)
					{
						// Multi-channel lookups take one table pointer per channel, so the same
						// table pointer is repeated for every channel.
						IPP.LUTPalette_16u_C3R(pSrc, srcStep, pDst, dstStep, roiRect, new IntPtr[]
						{
							pTable,
							pTable,
							pTable
						}, 16);
						return;
					}
					if (channelCount == 4)
					{
						IPP.LUTPalette_16u_C4R(pSrc, srcStep, pDst, dstStep, roiRect, new IntPtr[]
						{
							pTable,
							pTable,
							pTable,
							pTable
						}, 16);
						return;
					}
				}
				else if (dstBytesPerChannel == 4)
				{
					if (channelCount == 1)
					{
						IPP.LUTPalette_16u32f_C1R(pSrc, srcStep, pDst, dstStep, roiRect, pTable, 16);
						return;
					}
					if (channelCount == 3)
					{
						IPP.LUTPalette_16u32f_C3R(pSrc, srcStep, pDst, dstStep, roiRect, new IntPtr[]
						{
							pTable,
							pTable,
							pTable
						}, 16);
						return;
					}
					if (channelCount == 4)
					{
						IPP.LUTPalette_16u32f_C4R(pSrc, srcStep, pDst, dstStep, roiRect, new IntPtr[]
						{
							pTable,
							pTable,
							pTable,
							pTable
						}, 16);
						return;
					}
				}
			}
			else if (dstBytesPerChannel == 2)
			{
				if (channelCount == 1)
				{
					IPP.LUTPalette_8u16u_C1R(pSrc, srcStep, pDst, dstStep, roiRect, pTable, 8);
					return;
				}
				if (channelCount == 3)
				{
					IPP.LUTPalette_8u16u_C3R(pSrc, srcStep, pDst, dstStep, roiRect, new IntPtr[]
					{
						pTable,
						pTable,
						pTable
					}, 8);
					return;
				}
				if (channelCount == 4)
				{
					IPP.LUTPalette_8u16u_C4R(pSrc, srcStep, pDst, dstStep, roiRect, new IntPtr[]
					{
						pTable,
						pTable,
						pTable,
						pTable
					}, 8);
					return;
				}
			}
			else if (dstBytesPerChannel == 4)
			{
				if (channelCount == 1)
				{
					IPP.LUTPalette_8u32f_C1R(pSrc, srcStep, pDst, dstStep, roiRect, pTable, 8);
					return;
				}
				if (channelCount == 3)
				{
					IPP.LUTPalette_8u32f_C3R(pSrc, srcStep, pDst, dstStep, roiRect, new IntPtr[]
					{
						pTable,
						pTable,
						pTable
					}, 8);
					return;
				}
				if (channelCount == 4)
				{
					IPP.LUTPalette_8u32f_C4R(pSrc, srcStep, pDst, dstStep, roiRect, new IntPtr[]
					{
						pTable,
						pTable,
						pTable,
						pTable
					}, 8);
					return;
				}
			}
		}

		private PixelFormat _format;

		private IppImage _table;

		private int _tableSize;

		private GrayBitDepth _destinationBitDepth;
	}

	public class SRGBToRGBBitmapDeprecated : ChainedBitmap
	{
		/// <summary>
		/// Output is always 32-bit float: Rgba128Float when the source has four channels with
		/// alpha, and Rgb128Float otherwise. Both formats use 128 bits per pixel, so one
		/// four-channel routine can handle them.
		/// </summary>
		public SRGBToRGBBitmapDeprecated(BitmapSource source) : base(source)
		{
			if (source.Format.ChannelCount() == 4 && source.Format.HasAlpha())
			{
				_format = PixelFormats.Rgba128Float;
				return;
			}
			_format = PixelFormats.Rgb128Float;
		}

		public override PixelFormat Format
		{
			get
			{
				return _format;
			}
		}

		protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
		{
			BitmapSource bitmapSource = Source;
			if (bitmapSource.Format != Format)
			{
				// Sources in another format are converted to float on the fly, so the in-place
				// curve below always sees float pixels.
				bitmapSource = new IppFormatConvertedBitmap(bitmapSource, Format);
			}
			bitmapSource.CopyPixels(sourceRect, buffer, bufferSize, stride);
			Int32Rect roiRect = sourceRect.OffsetTo(0, 0);
			// Converts in place on the caller's buffer. AC4 skips the fourth channel, so alpha, or
			// the padding channel in Rgb128Float, stays unchanged.
			IPP.SRGBToRGB_32f_AC4IR(buffer, stride, roiRect);
		}

		private PixelFormat _format;
	}

	public class RGBToSRGBBitmapDeprecated : ChainedBitmap
	{
		public RGBToSRGBBitmapDeprecated(BitmapSource source) : base(source)
		{
			if (source.Format.ChannelCount() == 4 && source.Format.HasAlpha())
			{
				_format = PixelFormats.Rgba128Float;
				return;
			}
			_format = PixelFormats.Rgb128Float;
		}

		public override PixelFormat Format
		{
			get
			{
				return _format;
			}
		}

		protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
		{
			BitmapSource bitmapSource = Source;
			if (bitmapSource.Format != Format)
			{
				bitmapSource = new IppFormatConvertedBitmap(bitmapSource, Format);
			}
			bitmapSource.CopyPixels(sourceRect, buffer, bufferSize, stride);
			Int32Rect roiRect = sourceRect.OffsetTo(0, 0);
			// The same in-place step as in the sRGB-to-linear class, but with the opposite curve.
			IPP.RGBToSRGB_32f_AC4IR(buffer, stride, roiRect);
		}

		private PixelFormat _format;
	}

	public class RGBToSRGBBitmap2 : ChainedBitmap
	{
		public RGBToSRGBBitmap2(BitmapSource source) : base(source)
		{
		}

		/// <summary>
		/// Copies the source pixels through ChainedBitmap first, then applies the SSE curve in
		/// place over the width and height of the requested rectangle.
		/// </summary>
		protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
		{
			base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
			Int32Size roiSize = sourceRect.Size();
			SSE.XMImageRGBToSRGB_Rgb128F_SSE2_Curve_2(buffer, stride, ref roiSize);
		}

		public new RGBToSRGBBitmap2 Clone()
		{
			return (RGBToSRGBBitmap2)base.Clone();
		}

		public new RGBToSRGBBitmap2 CloneCurrentValue()
		{
			return (RGBToSRGBBitmap2)base.CloneCurrentValue();
		}

		protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
		{
			base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
			// The cast result is thrown away. It only makes copying from a bitmap of another type
			// fail with an InvalidCastException.
			_ = (RGBToSRGBBitmap2)sourceBitmap;
		}
	}

	public class SRGBToRGBBitmap : ChainedBitmap
	{
		public SRGBToRGBBitmap(BitmapSource source, PixelFormat destinationFormat) : base(source)
		{
			// Default keeps the source format. 8-bit results are rejected, because the conversions
			// below exist only for 16-bit integer and 32-bit float channels.
			_format = ((destinationFormat == PixelFormats.Default) ? source.Format : destinationFormat);
			if (_format.Is8Bit())
			{
				throw new ArgumentOutOfRangeException("destinationFormat must be 16-bit or 32-bit");
			}
		}

		public override PixelFormat Format
		{
			get
			{
				return _format;
			}
		}

		/// <summary>
		/// Works only when the output format equals the format ChainedBitmap reports; otherwise it
		/// throws NotImplementedException. The raw pixels are copied first, then converted in
		/// place. The routine is chosen by channel count (1, 3, or anything else treated as 4) and
		/// by bytes per channel (4 gives float, any other value gives 16-bit). For four channels,
		/// formats with alpha use the AC4 routine so that alpha is not changed.
		/// </summary>
		protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
		{
			Int32Rect roiRect = sourceRect.OffsetTo(0, 0);
			PixelFormat format = base.Format;
			int channelCount = Format.ChannelCount();
			int bytesPerChannel = Format.BytesPerChannel();
			if (format == Format)
			{
				base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
				if (channelCount == 1)
				{
					if (bytesPerChannel == 4)
					{
						IPP.SRGBToRGB_32f_C1IR(buffer, stride, roiRect);
						return;
					}
					IPP.SRGBToRGB_16u_C1IR(buffer, stride, roiRect);
					return;
				}
				else if (channelCount == 3)
				{
					if (bytesPerChannel == 4)
					{
						IPP.SRGBToRGB_32f_C3IR(buffer, stride, roiRect);
						return;
					}
					IPP.SRGBToRGB_16u_C3IR(buffer, stride, roiRect);
					return;
				}
				else if (bytesPerChannel == 4)
				{
					if (!Format.HasAlpha())
					{
						IPP.SRGBToRGB_32f_C4IR(buffer, stride, roiRect);
						return;
					}
					IPP.SRGBToRGB_32f_AC4IR(buffer, stride, roiRect);
					return;
				}
				else
				{
					if (!Format.HasAlpha())
					{
						IPP.SRGBToRGB_16u_C4IR(buffer, stride, roiRect);
						return;
					}
					IPP.SRGBToRGB_16u_AC4IR(buffer, stride, roiRect);
					return;
				}
			}
			else
			{
				throw new NotImplementedException();
			}
		}

		private PixelFormat _format;
	}

	public class RGBToSRGBBitmap : ChainedBitmap
	{
		public RGBToSRGBBitmap(BitmapSource source, PixelFormat destinationFormat) : base(source)
		{
			_format = ((destinationFormat == PixelFormats.Default) ? source.Format : destinationFormat);
			if (_format.Is8Bit())
			{
				throw new ArgumentOutOfRangeException("destinationFormat must be 16-bit or 32-bit");
			}
		}

		public override PixelFormat Format
		{
			get
			{
				return _format;
			}
		}

		/// <summary>
		/// Mirrors the sRGB-to-linear class with the linear-to-sRGB routines. It has the same
		/// format-equality requirement, the same order of copy then in-place conversion, and the
		/// same choice of routine by channel count, bytes per channel and alpha.
		/// </summary>
		protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
		{
			Int32Rect roiRect = sourceRect.OffsetTo(0, 0);
			PixelFormat format = base.Format;
			int channelCount = Format.ChannelCount();
			int bytesPerChannel = Format.BytesPerChannel();
			if (format == Format)
			{
				base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
				if (channelCount == 1)
				{
					if (bytesPerChannel == 4)
					{
						IPP.RGBToSRGB_32f_C1IR(buffer, stride, roiRect);
						return;
					}
					IPP.RGBToSRGB_16u_C1IR(buffer, stride, roiRect);
					return;
				}
				else if (channelCount == 3)
				{
					if (bytesPerChannel == 4)
					{
						IPP.RGBToSRGB_32f_C3IR(buffer, stride, roiRect);
						return;
					}
					IPP.RGBToSRGB_16u_C3IR(buffer, stride, roiRect);
					return;
				}
				else if (bytesPerChannel == 4)
				{
					if (!Format.HasAlpha())
					{
						IPP.RGBToSRGB_32f_C4IR(buffer, stride, roiRect);
						return;
					}
					IPP.RGBToSRGB_32f_AC4IR(buffer, stride, roiRect);
					return;
				}
				else
				{
					if (!Format.HasAlpha())
					{
						IPP.RGBToSRGB_16u_C4IR(buffer, stride, roiRect);
						return;
					}
					IPP.RGBToSRGB_16u_AC4IR(buffer, stride, roiRect);
					return;
				}
			}
			else
			{
				throw new NotImplementedException();
			}
		}

		private PixelFormat _format;
	}
}
