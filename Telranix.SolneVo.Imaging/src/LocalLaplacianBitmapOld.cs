/*
 * Stores the settings of a local Laplacian filter over a chained source bitmap and precomputes a
 * remapping table for eight reference levels. CreatePyramid allocates level bitmaps at half size
 * or at a given size, and copies carry the selected code path.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.Imaging
{
	public class LocalLaplacianBitmapOld : ChainedBitmap
	{
		public LocalLaplacianBitmapOld(BitmapSource source, double alpha = 0.25, double beta = 1.0, double sigmaR = 0.2, double shadows = 0.0, double highlights = 0.0) : base(source)
		{
			this.alpha = (float)alpha;
			this.beta = (float)beta;
			this.sigmaR = (float)sigmaR;
			this.nbLevel = 8;
			this.shadows = (float)shadows;
			this.highlights = (float)highlights;
			// The table has eight rows of 257 floats, and 256 entries are filled per row. Row i
			// uses reference level i / 7, and entry j holds d * exp(-30 d²) with d = j / 255 -
			// level; row 0, entry 255 gives d = 1 and a value near zero.
			this.fxwide = new float[257 * this.nbLevel];
			for (int i = 0; i < this.nbLevel; i++)
			{
				float level = (float)i / ((float)this.nbLevel - 1f);
				for (int j = 0; j < 256; j++)
				{
					float diff = (float)j / 255f - level;
					this.fxwide[i * 257 + j] = diff * (float)Math.Exp((double)(-diff * diff * 30f));
				}
			}
		}

		public CodePath CodePath
		{
			get
			{
				return this._codePath;
			}
			set
			{
				this._codePath = value;
			}
		}

		private MemoryBitmap CreatePyramid(MemoryBitmap a)
		{
			// Integer halving drops an odd pixel, so 101 by 75 gives 50 by 37.
			return new MemoryBitmap(a.PixelWidth / 2, a.PixelHeight / 2, a.DpiX, a.DpiY, a.Format, null, 16, new Int32Size(2, 2));
		}

		private MemoryBitmap CreatePyramid(MemoryBitmap a, int w, int h)
		{
			return new MemoryBitmap(w, h, a.DpiX, a.DpiY, a.Format, null, 16, new Int32Size(2, 2));
		}

		public new LocalLaplacianBitmapOld Clone()
		{
			return (LocalLaplacianBitmapOld)base.Clone();
		}

		public new LocalLaplacianBitmapOld CloneCurrentValue()
		{
			return (LocalLaplacianBitmapOld)base.CloneCurrentValue();
		}

		protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
		{
			base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
			LocalLaplacianBitmapOld localLaplacianBitmapOld = (LocalLaplacianBitmapOld)sourceBitmap;
			// Clones keep the chosen code path along with the base state.
			this._codePath = localLaplacianBitmapOld._codePath;
		}

		private float alpha;

		private float beta;

		private float sigmaR;

		private int nbLevel;

		private float[] fxwide;

		private float shadows;

		private float highlights;

		private CodePath _codePath;
	}
}
