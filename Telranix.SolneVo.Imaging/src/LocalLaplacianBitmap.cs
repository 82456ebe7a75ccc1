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

		/// <summary>
		/// k is a symmetric 5-tap kernel whose weights sum to 1.0, so filtering with it keeps the
		/// mean brightness.
		/// </summary>
		public LocalLaplacianBitmap(BitmapSource source, double shadows, double highlights, double clarity, double sigma) : base(source)
		{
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

		/// <summary>
		/// Remaps value around y0_uchar. Differences beyond twice sigma are scaled by fine above
		/// and by coarse below, while a quadratic blend joins the two ends smoothly across plus or
		/// minus 2 sigma. A Gaussian-weighted term, scaled by strength, then adds detail near the
		/// reference. A sigma of 0 makes the inner branches divide by zero.
		/// </summary>
		private unsafe float fast_local_laplacian(float value, float y0_uchar, float sigma, float fine, float coarse, float strength)
		{
			float num = value - y0_uchar;
			float result;
			if (num > 2f * sigma)
			{
				result = y0_uchar + sigma + fine * (num - sigma);
			}
			else
			{
				if (num < -2f * sigma)
				{
					result = y0_uchar - sigma + coarse * (num + sigma);
				}
				else
				{
					if (num > 0f)
					{
						float num2 = FloatExtensions.Clamp(num / (2f * sigma), 0f, 1f);
						float num3 = num2 * num2;
						float num4 = 1f - num2;
						result = y0_uchar + sigma * 2f * num4 * num2 + num3 * (sigma + sigma * fine);
					}
					else
					{
						float num5 = FloatExtensions.Clamp(-num / (2f * sigma), 0f, 1f);
						float num6 = num5 * num5;
						float num7 = 1f - num5;
						result = y0_uchar - sigma * 2f * num7 * num5 + num6 * (-sigma - sigma * coarse);
					}
				}
			}
			return result + strength * num * (float)Math.Exp((double)(-num * num / (2.0 * (double)sigma * (double)sigma / 3.0)));
		}

		/// <summary>
		/// Counts leading zero bits by binary halving. Each step shifts i left so that its top bits
		/// can be tested next. Zero gives 32, and a negative i gives 0, because the final line then
		/// subtracts the top bit, read with an unsigned shift.
		/// </summary>
		public static int numberOfLeadingZeros(int i)
		{
			bool flag = i == 0;
			int result;
			if (flag)
			{
				result = 32;
			}
			else
			{
				int num = 1;
				bool flag2 = i >> 16 == 0;
				if (flag2)
				{
					num += 16;
					i <<= 16;
				}
				bool flag3 = i >> 24 == 0;
				if (flag3)
				{
					num += 8;
					i <<= 8;
				}
				bool flag4 = i >> 28 == 0;
				if (flag4)
				{
					num += 4;
					i <<= 4;
				}
				bool flag5 = i >> 30 == 0;
				if (flag5)
				{
					num += 2;
					i <<= 2;
				}
				num -= (int)((uint)i >> 31);
				result = num;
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
			/// When TransformFirst is set, level 0 is not freed; otherwise the last level is not
			/// freed. In both cases one buffer belongs to someone else.
			/// </summary>
			public virtual void Dispose()
			{
				bool transformFirst = this.TransformFirst;
				if (transformFirst)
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
			/// A Laplacian pyramid owns every level's buffer, so it frees all of them.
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
