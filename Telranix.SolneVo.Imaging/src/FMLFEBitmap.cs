/*
 * Estimates foreground and background colour images from a source image and its alpha matte,
 * working coarse to fine. Each level has a half-size copy of its image and alpha, down to 1x1, and
 * takes that smaller level's result as its starting point. The smallest level begins from zeros.
 * Each larger level upsamples the coarser F and B with nearest-neighbour resizing, then refines
 * them with alternating calls to a native per-level routine. The instance overloads use the chain
 * of frozen smaller bitmaps built in the constructor. The static overloads build the pyramid from
 * IppImage buffers on each call, and CopyPixelsCore uses the static path on the requested region.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.Imaging
{
	public class FMLFEBitmap : ChainedBitmap
	{
		/// <summary>
		/// Alpha matte for Source; cropped the same way as the image wherever Source is read.
		/// </summary>
		private BitmapSource alpha;

		/// <summary>
		/// Next coarser level, about half the size in each dimension; null only at the 1x1 level,
		/// which ends the recursion in every instance Estimate overload.
		/// </summary>
		private FMLFEBitmap smallBitmap;

		/// <summary>
		/// Total number of refinement passes at this level; each loop iteration runs two, so loops
		/// run innerIterations / 2 times.
		/// </summary>
		private int innerIterations;

		/// <summary>
		/// Passed unchanged to every per-level call and to the smaller levels.
		/// </summary>
		private float omega;

		private float reg;

		/// <summary>
		/// Forwarded to the native per-level calls of this level only; smaller levels keep their
		/// own setting, which defaults to false.
		/// </summary>
		private bool useOpenMP;

		/// <summary>
		/// Border width, in pixels, given to the buffers that CopyPixelsCore builds.
		/// </summary>
		private int padding_wb;

		/// <summary>
		/// Builds the entire pyramid at once: each constructor call creates and freezes the next
		/// smaller level. Rounding up when halving makes the sizes reach 1x1, e.g. 5x3 becomes 3x2,
		/// then 2x1, then 1x1.
		/// </summary>
		public FMLFEBitmap(BitmapSource image, BitmapSource alpha, float omega = 0.1f, float reg = 0.005f) : base(image)
		{
			padding_wb = 1;
			// Same rule as GetIterations with its defaults: a level of 32x32 or less gets 10
			// passes, and a level with either side over 32 gets 2.
			innerIterations = ((image.PixelWidth <= 32 && image.PixelHeight <= 32) ? 10 : 2);
			this.alpha = alpha;
			this.omega = omega;
			this.reg = reg;
			// A 1x1 level keeps smallBitmap null and so becomes the base case.
			if (image.PixelWidth <= 1 && image.PixelHeight <= 1)
			{
				return;
			}
			int pixelWidth = (image.PixelWidth + 1) / 2;
			int pixelHeight = (image.PixelHeight + 1) / 2;
			IppMemoryBitmap image_small = new IppMemoryBitmap(new ResizedBitmap(image, pixelWidth, pixelHeight, IppiInterpolationType.ippSuper));
			image_small.Freeze();
			IppMemoryBitmap alpha_small = new IppMemoryBitmap(new ResizedBitmap(alpha, pixelWidth, pixelHeight, IppiInterpolationType.ippSuper));
			alpha_small.Freeze();
			smallBitmap = new FMLFEBitmap(image_small, alpha_small, omega, reg);
			smallBitmap.Freeze();
		}

		public bool UseOpenMP
		{
			get
			{
				return useOpenMP;
			}
			set
			{
				useOpenMP = value;
			}
		}

		/// <summary>
		/// Fills caller-supplied F and B for sourceRect with no extra context margin, so passes
		/// near the rectangle edge see only the rectangle itself.
		/// </summary>
		public void Estimate(Int32Rect sourceRect, IppImage F, IppImage B)
		{
			Int32Thickness padding = default(Int32Thickness);
			int loopCount = innerIterations / 2;
			int margin = 0;
			if (smallBitmap != null)
			{
				// With margin 0 this clips sourceRect to the image size. The resulting padding is
				// not used later.
				Int32Rect inflatedRect = sourceRect.SafeInflate((Int32Thickness)margin, this.Size(), out padding);
				Int32Thickness smallPadding;
				// Finds the region of the smaller level that covers inflatedRect, so the recursive
				// call only computes what the upsampling step reads.
				IPP.ResizeGetSrcRoi_32f(smallBitmap.Size(), this.Size(), inflatedRect, IppiInterpolationType.ippNearest, out Int32Rect smallRoi, out smallPadding);
				IppImage smallF = new IppImage(smallRoi.Width, smallRoi.Height, IppFormat.ippFormat_32f_C4, default(Int32Thickness));
				IppImage smallB = new IppImage(smallRoi.Width, smallRoi.Height, IppFormat.ippFormat_32f_C4, default(Int32Thickness));
				smallBitmap.Estimate(smallRoi, smallF, smallB);
				// Upsamples the coarse result into F to give the starting point for this level's
				// passes; the coarse buffer is released right after.
				IPP.Resize_32f(smallF, smallBitmap.Size(), smallF.Stride, F, this.Size(), F.Stride, inflatedRect.TopLeft(), inflatedRect.Size(), 4, IppiInterpolationType.ippNearest, 1f / 3f, 1f / 3f, 3, IppiBorderType.ippBorderRepl);
				smallF.Dispose();
				IPP.Resize_32f(smallB, smallBitmap.Size(), smallB.Stride, B, this.Size(), B.Stride, inflatedRect.TopLeft(), inflatedRect.Size(), 4, IppiInterpolationType.ippNearest, 1f / 3f, 1f / 3f, 3, IppiBorderType.ippBorderRepl);
				smallB.Dispose();
				IppImage tempF = F.Clone(false);
				IppImage tempB = B.Clone(false);
				using IppImage I = IppImage.Create(Source, sourceRect, margin, IppFormat.ippFormat_32f_C4);
				using IppImage A = IppImage.Create(alpha, sourceRect, margin, IppFormat.ippFormat_32f_C1);
				// Ping-pong between two buffer pairs: the first pass reads F,B and writes temp,
				// and the second reads temp and writes back, so the current estimate is always in
				// F and B at the end of each iteration.
				for (int i = 0; i < loopCount; i++)
				{
					IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(I, I.Stride, A, A.Stride, F, F.Stride, B, B.Stride, tempF, tempF.Stride, tempB, tempB.Stride, I.BoundsWithBorder, omega, reg, UseOpenMP);
					IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(I, I.Stride, A, A.Stride, tempF, tempF.Stride, tempB, tempB.Stride, F, F.Stride, B, B.Stride, I.BoundsWithBorder, omega, reg, UseOpenMP);
				}
				tempF.Dispose();
				tempB.Dispose();
				return;
			}
			// Base case: F and B start as zeros, including their border.
			IPP.Set_32f_C4R(new float[4], F, F.Stride, F.BoundsWithBorder);
			IPP.Set_32f_C4R(new float[4], B, B.Stride, B.BoundsWithBorder);
			using (IppImage oF = F.Clone(false))
			{
				using IppImage oB = B.Clone(false);
				using IppImage I2 = IppImage.Create(Source, sourceRect, margin, IppFormat.ippFormat_32f_C4);
				using IppImage A2 = IppImage.Create(alpha, sourceRect, margin, IppFormat.ippFormat_32f_C1);
				for (int j = 0; j < loopCount; j++)
				{
					IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(I2, I2.Stride, A2, A2.Stride, F, F.Stride, B, B.Stride, oF, oF.Stride, oB, oB.Stride, I2.BoundsWithBorder, omega, reg, UseOpenMP);
					IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(I2, I2.Stride, A2, A2.Stride, oF, oF.Stride, oB, oB.Stride, F, F.Stride, B, B.Stride, I2.BoundsWithBorder, omega, reg, UseOpenMP);
				}
			}
		}

		/// <summary>
		/// Allocates and returns F and B; the caller owns them and must dispose them. The region is
		/// widened by innerIterations + 1 pixels, clipped at the image edges, so pixels near the
		/// rectangle edge get neighbours from outside it. For innerIterations 2, the margin is 3.
		/// </summary>
		public void Estimate(Int32Rect sourceRect, out IppImage F, out IppImage B)
		{
			Int32Thickness padding = default(Int32Thickness);
			int loopCount = innerIterations / 2;
			int margin = innerIterations + 1;
			if (smallBitmap != null)
			{
				Int32Rect inflatedRect = sourceRect.SafeInflate((Int32Thickness)margin, this.Size(), out padding);
				IPP.ResizeGetSrcRoi_32f(smallBitmap.Size(), this.Size(), inflatedRect, IppiInterpolationType.ippNearest, out var smallRoi, out var _);
				smallBitmap.Estimate(smallRoi, out var smallF, out var smallB);
				// F and B carry the clipped padding as a border, so the refinement covers the
				// whole widened area and not only sourceRect.
				F = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C4, padding);
				B = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C4, padding);
				// Indexing at minus the padding gives the top-left corner of the border, which
				// lines up with inflatedRect.TopLeft.
				IPP.Resize_32f(smallF, smallBitmap.Size(), smallF.Stride, F[-padding.Left, -padding.Top], this.Size(), F.Stride, inflatedRect.TopLeft(), inflatedRect.Size(), 4, IppiInterpolationType.ippNearest, 1f / 3f, 1f / 3f, 3, IppiBorderType.ippBorderRepl);
				smallF.Dispose();
				IPP.Resize_32f(smallB, smallBitmap.Size(), smallB.Stride, B[-padding.Left, -padding.Top], this.Size(), B.Stride, inflatedRect.TopLeft(), inflatedRect.Size(), 4, IppiInterpolationType.ippNearest, 1f / 3f, 1f / 3f, 3, IppiBorderType.ippBorderRepl);
				smallB.Dispose();
				IppImage tempF = F.Clone(false);
				IppImage tempB = B.Clone(false);
				using IppImage I = IppImage.Create(Source, sourceRect, padding, IppFormat.ippFormat_32f_C4);
				using IppImage A = IppImage.Create(alpha, sourceRect, padding, IppFormat.ippFormat_32f_C1);
				for (int i = 0; i < loopCount; i++)
				{
					IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(I, I.Stride, A, A.Stride, F, F.Stride, B, B.Stride, tempF, tempF.Stride, tempB, tempB.Stride, I.BoundsWithBorder, omega, reg, UseOpenMP);
					IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(I, I.Stride, A, A.Stride, tempF, tempF.Stride, tempB, tempB.Stride, F, F.Stride, B, B.Stride, I.BoundsWithBorder, omega, reg, UseOpenMP);
				}
				tempF.Dispose();
				tempB.Dispose();
				return;
			}
			// At the 1x1 level the outputs are unpadded single pixels and the passes cover only
			// Bounds.
			F = new IppImage(1, 1, IppFormat.ippFormat_32f_C4);
			B = new IppImage(1, 1, IppFormat.ippFormat_32f_C4);
			using IppImage oF = F.Clone(false);
			using IppImage oB = B.Clone(false);
			using IppImage I2 = IppImage.Create(Source, sourceRect, 0, IppFormat.ippFormat_32f_C4);
			using IppImage A2 = IppImage.Create(alpha, sourceRect, 0, IppFormat.ippFormat_32f_C1);
			for (int j = 0; j < loopCount; j++)
			{
				IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(I2, I2.Stride, A2, A2.Stride, F, F.Stride, B, B.Stride, oF, oF.Stride, oB, oB.Stride, I2.Bounds, omega, reg, UseOpenMP);
				IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(I2, I2.Stride, A2, A2.Stride, oF, oF.Stride, oB, oB.Stride, F, F.Stride, B, B.Stride, I2.Bounds, omega, reg, UseOpenMP);
			}
		}

		/// <summary>
		/// Like the previous overload, but also returns the cropped image and alpha, with radius
		/// extra pixels of context on top of the refinement margin. When this level has no smaller
		/// level, all four outputs remain null.
		/// </summary>
		public void Estimate(Int32Rect sourceRect, out IppImage I, out IppImage A, out IppImage F, out IppImage B, int radius)
		{
			int loopCount = innerIterations / 2;
			radius += innerIterations + 1;
			F = (B = (A = (I = null)));
			Int32Thickness padding = default(Int32Thickness);
			if (smallBitmap != null)
			{
				Int32Rect inflatedRect = sourceRect.SafeInflate((Int32Thickness)radius, this.Size(), out padding);
				IPP.ResizeGetSrcRoi_32f(smallBitmap.Size(), this.Size(), inflatedRect, IppiInterpolationType.ippNearest, out var smallRoi, out var _);
				smallBitmap.Estimate(smallRoi, out var smallF, out var smallB);
				F = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C4, padding);
				IPP.Resize_32f(smallF, smallBitmap.Size(), smallF.Stride, F[-padding.Left, -padding.Top], this.Size(), F.Stride, inflatedRect.TopLeft(), inflatedRect.Size(), 4, IppiInterpolationType.ippNearest, 1f / 3f, 1f / 3f, 3, IppiBorderType.ippBorderRepl);
				smallF.Dispose();
				B = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C4, padding);
				IPP.Resize_32f(smallB, smallBitmap.Size(), smallB.Stride, B[-padding.Left, -padding.Top], this.Size(), B.Stride, inflatedRect.TopLeft(), inflatedRect.Size(), 4, IppiInterpolationType.ippNearest, 1f / 3f, 1f / 3f, 3, IppiBorderType.ippBorderRepl);
				smallB.Dispose();
				I = IppImage.Create(Source, sourceRect, radius, IppFormat.ippFormat_32f_C4);
				A = IppImage.Create(alpha, sourceRect, radius, IppFormat.ippFormat_32f_C1);
				IppImage tempF = F.Clone(false);
				IppImage tempB = B.Clone(false);
				// Same ping-pong as above; the final estimate ends up in F and B.
				for (int i = 0; i < loopCount; i++)
				{
					IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(I, I.Stride, A, A.Stride, F, F.Stride, B, B.Stride, tempF, tempF.Stride, tempB, tempB.Stride, I.BoundsWithBorder, omega, reg, UseOpenMP);
					IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(I, I.Stride, A, A.Stride, tempF, tempF.Stride, tempB, tempB.Stride, F, F.Stride, B, B.Stride, I.BoundsWithBorder, omega, reg, UseOpenMP);
				}
				tempF.Dispose();
				tempB.Dispose();
			}
		}

		/// <summary>
		/// Picks the pass count by size: 33x10 gives n_big_iterations (2 by default), and 32x32
		/// gives n_small_iterations (10).
		/// </summary>
		public static int GetIterations(Int32Size size, int n_small_iterations = 10, int n_big_iterations = 2, int small_size = 32)
		{
			if (size.Width > small_size || size.Height > small_size)
			{
				return n_big_iterations;
			}
			return n_small_iterations;
		}

		public static void Estimate(IppImage I, IppImage A, IppImage F, IppImage B, float omega = 0.1f, float reg = 0.005f, bool useOpenMP = false)
		{
			int loopCount = GetIterations(I.Size) / 2;
			if (I.Width > 1 || I.Height > 1)
			{
				int width = I.Width + 1 >> 1;
				int height = I.Height + 1 >> 1;
				// Downsampling is nearest-neighbour and allocates new images, which are disposed
				// once the coarse estimate is done.
				IppImage smallI = IppImage.ResizeNearest(I, new Int32Size(width, height));
				IppImage smallA = IppImage.ResizeNearest(A, new Int32Size(width, height));
				IppImage smallF = new IppImage(width, height, IppFormat.ippFormat_32f_C4);
				IppImage smallB = new IppImage(width, height, IppFormat.ippFormat_32f_C4);
				Estimate(smallI, smallA, smallF, smallB, omega, 0.005f, useOpenMP: false);
				smallI.Dispose();
				smallA.Dispose();
				// Scales the coarse F to the full F.Size from the origin, so this overload never
				// offsets into a border.
				IPP.Resize_32f(smallF, smallF.Size, smallF.Stride, F, F.Size, F.Stride, new Int32Point(0, 0), F.Size, 4, IppiInterpolationType.ippNearest, 1f / 3f, 1f / 3f, 3, IppiBorderType.ippBorderRepl);
				smallF.Dispose();
				IPP.Resize_32f(smallB, smallB.Size, smallB.Stride, B, B.Size, B.Stride, new Int32Point(0, 0), B.Size, 4, IppiInterpolationType.ippNearest, 1f / 3f, 1f / 3f, 3, IppiBorderType.ippBorderRepl);
				smallB.Dispose();
				IppImage tempF = F.Clone(false);
				IppImage tempB = B.Clone(false);
				for (int i = 0; i < loopCount; i++)
				{
					IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(I, I.Stride, A, A.Stride, F, F.Stride, B, B.Stride, tempF, tempF.Stride, tempB, tempB.Stride, I.Bounds, omega, reg, useOpenMP);
					IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(I, I.Stride, A, A.Stride, tempF, tempF.Stride, tempB, tempB.Stride, F, F.Stride, B, B.Stride, I.Bounds, omega, reg, useOpenMP);
				}
				tempF.Dispose();
				tempB.Dispose();
				return;
			}
			// Base case: zero the single pixel, then run the passes without OpenMP.
			IPP.Set_32f_C4R(new float[4], F, F.Stride, F.Bounds);
			IPP.Set_32f_C4R(new float[4], B, B.Stride, B.Bounds);
			IppImage oF = F.Clone(false);
			IppImage oB = B.Clone(false);
			for (int j = 0; j < loopCount; j++)
			{
				IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(I, I.Stride, A, A.Stride, F, F.Stride, B, B.Stride, oF, oF.Stride, oB, oB.Stride, I.Bounds, omega, reg, useOpenMP: false);
				IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(I, I.Stride, A, A.Stride, oF, oF.Stride, oB, oB.Stride, F, F.Stride, B, B.Stride, I.Bounds, omega, reg, useOpenMP: false);
			}
			oF.Dispose();
			oB.Dispose();
		}

		/// <summary>
		/// Same coarse-to-fine scheme as the 32-bit static overload, but for 8-bit 3-channel
		/// images, so the 8-bit resize, set and per-level routines are used with 3 channels instead
		/// of 4. As there, the recursive call passes 0.005f as reg and turns OpenMP off.
		/// </summary>
		public static void Estimate_8u_C3R(IppImage I, IppImage A, IppImage F, IppImage B, float omega = 0.1f, float reg = 0.005f, bool useOpenMP = false)
		{
			int loopCount = GetIterations(I.Size) / 2;
			if (I.Width > 1 || I.Height > 1)
			{
				int width = I.Width + 1 >> 1;
				int height = I.Height + 1 >> 1;
				IppImage smallI = IppImage.ResizeNearest(I, new Int32Size(width, height));
				IppImage smallA = IppImage.ResizeNearest(A, new Int32Size(width, height));
				IppImage smallF = new IppImage(width, height, IppFormat.ippFormat_8u_C3);
				IppImage smallB = new IppImage(width, height, IppFormat.ippFormat_8u_C3);
				Estimate_8u_C3R(smallI, smallA, smallF, smallB, omega, 0.005f, useOpenMP: false);
				smallI.Dispose();
				smallA.Dispose();
				IPP.Resize_8u(smallF, smallF.Size, smallF.Stride, F, F.Size, F.Stride, new Int32Point(0, 0), F.Size, 3, IppiInterpolationType.ippNearest, 1f / 3f, 1f / 3f, 3, IppiBorderType.ippBorderRepl);
				smallF.Dispose();
				IPP.Resize_8u(smallB, smallB.Size, smallB.Stride, B, B.Size, B.Stride, new Int32Point(0, 0), B.Size, 3, IppiInterpolationType.ippNearest, 1f / 3f, 1f / 3f, 3, IppiBorderType.ippBorderRepl);
				smallB.Dispose();
				IppImage tempF = F.Clone(false);
				IppImage tempB = B.Clone(false);
				for (int i = 0; i < loopCount; i++)
				{
					IPP.FastMultiLevelForegroundEstimationComputeLevel_8u_C3R(I, I.Stride, A, A.Stride, F, F.Stride, B, B.Stride, tempF, tempF.Stride, tempB, tempB.Stride, I.Bounds, omega, reg, useOpenMP);
					IPP.FastMultiLevelForegroundEstimationComputeLevel_8u_C3R(I, I.Stride, A, A.Stride, tempF, tempF.Stride, tempB, tempB.Stride, F, F.Stride, B, B.Stride, I.Bounds, omega, reg, useOpenMP);
				}
				tempF.Dispose();
				tempB.Dispose();
				return;
			}
			// Base case: the single F and B pixels start as black before the passes.
			IPP.Set_8u_C3R(new byte[3], F, F.Stride, F.Bounds);
			IPP.Set_8u_C3R(new byte[3], B, B.Stride, B.Bounds);
			IppImage oF = F.Clone(false);
			IppImage oB = B.Clone(false);
			for (int j = 0; j < loopCount; j++)
			{
				IPP.FastMultiLevelForegroundEstimationComputeLevel_8u_C3R(I, I.Stride, A, A.Stride, F, F.Stride, B, B.Stride, oF, oF.Stride, oB, oB.Stride, I.Bounds, omega, reg, useOpenMP: false);
				IPP.FastMultiLevelForegroundEstimationComputeLevel_8u_C3R(I, I.Stride, A, A.Stride, oF, oF.Stride, oB, oB.Stride, F, F.Stride, B, B.Stride, I.Bounds, omega, reg, useOpenMP: false);
			}
			oF.Dispose();
			oB.Dispose();
		}

		/// <summary>
		/// Computes only the requested region: it crops image and alpha with a one-pixel border and
		/// runs the static pyramid on that crop. The instance chain in smallBitmap is not used
		/// here. Only F reaches the output buffer; B is computed and discarded.
		/// </summary>
		protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
		{
			using IppImage I = IppImage.Create(Source, sourceRect, padding_wb, IppFormat.ippFormat_32f_C4);
			using IppImage A = IppImage.Create(alpha, sourceRect, padding_wb, IppFormat.ippFormat_32f_C1);
			using IppImage F = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C4, padding_wb);
			using (IppImage B = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C4, padding_wb))
			{
				Estimate(I, A, F, B, omega, reg, UseOpenMP);
			}
			// Converts the interior of F, without its border, to this bitmap's pixel format and
			// writes it into the caller's buffer with the caller's stride.
			IPP.Convert(F, F.Stride, F.Format, buffer, stride, IPP.GetIppFormat(Format), F.Bounds);
		}
	}
}
