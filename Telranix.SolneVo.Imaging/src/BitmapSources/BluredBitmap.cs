/*
 * Defines two bitmap filters over a chained source, plus a mask type that yields a value per
 * position. BluredBitmap holds a Gaussian sigma and builds its float kernel at construction and on
 * copy; it also holds an optional mask and a code path setting. BoxBluredBitmap produces pixels on
 * request. It reads the requested rectangle plus a border from Source, box-filters it with the IPP
 * routine that matches the pixel layout, and copies the result into the caller's buffer.
 */
using System.Windows.Media;
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
	public abstract class MaskEvaluator
	{
		public abstract float Evaluate(double x, double y);
	}
	/// <summary>
	/// Returns the same value at every position, stored as a float.
	/// </summary>
	public sealed class ConstantMask : MaskEvaluator
	{
		private float _value;

		public ConstantMask(double value)
		{
			_value = (float)value;
		}

		public override float Evaluate(double x, double y)
		{
			return _value;
		}
	}
	public class BluredBitmap : ChainedBitmap
	{
		private double _sigma;

		private float[] _weights;

		private MaskEvaluator _mask;

		private CodePath _codePath;

		public MaskEvaluator Mask
		{
			get
			{
				return _mask;
			}
			set
			{
				_mask = value;
			}
		}

		public CodePath CodePath
		{
			get { return _codePath; }
			set { _codePath = value; }
		}

		protected BluredBitmap()
		{
		}

		public BluredBitmap(BitmapSource source, double sigma)
			: base(source)
		{
			_sigma = sigma;
			ComputeKernel();
		}

		private void ComputeKernel()
		{
			// Builds the kernel only when none exists yet. A clone made through the protected
			// constructor starts without weights, so the call in CopyCore recomputes them from the
			// copied sigma.
			if (_weights == null)
			{
				Gaussian gaussian = new Gaussian(_sigma);
				// The kernel reaches three sigma to each side, with a radius of at least one.
				// Sigma 1.5 gives radius ceil(4.5) = 5 and 11 weights; sigma 0.2 gives radius 1
				// and 3 weights.
				int radius = (int)Math.Max(Math.Ceiling(_sigma * 3.0), 1.0);
				int weightCount = 1 + radius * 2;
				_weights = gaussian.KernelFloat(weightCount, true);
			}
		}

		public new BluredBitmap Clone()
		{
			return (BluredBitmap)base.Clone();
		}

		public new BluredBitmap CloneCurrentValue()
		{
			return (BluredBitmap)base.CloneCurrentValue();
		}

		protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
		{
			base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
			BluredBitmap bluredBitmap = (BluredBitmap)sourceBitmap;
			_sigma = bluredBitmap._sigma;
			ComputeKernel();
		}
	}
	public class BoxBluredBitmap : ChainedBitmap
	{
		private float _maskSize;

		public BoxBluredBitmap(BitmapSource source, double maskSize)
			: base(source)
		{
			_maskSize = (float)maskSize;
		}

		protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
		{
			// The box side is the mask size rounded up, and the border is half of it. For example,
			// 4.5 gives a 5 by 5 box and a 2-pixel border, which is read from Source around the
			// request so that edge pixels have full neighbourhoods.
			int boxSize = (int)Math.Ceiling(_maskSize);
			int border = boxSize / 2;
			IppImage sourceImage = new IppImage(Source, sourceRect, border);
			IppImage filteredImage = new IppImage(sourceImage.Width, sourceImage.Height, sourceImage.Format, sourceImage.BorderInMem, sourceImage.IsRGB, "1");
			Int32Rect bounds = sourceImage.Bounds;
			// Filters the bounds grown by the in-memory border, and ippBorderRepl repeats edge
			// pixels for any neighbours beyond that. Only the bounds are then copied out to the
			// caller's buffer at its stride.
			Int32Rect filterRect = bounds.Inflate(sourceImage.BorderInMem);
			int bytesPerChannel = Format.BytesPerChannel();
			int channelCount = Format.ChannelCount();
			Int32Size mask = new Int32Size(boxSize, boxSize);
			// Picks the IPP routine by bytes per channel (4-byte channels use the 32-bit float
			// routines) and by channel count. Combinations not listed here leave the buffer
			// unwritten.
			if (bytesPerChannel == 1)
			{
				if (channelCount == 1)
				{
					IPP.FilterBoxBorder_8u_C1R((IntPtr)sourceImage, sourceImage.Stride, (IntPtr)filteredImage, filteredImage.Stride, filterRect, mask, IppiBorderType.ippBorderRepl, 0);
					IPP.Copy_8u_C1R((IntPtr)filteredImage, filteredImage.Stride, buffer, stride, bounds);
				}
				else if (channelCount == 3)
				{
					IPP.FilterBoxBorder_8u_C3R((IntPtr)sourceImage, sourceImage.Stride, (IntPtr)filteredImage, filteredImage.Stride, filterRect, mask, IppiBorderType.ippBorderRepl, new byte[3]);
					IPP.Copy_8u_C3R((IntPtr)filteredImage, filteredImage.Stride, buffer, stride, bounds);
				}
				else if (channelCount == 4)
				{
					IPP.FilterBoxBorder_8u_C4R((IntPtr)sourceImage, sourceImage.Stride, (IntPtr)filteredImage, filteredImage.Stride, filterRect, mask, IppiBorderType.ippBorderRepl, new byte[4]);
					IPP.Copy_8u_C4R((IntPtr)filteredImage, filteredImage.Stride, buffer, stride, bounds);
				}
			}
			else if (bytesPerChannel == 4)
			{
				if (channelCount == 1)
				{
					IPP.FilterBoxBorder_32f_C1R((IntPtr)sourceImage, sourceImage.Stride, (IntPtr)filteredImage, filteredImage.Stride, filterRect, mask, IppiBorderType.ippBorderRepl, 0f);
					IPP.Copy_32f_C1R((IntPtr)filteredImage, filteredImage.Stride, buffer, stride, bounds);
				}
				else if (channelCount == 4)
				{
					IPP.FilterBoxBorder_32f_C4R((IntPtr)sourceImage, sourceImage.Stride, (IntPtr)filteredImage, filteredImage.Stride, filterRect, mask, IppiBorderType.ippBorderRepl, new float[4]);
					IPP.Copy_32f_C4R((IntPtr)filteredImage, filteredImage.Stride, buffer, stride, bounds);
				}
			}
			else if (bytesPerChannel == 2)
			{
				if (channelCount == 1)
				{
					IPP.FilterBoxBorder_16u_C1R((IntPtr)sourceImage, sourceImage.Stride, (IntPtr)filteredImage, filteredImage.Stride, filterRect, mask, IppiBorderType.ippBorderRepl, 0);
					IPP.Copy_16u_C1R((IntPtr)filteredImage, filteredImage.Stride, buffer, stride, bounds);
				}
				else if (channelCount == 3)
				{
					IPP.FilterBoxBorder_16u_C3R((IntPtr)sourceImage, sourceImage.Stride, (IntPtr)filteredImage, filteredImage.Stride, filterRect, mask, IppiBorderType.ippBorderRepl, new ushort[3]);
					IPP.Copy_16u_C3R((IntPtr)filteredImage, filteredImage.Stride, buffer, stride, bounds);
				}
				else if (channelCount == 4)
				{
					IPP.FilterBoxBorder_16u_C4R((IntPtr)sourceImage, sourceImage.Stride, (IntPtr)filteredImage, filteredImage.Stride, filterRect, mask, IppiBorderType.ippBorderRepl, new ushort[4]);
					IPP.Copy_16u_C4R((IntPtr)filteredImage, filteredImage.Stride, buffer, stride, bounds);
				}
			}
			sourceImage.Dispose();
			filteredImage.Dispose();
		}
	}
}
