/*
 * Blurs the source by filtering it with a sum of one or two complex-valued Gaussian-style kernels.
 * GenerateKernels builds each kernel from a fixed table of per-component parameters, by point
 * sampling or by integrating over each pixel, then normalizes the kernels and caches two-component
 * results. The constructor stores the right half of those kernels in a one-row IPP image, together
 * with the component weights. CopyPixelsCore loads the requested rectangle plus a border as
 * four-channel floats and optionally boosts bright pixels. It then calls an IPP circular
 * depth-of-field routine, converting back to the output format when that format is not 128-bit.
 */
using System.Windows.Media;
using System;
using System.Collections.Generic;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
	public class SimpleLensBlurBitmap : ChainedBitmap
	{
		#region Constants

		/// <summary>
		/// Kernels are evaluated out to 1.1 times their radius, and the constructor multiplies the
		/// blur radius by the same factor.
		/// </summary>
		public const double TransitionBandwidth = 1.1;

		#endregion

		#region Variables and properties

		/// <summary>
		/// Highlight boost strength, stored as one fifth of the constructor's hdr argument; a value
		/// of zero or less skips the boost.
		/// </summary>
		private float hdr;
		/// <summary>
		/// One-row float image holding the centre and right-hand taps of each component kernel,
		/// interleaved per pixel. Its width also sets the border.
		/// </summary>
		private IppImage kernelData;
		/// <summary>
		/// Component weights flattened as X, Y pairs, one pair per component, passed to the IPP
		/// filter.
		/// </summary>
		private float[] kernelSlopePixelSlopeData;
		/// <summary>
		/// Ratio of the scaled radius to the whole-pixel kernel radius. For a positive radius it
		/// lies in (0, 1], e.g. 3.3/4 = 0.825.
		/// </summary>
		private float pixelSlopeOffset;
		private int _componentCount;

		/// <summary>
		/// Shared by all instances, keyed by whole-pixel radius and filled only for two-component
		/// kernels. A hit returns the same arrays, so callers must not modify them.
		/// </summary>
		private static Dictionary<int, float2[][]> kernelsCache = new Dictionary<int, float2[][]>();

		protected SimpleLensBlurBitmap()
		{
		}

		#endregion

		/// <summary>
		/// Samples sampleCount evenly spaced x values from start to end and returns (x, cos, sin),
		/// where cos and sin are the real and imaginary parts of exp(x²·mu.Y)·e^(i·x²·mu.X).
		/// sampleCount must be at least 2, since the step divides by sampleCount - 1.
		/// </summary>
		private static float3[] GetCurveWeighs(double start, double end, int sampleCount, float2 mu)
		{
			float3[] result = new float3[sampleCount];
			double step = (end - start) / (sampleCount - 1);
			for (int i = 0;i < sampleCount;i++)
			{
				double x = start + i * step;
				double cos = Math.Cos(x * x * mu.X) * Math.Exp(x * x * mu.Y);
				double sin = Math.Sin(x * x * mu.X) * Math.Exp(x * x * mu.Y);
				result[i] = new float3((float)x, (float)cos, (float)sin);
			}
			return result;
		}

		/// <summary>
		/// Simpson's rule over the sampled points: the end points weigh 1, odd interior points 4
		/// and even interior points 2, and the sum is scaled by step/3. With 3 points this is (y0 +
		/// 4·y1 + y2)·h/3. It needs an odd point count, which GenerateSymetricKernel guarantees.
		/// </summary>
		private static float2 IntegrateApproximation(float3[] xyzPoints)
		{
			int nbPoints = xyzPoints.Length;

			float cosSum = xyzPoints[0].Y + xyzPoints[nbPoints - 1].Y;
			float sinSum = xyzPoints[0].Z + xyzPoints[nbPoints - 1].Z;

			for (int i = 1;i < nbPoints - 1;i++)
			{
				float scale = (i % 2 == 0) ? 2.0f : 4.0f;

				cosSum += scale * xyzPoints[i].Y;
				sinSum += scale * xyzPoints[i].Z;
			}


			float step = (xyzPoints[nbPoints - 1].X - xyzPoints[0].X) / (nbPoints - 1);

			return new float2(cosSum, sinSum) * step / 3.0f;
		}

		/// <summary>
		/// kernelSradius is the full tap count (2r+1). Each tap integrates the complex curve across
		/// its one-pixel cell, with x scaled by TransitionBandwidth/radius. Example: 5 taps (radius
		/// 2) and sampleCount 16 give ceil(16/5)=4 samples, made odd as 5; tap 0 covers -2.5..-1.5,
		/// so x runs from -1.375 to -0.825.
		/// </summary>
		private static float2[] GenerateSymetricKernel(int kernelSradius, float2 mu, int sampleCount)
		{
			int radius = (kernelSradius - 1) / 2;
			int samples = Math.Max((int)Math.Ceiling(sampleCount / (double)kernelSradius), 2);
			if (samples % 2 == 0)
				samples++;

			int dataOffset = -(kernelSradius / 2);

			float2[] kernelData = new float2[kernelSradius];

			for (int i = 0;i < kernelSradius;i++)
			{
				double curveStart = dataOffset - 0.5 + i;
				double start = curveStart / radius * TransitionBandwidth;
				double end = (curveStart + 1.0) / radius * TransitionBandwidth;

				float3[] xyzPoints = GetCurveWeighs(start, end, samples, mu);

				float2 integrale = IntegrateApproximation(xyzPoints);

				kernelData[i] = integrale;
			}

			return kernelData;
		}

		/// <summary>
		/// Returns one array of 2r+1 complex taps per component and sets weights from the table
		/// that matches the component count. The count must be 1 to 5; any other count throws
		/// NotImplementedException. A sampleCount above 1 integrates each tap over its pixel;
		/// otherwise the taps are point samples.
		/// </summary>
		public static float2[][] GenerateKernels(int components, int radius, out float2[] weights, int sampleCount = 1)
		{
			float2[] kernels;
			if (components == 1)
			{
				kernels = new float2[] { new float2(1.624835f, -0.862325f) };
				weights = new float2[] { new float2(0.767583f, 1.862321f) };
			}
			else if (components == 2)
			{
				kernels = new float2[] { new float2(5.268909f, -0.886528f), new float2(1.558213f, -1.960518f) };
				weights = new float2[] { new float2(0.411259f, -0.548794f), new float2(0.513282f, 4.561110f) };
			}
			else if (components == 3)
			{
				kernels = new float2[] { new float2(5.043495f, -2.176490f), new float2(9.027613f, -1.019306f), new float2(1.597273f, -2.815110f) };
				weights = new float2[] { new float2(1.621035f, -2.105439f), new float2(-0.280860f, -0.162882f), new float2(-0.366471f, 10.300301f) };
			}
			else if (components == 4)
			{
				kernels = new float2[] { new float2(1.553635f, -4.338459f), new float2(4.693183f, -3.839993f), new float2(8.178137f, -2.791880f), new float2(12.328289f, -1.342190f) };
				weights = new float2[] { new float2(-5.767909f, 46.1644f), new float2(9.795391f, -15.227561f), new float2(-3.048324f, 0.302959f), new float2(0.010001f, 0.24465f) };
			}
			else if (components == 5)
			{
				kernels = new float2[] { new float2(1.685979f, -4.892608f), new float2(4.998496f, -4.71187f), new float2(8.244168f, -4.052795f), new float2(11.900859f, -2.929212f), new float2(16.116383f, -1.512961f) };
				weights = new float2[] { new float2(-22.356787f, 85.91246f), new float2(35.918938f, -28.875618f), new float2(-13.212253f, -1.578428f), new float2(0.507991f, 1.816328f), new float2(0.138051f, -0.01f) };
			}
			else
				throw new NotImplementedException();

			// weights is already assigned at this point, so a cache hit still returns it.
			float2[][] cachedKernels;
			if (components == 2 && kernelsCache.TryGetValue(radius, out cachedKernels))
				return cachedKernels;

			int kernelsData = radius * 2 + 1;

			float2[][] result = new float2[components][];

			// Compute complex exponential for each gaussian
			for (int gaus = 0;gaus < components;gaus++)
			{
				if (sampleCount > 1)
				{
					result[gaus] = GenerateSymetricKernel(kernelsData, kernels[gaus], sampleCount);
				}
				else
				{
					float2 mu = kernels[gaus];
					result[gaus] = new float2[kernelsData];

					// The centre tap is exp(0) = (1, 0). The loop below writes it again at i = 0
					// and mirrors every other tap, so the kernel is symmetric.
					result[gaus][radius] = new float2(1.0f, 0.0f);

					for (int i = 0;i <= radius;++i)
					{
						// x runs from 0 at the centre to TransitionBandwidth at the outermost tap;
						// e.g. radius 4 and i = 2 give 0.55.
						double xnorm = i / (double)radius;
						xnorm *= TransitionBandwidth;

						double cos = Math.Cos(xnorm * xnorm * mu.X) * Math.Exp(xnorm * xnorm * mu.Y);
						double sin = Math.Sin(xnorm * xnorm * mu.X) * Math.Exp(xnorm * xnorm * mu.Y);

						result[gaus][radius + i] =
						result[gaus][radius - i] = new float2((float)cos, (float)sin);
					}
				}
			}

			// Compute normalization
			double n = 0.0;

			// For each component, adds weight.X times the real part plus weight.Y times the
			// imaginary part of the complex product of every ordered pair of taps. This equals
			// that dot product taken with the square of the tap sum.
			for (int gaus0 = 0;gaus0 < components;gaus0++)
			{
				float2 wj = weights[gaus0];
				foreach (float2 uj0 in result[gaus0])
				{
					foreach (float2 uj1 in result[gaus0])
					{
						n = n + wj.X * (uj0.X * uj1.X - uj0.Y * uj1.Y) +
							 wj.Y * (uj0.X * uj1.Y + uj0.Y * uj1.X);
					}
				}
			}

			// Every tap is scaled by 1/sqrt(n), so each pair product scales by 1/n and the same
			// sum over the normalized taps becomes 1.
			float normalization = 1.0f / (float)Math.Sqrt(n);

			// Normalize
			for (int gaus = 0;gaus < components;gaus++)
			{
				float2[] row = result[gaus];

				for (int x = 0;x < kernelsData;++x)
					row[x] *= normalization;
			}

			// Cached after normalization, so later hits skip both generation and scaling.
			if (components == 2)
				kernelsCache.Add(radius, result);

			return result;
		}

		/// <summary>
		/// Whole-pixel border for a radius: its ceiling, at least 2, plus one. For example, 2.3
		/// gives 4 and 0.5 gives 3.
		/// </summary>
		public static int BorderFromRadius(double radius)
		{
			int border = (int)Math.Ceiling(radius);
			border = Math.Max(border, 2);
			border++;

			return border;
		}

		public SimpleLensBlurBitmap(System.Windows.Media.Imaging.BitmapSource source, double radius, double hdr = 0.0, int componentCount = 2, int sampleCount = 1)
			: base(source)
		{
			_componentCount = componentCount;

			radius *= TransitionBandwidth; // To have a blur equivalent if transition bandwidth was 1.0

			if (radius == 0.0)
				throw new ArgumentOutOfRangeException("radius must be greater than 0");

			this.hdr = (float)(hdr * 0.2);

			// Example: radius 3.0 becomes 3.3, so kernelsRadius is 4 and each kernel has 9 taps. A
			// radius that rounds up to less than 2 is raised to 2.
			int kernelsRadius = (int)Math.Ceiling(radius);

			kernelsRadius = Math.Max(kernelsRadius, 2);

			// A count outside 1..5 throws NotImplementedException here, before the 1-or-2 check
			// below rejects 3 to 5.
			float2[][] kernels = GenerateKernels(componentCount, kernelsRadius, out float2[] weights, sampleCount);

			int kernelDataWidth = kernelsRadius + 1;
			int kernelDataHeight = 1;
			IppFormat format;
			if (_componentCount == 1)
			{
				format = IppFormat.ippFormat_32f_C2;
			}
			else if (_componentCount == 2)
			{
				format = IppFormat.ippFormat_32f_C4;
			}
			else
			{
				throw new ArgumentOutOfRangeException("componentCount", "componentCount must be 1 or 2");
			}
			// Stores only taps kernelsRadius..2·kernelsRadius, the centre and right half of each
			// symmetric kernel. Each pixel holds one complex value per component, so one component
			// needs 2 floats (C2) and two need 4 (C4). With kernelsRadius 4 the row is 5 pixels
			// wide.
			kernelData = new IppImage(kernelDataWidth, kernelDataHeight, format);
			unsafe
			{
				float2* destination = (float2*)kernelData.Buffer;

				for (int x = 0;x <= kernelsRadius;++x)
					for (int c = 0;c < componentCount;++c)
						*destination++ = kernels[c][kernelsRadius + x];
			}

			kernelSlopePixelSlopeData = new float[2 * componentCount];

			for (int i = 0;i < componentCount;++i)
			{
				kernelSlopePixelSlopeData[i * 2] = weights[i].X;
				kernelSlopePixelSlopeData[i * 2 + 1] = weights[i].Y;
			}

			pixelSlopeOffset = (float)(radius / kernelsRadius);
		}

		/// <summary>
		/// The border requested around each rectangle equals the kernel row width, kernelsRadius +
		/// 1.
		/// </summary>
		public override int DesiredBorder
		{
			get { return kernelData.Width; }
		}

		protected override unsafe void CopyPixelsCore(System.Windows.Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
		{
			int border = kernelData.Width;

			// Loads sourceRect plus border pixels on every side as four-channel floats. The
			// indexer takes coordinates relative to sourceRect, so the border starts at -border.
			using (IppImage image = IppImage.Create(Source, sourceRect, (System.Windows.Int32Thickness)border, IppFormat.ippFormat_32f_C4))
			{
				if (hdr > 0.0f)
				{
					for (int y = -border;y < sourceRect.Height + border;++y)
					{
						float* src1 = (float*)image[-border, y];

						for (int x = -border;x < sourceRect.Width + border;++x)
						{
							// Applies Rec. 709 luma weights to the first three channels and scales
							// by 1.8; the boost 1 + hdr·lum³ is then applied to all four channels.
							// Example: an hdr argument of 1 (field 0.2) and a pixel of 0.5
							// everywhere give lum 0.9 and scale 1.1458.
							float lum = (*src1 * 0.2126f + src1[1] * 0.7152f + src1[2] * 0.0722f) * 1.8f;

							float scale = 1.0f + hdr * lum * lum * lum;

							*src1++ *= scale;
							*src1++ *= scale;
							*src1++ *= scale;
							*src1++ *= scale;
						}
					}
				}

				// A 128-bit format already holds four 32-bit floats per pixel, so the filter
				// writes straight into the caller's buffer. Otherwise it writes to a clone that is
				// converted to Format afterwards.
				if (Format.BitsPerPixel == 128)
				{
					if (_componentCount == 1)
					{
						// The radius passed is kernelData.Width - 1, i.e. kernelsRadius. One
						// component uses the AC4 variant in either case, while two components
						// choose AC4 or C4 by whether Format has alpha.
						IPP.CircularDof1C_32f_AC4R(image, image.Stride, buffer, stride, image.Bounds, kernelData, kernelData.Width - 1, kernelSlopePixelSlopeData, pixelSlopeOffset);
					}
					else
					{
						if (Format.HasAlpha())
							IPP.CircularDof2C_32f_AC4R(image, image.Stride, buffer, stride, image.Bounds, kernelData, kernelData.Width - 1, kernelSlopePixelSlopeData, pixelSlopeOffset);
						else
							IPP.CircularDof2C_32f_C4R(image, image.Stride, buffer, stride, image.Bounds, kernelData, kernelData.Width - 1, kernelSlopePixelSlopeData, pixelSlopeOffset);
					}
				}
				else
				{
					using (IppImage tmpSource = image.Clone(false))
					{
						if (_componentCount == 1)
						{
							IPP.CircularDof1C_32f_AC4R(image, image.Stride, tmpSource, tmpSource.Stride, image.Bounds, kernelData, kernelData.Width - 1, kernelSlopePixelSlopeData, pixelSlopeOffset);
						}
						else
						{
							if (Format.HasAlpha())
								IPP.CircularDof2C_32f_AC4R(image, image.Stride, tmpSource, tmpSource.Stride, image.Bounds, kernelData, kernelData.Width - 1, kernelSlopePixelSlopeData, pixelSlopeOffset);
							else
								IPP.CircularDof2C_32f_C4R(image, image.Stride, tmpSource, tmpSource.Stride, image.Bounds, kernelData, kernelData.Width - 1, kernelSlopePixelSlopeData, pixelSlopeOffset);
						}

						// Converts the filtered float image over its full bounds into the caller's
						// buffer, in the IPP format that matches Format.
						IPP.Convert(tmpSource, tmpSource.Stride, IppFormat.ippFormat_32f_C4, buffer, stride, IPP.GetIppFormat(Format), tmpSource.Bounds);
					}
				}
			}
		}
	}
}
