/*
 * Keeps the parameters of a local Laplacian tone filter over a chained source bitmap: shadow,
 * highlight and clarity amounts, a range sigma and a five-tap smoothing kernel.
 * fast_local_laplacian remaps one value against a reference level. The nested Pyramid types hold
 * per-level images, native buffers, sizes, strides and scales, and their Dispose releases the
 * buffers through IPP.Free.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.Imaging.Memory;

namespace Telranix.SolneVo.Imaging
{
	public class LocalLaplacianBitmap : ChainedBitmap
	{
		private float[] k;

		private float shadows;

		private float highlights;

		private float clarity;

		private float sigma;

		public LocalLaplacianBitmap(BitmapSource source, double shadows, double highlights, double clarity, double sigma) : base(source)
		{
			// The weights are symmetric and sum to 1, so smoothing keeps the overall level of flat
			// areas.
			this.k = new float[5]
			{
				0.06136f,
				0.24477f,
				0.38774f,
				0.24477f,
				0.06136f
			};
			this.shadows = (float)shadows;
			this.highlights = (float)highlights;
			this.clarity = (float)clarity;
			this.sigma = (float)sigma;
		}

		private unsafe float fast_local_laplacian(float value, float y0_uchar, float sigma, float fine, float coarse, float strength)
		{
			// Remaps value piecewise around y0_uchar. Beyond plus or minus 2 sigma the difference
			// grows linearly, with slope fine above and coarse below. Inside that band a quadratic
			// blend meets those lines, so at diff = 2 sigma both branches give y0_uchar + sigma +
			// fine * sigma.
			float diff = value - y0_uchar;
			float result;
			if (diff > 2f * sigma)
			{
				result = y0_uchar + sigma + fine * (diff - sigma);
			}
			else
			{
				if (diff < -2f * sigma)
				{
					result = y0_uchar - sigma + coarse * (diff + sigma);
				}
				else
				{
					if (diff > 0f)
					{
						float t = FloatExtensions.Clamp(diff / (2f * sigma), 0f, 1f);
						float tSquared = t * t;
						float oneMinusT = 1f - t;
						result = y0_uchar + sigma * 2f * oneMinusT * t + tSquared * (sigma + sigma * fine);
					}
					else
					{
						float t = FloatExtensions.Clamp(-diff / (2f * sigma), 0f, 1f);
						float tSquared = t * t;
						float oneMinusT = 1f - t;
						result = y0_uchar - sigma * 2f * oneMinusT * t + tSquared * (-sigma - sigma * coarse);
					}
				}
			}
			// The added term scales diff by a Gaussian of width sigma / sqrt(3), so strength
			// mainly affects differences near the reference and fades for large ones. At diff = 0
			// the result equals y0_uchar.
			return result + strength * diff * (float)Math.Exp(-diff * diff / (2.0 * sigma * sigma / 3.0));
		}

		/// <summary>
		/// Counts leading zero bits by binary halving. Each step shifts i left so that its top bits
		/// can be tested next. Zero gives 32, and a negative i gives 0, because the final line then
		/// subtracts the top bit, read with an unsigned shift.
		/// </summary>
		public static int numberOfLeadingZeros(int i)
		{
			int result;
			if (i == 0)
			{
				result = 32;
			}
			else
			{
				int count = 1;
				if (i >> 16 == 0)
				{
					count += 16;
					i <<= 16;
				}
				if (i >> 24 == 0)
				{
					count += 8;
					i <<= 8;
				}
				if (i >> 28 == 0)
				{
					count += 4;
					i <<= 4;
				}
				if (i >> 30 == 0)
				{
					count += 2;
					i <<= 2;
				}
				count -= (int)((uint)i >> 31);
				result = count;
			}
			return result;
		}

		public class Pyramid : IDisposable
		{
			public IppImage[] Image;

			public IntPtr[] Buffer;

			public Int32Size[] Size;

			public int[] Stride;

			public double[] Scale;

			public int Level;

			private bool TransformFirst;

			public Pyramid(int level)
			{
				this.Level = level;
				this.Image = new IppImage[level];
				this.Buffer = new IntPtr[level];
				this.Size = new Int32Size[level];
				this.Scale = new double[level];
				this.Stride = new int[level];
			}

			/// <summary>
			/// Which buffers are freed depends on TransformFirst: indexes 1 to Level - 1, or 0 to
			/// Level - 2. In both cases one level's buffer is not freed here.
			/// </summary>
			public virtual void Dispose()
			{
				if (this.TransformFirst)
				{
					for (int i = 1; i < this.Level; i++)
					{
						IPP.Free(this.Buffer[i]);
					}
				}
				else
				{
					for (int j = 1; j < this.Level; j++)
					{
						IPP.Free(this.Buffer[j - 1]);
					}
				}
			}
		}

		public class LaplacianPyramid : LocalLaplacianBitmap.Pyramid
		{
			public LaplacianPyramid(int level) : base(level)
			{
			}

			/// <summary>
			/// Frees the buffer of every level, unlike the base class, which skips one.
			/// </summary>
			public override void Dispose()
			{
				for (int i = 0; i < this.Level; i++)
				{
					IPP.Free(this.Buffer[i]);
				}
			}
		}
	}
}
