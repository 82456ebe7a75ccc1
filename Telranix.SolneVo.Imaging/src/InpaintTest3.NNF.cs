/*
 * Keeps a nearest-neighbour field between a target image and a masked source image, and scores
 * candidate matches for it. The constructor captures both images, the mask and the patch size, and
 * allocates a target-sized field with four 16-bit channels per pixel. PatchDistance compares two
 * patches given by their centres, and TryImprove uses it with the best score so far as a cut-off.
 * The Target and Source properties swap in new images between passes, and one Random is shared by
 * every instance.
 */
using System;
using System.Windows;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.Imaging;

public partial class InpaintTest3
{
	public partial class NNF
	{
		/// <summary>
		/// Eight bytes: two 16-bit coordinates and a 32-bit distance, the same size as one pixel of
		/// the four-channel 16-bit field.
		/// </summary>
		public struct Patch
		{
			public ushort X;

			public ushort Y;

			public int D;
		}

		public struct RGB
		{
			public byte R;

			public byte G;

			public byte B;
		}

		private static Random _random;

		private int _patchSize;

		/// <summary>
		/// Half the patch size rounded down, e.g. 3 gives 1 and 7 gives 3; it turns patch centres
		/// into top-left corners.
		/// </summary>
		private int _patchRadius;

		private int _targetWidth;

		private int _targetHeight;

		private int _sourceWidth;

		private int _sourceHeight;

		private IppImage _target;

		private IppImage _source;

		private IppImage _sourceMask;

		private IppImage _field;

		private int _maxDistance;

		public NNF(IppImage target, IppImage source, IppImage sourceMask, int patchSize)
		{
			_target = target;
			_source = source;
			_sourceMask = sourceMask;
			_targetWidth = target.Width;
			_targetHeight = target.Height;
			_sourceWidth = source.Width;
			_sourceHeight = source.Height;
			_patchSize = patchSize;
			_patchRadius = patchSize >> 1;
			// 650250 is 10 * 255 * 255, the largest weighted colour difference of one pixel
			// (weights 3 + 6 + 1), times the pixel count, so a 3-pixel-wide patch gives 5852250.
			_maxDistance = 650250 * _patchSize * _patchSize;
			_field = new IppImage(_targetWidth, _targetHeight, IppFormat.ippFormat_16s_C4, default(Int32Thickness), true, "1");
		}

		private unsafe int PatchDistance(int dstX, int dstY, int srcX, int srcY, int distLimit = int.MaxValue)
		{
			dstX -= _patchRadius;
			dstY -= _patchRadius;
			srcX -= _patchRadius;
			srcY -= _patchRadius;
			int distance = 0;
			for (int i = 0; i < _patchSize; i++)
			{
				byte* dstPixel = (byte*)(void*)_target.FastGetBuffer(dstX, dstY + i);
				byte* srcPixel = (byte*)(void*)_source.FastGetBuffer(srcX, srcY + i);
				byte* dstMask = (byte*)(void*)_sourceMask.FastGetBuffer(dstX, dstY + i);
				byte* srcMask = (byte*)(void*)_sourceMask.FastGetBuffer(srcX, srcY + i);
				for (int j = 0; j < _patchSize; j++)
				{
					// Both lookups read _sourceMask: a destination mask byte of 205 or any nonzero
					// source mask byte costs the full per-pixel penalty instead of a colour
					// difference.
					if (*dstMask == 205 || *srcMask != 0)
					{
						distance += 650250;
					}
					else
					{
						int diff0 = dstPixel[0] - srcPixel[0];
						int diff1 = dstPixel[1] - srcPixel[1];
						int diff2 = dstPixel[2] - srcPixel[2];
						// E.g. a difference of 10 in the first channel alone adds 300.
						distance += diff0 * diff0 * 3 + diff1 * diff1 * 6 + diff2 * diff2;
					}
					dstPixel += 3;
					srcPixel += 3;
					dstMask++;
					srcMask++;
				}
				// Checked once per row; returning the limit itself tells a caller only that the
				// candidate is no better.
				if (distance >= distLimit)
				{
					return distLimit;
				}
			}
			return distance;
		}

		private void TryImprove(int dstX, int dstY, ref int minSrcX, ref int minSrcY, ref int minDistance, int newSrcX, int newSrcY)
		{
			// The current best is passed as the limit so the scan can stop early; the strict
			// comparison keeps the earlier match on ties.
			int distance = PatchDistance(dstX, dstY, newSrcX, newSrcY, minDistance);
			if (distance < minDistance)
			{
				minDistance = distance;
				minSrcX = newSrcX;
				minSrcY = newSrcY;
			}
		}

		public MaskedImageTest Target
		{
			get
			{
				return new MaskedImageTest(_target, _sourceMask.BorderInMem.Left);
			}
			set
			{
				// Only the image is replaced; the source mask stays.
				_target = value.Image;
			}
		}

		public MaskedImageTest Source
		{
			get
			{
				return new MaskedImageTest(_source, _sourceMask);
			}
			set
			{
				_source = value.Image;
				_sourceMask = value.Mask;
			}
		}

		private static byte HistogramMean(double[] histogram, double lowerBound, double upperBound)
		{
			double cumulative = 0d;
			double weightedSum = 0d;
			double count = 0d;
			// The upper bound is tested before a bin is added, so the bin that crosses it is still
			// counted; e.g. 10 counts at bin 0 and 10 at bin 255 with bounds 5 and 15 include
			// both, giving 2550 / 20, truncated to 127.
			for (int i = 0; i < 256 && cumulative <= upperBound; i++)
			{
				cumulative += histogram[i];
				if (cumulative >= lowerBound)
				{
					weightedSum += i * histogram[i];
					count += histogram[i];
				}
			}
			return (byte)(weightedSum / count);
		}

		static NNF()
		{
			_random = new Random();
		}
	}
}
