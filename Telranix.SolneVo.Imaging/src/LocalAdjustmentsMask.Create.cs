using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
	public partial class LocalAdjustmentsMask
	{
		/// <summary>
		/// A zeroed gray mask of the given size and bit depth, flagged constant and fully unmasked.
		/// </summary>
		public LocalAdjustmentsMask(int pixelWidth, int pixelHeight, GrayBitDepth bitDepth)
			: base(pixelWidth, pixelHeight, 96, 96, bitDepth == GrayBitDepth.SixteenBit ? PixelFormats.Gray16 : PixelFormats.Gray8, null)
		{
			this._bitDepth = bitDepth;
			this.Max = bitDepth == GrayBitDepth.SixteenBit ? ushort.MaxValue : byte.MaxValue;
			this.Size = bitDepth == GrayBitDepth.SixteenBit ? 2u : 1u;
			this._flags = (BitmapFlags.IsAllUnmasked | BitmapFlags.IsConstant);
		}

		/// <summary>
		/// A mask of the source's size and bit depth filled from one channel of the source.
		/// </summary>
		public LocalAdjustmentsMask(BitmapSource bitmapSource, Channel channel)
			: this(bitmapSource.PixelWidth, bitmapSource.PixelHeight, bitmapSource.Format.BitDepth())
		{
			this.Fill(bitmapSource, channel);
		}

		/// <summary>
		/// Samples at or below this value count as background when contours are traced (half of
		/// Max: 127 or 32767).
		/// </summary>
		internal int BackgroundThreshold => (int)(this.Max / 2);

		/// <summary>
		/// Label written by the contour tracer on background pixels next to an edge (half of Max,
		/// as ContourHelper2 marks them).
		/// </summary>
		internal uint TracedBackgroundLabel => this.Max / 2;
	}
}
