using System;
using System.Threading.Tasks;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace System.Windows.Media.Imaging
{
	public static partial class BitmapSourceExtensions
	{
		/// <summary>
		/// Colour of one pixel, read as Bgra32.
		/// </summary>
		public static Color GetColor(this BitmapSource bitmapSource, int x, int y)
		{
			BitmapSource bgra = bitmapSource.Format == PixelFormats.Bgra32
				? bitmapSource
				: new FormatConvertedBitmap(bitmapSource, PixelFormats.Bgra32, null, 0);
			byte[] pixel = new byte[4];
			bgra.CopyPixels(new Int32Rect(x, y, 1, 1), pixel, 4, 0);
			return Color.FromArgb(pixel[3], pixel[2], pixel[1], pixel[0]);
		}

		/// <summary>
		/// 256-bin histograms of red, green, blue and gray (ColorHelper.RGBToGray) over the whole
		/// bitmap, read as Bgra32. Peak is the highest count of the four.
		/// </summary>
		public static HistogramData GetHistogram(BitmapSource bitmapSource)
		{
			BitmapSource bgra = bitmapSource.Format == PixelFormats.Bgra32
				? bitmapSource
				: new FormatConvertedBitmap(bitmapSource, PixelFormats.Bgra32, null, 0);
			var histogram = new HistogramData();
			int width = bgra.PixelWidth;
			var row = new byte[width * 4];
			for (int y = 0; y < bgra.PixelHeight; y++)
			{
				bgra.CopyPixels(new Int32Rect(0, y, width, 1), row, row.Length, 0);
				for (int i = 0; i < row.Length; i += 4)
				{
					histogram.B[row[i]]++;
					histogram.G[row[i + 1]]++;
					histogram.R[row[i + 2]]++;
					histogram.L[Math.Clamp(Telranix.SolneVo.Imaging.Helpers.ColorHelper.RGBToGray(row[i + 2], row[i + 1], row[i]), 0, 255)]++;
				}
			}
			for (int i = 0; i < 256; i++)
			{
				histogram.Peak = Math.Max(histogram.Peak, Math.Max(Math.Max(histogram.L[i], histogram.R[i]), Math.Max(histogram.G[i], histogram.B[i])));
			}
			return histogram;
		}

		/// <summary>
		/// Copies sourceRect into buffer converted to dstFormat, swapping red and blue when the
		/// source order differs from isRGB. Memory bitmaps are read in place; other sources are
		/// copied first.
		/// </summary>
		public static bool ConvertPixels(this BitmapSource bitmapSource, Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride, IppFormat dstFormat, bool isRGB)
		{
			if (sourceRect.Width <= 0 || sourceRect.Height <= 0)
			{
				sourceRect = Bounds(bitmapSource);
			}
			CheckConvertPixels(bitmapSource, sourceRect, buffer, bufferSize, stride, dstFormat);
			Int32Rect roi = sourceRect.OffsetTo(0, 0);
			if (bitmapSource is IppMemoryBitmap memoryBitmap)
			{
				IppImage image = memoryBitmap.InternalImage2;
				return IPP.Convert(image[sourceRect.X, sourceRect.Y], image.Stride, image.Format, buffer, stride, dstFormat, roi, image.IsRGB != isRGB) == IppStatus.ippStsNoErr;
			}
			using (IppImage copy = new IppImage(bitmapSource, sourceRect))
			{
				return IPP.Convert(copy[0, 0], copy.Stride, copy.Format, buffer, stride, dstFormat, roi, copy.IsRGB != isRGB) == IppStatus.ippStsNoErr;
			}
		}

		/// <summary>
		/// Copies sourceRect in as many parts as there are processors, the parts running in
		/// parallel under options.
		/// </summary>
		public static bool CopyPixelsParallel(this BitmapSource bitmapSource, Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride, ParallelOptions options = null)
		{
			int bytesPerPixel = bitmapSource.Format.BytesPerPixel();
			var parts = Subdivide(sourceRect, stride, bytesPerPixel, Environment.ProcessorCount);
			Parallel.ForEach(parts, options ?? new ParallelOptions(), part =>
			{
				bitmapSource.CopyPixels(part.Item1, buffer + part.Item2, bufferSize - part.Item2, stride);
			});
			return true;
		}

		/// <summary>
		/// Copies sourceRect in tiles of tileWidth x tileHeight pixels, the tiles running in
		/// parallel under options.
		/// </summary>
		public static bool CopyPixelsTiled(this BitmapSource bitmapSource, Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride, int tileWidth, int tileHeight, ParallelOptions options = null)
		{
			int bytesPerPixel = bitmapSource.Format.BytesPerPixel();
			int columns = (sourceRect.Width + tileWidth - 1) / tileWidth;
			int rows = (sourceRect.Height + tileHeight - 1) / tileHeight;
			Parallel.For(0, columns * rows, options ?? new ParallelOptions(), i =>
			{
				int dx = i % columns * tileWidth;
				int dy = i / columns * tileHeight;
				var tile = new Int32Rect(sourceRect.X + dx, sourceRect.Y + dy, Math.Min(tileWidth, sourceRect.Width - dx), Math.Min(tileHeight, sourceRect.Height - dy));
				int offset = dy * stride + dx * bytesPerPixel;
				bitmapSource.CopyPixels(tile, buffer + offset, bufferSize - offset, stride);
			});
			return true;
		}

		/// <summary>
		/// Address of pixel (x, y) and the row stride when the bitmap keeps its pixels in one
		/// buffer of its own (memory and buffered bitmaps); false otherwise.
		/// </summary>
		public static bool TryGetBuffer(this BitmapSource bitmapSource, int x, int y, out IntPtr buffer, out int stride)
		{
			if (bitmapSource is IppMemoryBitmap memoryBitmap)
			{
				buffer = memoryBitmap.BufferAt(x, y);
				stride = memoryBitmap.Stride;
				return true;
			}
			if (bitmapSource is BufferedBitmap ownBuffer)
			{
				stride = ownBuffer.Stride;
				buffer = ownBuffer.Buffer + y * stride + x * ownBuffer.Format.BytesPerPixel();
				return true;
			}
			if (bitmapSource is IBufferedBitmap bufferedBitmap)
			{
				stride = bufferedBitmap.Stride;
				buffer = bufferedBitmap.Buffer + y * stride + x * bufferedBitmap.Format.BytesPerPixel();
				return true;
			}
			buffer = IntPtr.Zero;
			stride = 0;
			return false;
		}
	}
}
