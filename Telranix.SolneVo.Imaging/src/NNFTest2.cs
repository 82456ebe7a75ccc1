/*
 * Acts as a nearest-neighbour field image that maps each Input pixel to a matching patch in
 * Output, and rebuilds an image from those matches by weighted voting. Randomize fills the field
 * with random matches and their distances through native routines, and GetPatch reads one entry
 * back. Reconstruct allocates a float accumulator, Vote spreads each match's source pixels over
 * the pixels its patch covers, weighted by the Similarity curve of its distance, and ResolveVotes
 * divides the sums into the target image and clears its mask there. PatchDistance,
 * BoundedPatchDistance and TryImprove score candidates through the raw pointers held in the
 * fields.
 */
using System;
using System.Windows;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.Imaging;

public partial class NNFTest2 : IppImage, INNF
{
    public MaskedImageTest Input;

    public MaskedImageTest Output;

    private readonly int _patchRadius;

    private readonly int _patchSize;

    private readonly Random _random;

    public readonly long MaxDiff;

    /// <summary>
    /// Scale of the distance-to-table mapping: a distance equal to MaxDiff maps to index 65536, the
    /// last of the 65537 Similarity entries.
    /// </summary>
    public const long DScale = 65536L;

	private readonly int _aWidth;

	private readonly int _aHeight;

	private readonly int _bWidth;

	private readonly int _bHeight;

	/// <summary>
	/// Vote weight per scaled distance: close to 1 at distance zero, 0.5 at one tenth of the table,
	/// and falling toward 0 beyond.
	/// </summary>
	public static readonly float[] Similarity;

	private int _aMaxX;

	private int _aMaxY;

	private int _bMaxX;

	private int _bMaxY;

	private nint _aImagePtr;

	private nint _bImagePtr;

	private nint _aMaskPtr;

	private nint _bMaskPtr;

	/// <summary>
	/// Bytes from the end of one patch row to the start of the next. The distance loops move 3
	/// bytes per pixel before adding it, so it must equal the image stride minus 3 * patch size;
	/// the mask skips are the stride minus the patch size.
	/// </summary>
	private int _aImageRowSkip;

	private int _bImageRowSkip;

	private int _aMaskRowSkip;

	private int _bMaskRowSkip;

	private int _aImageStride;

	private int _bImageStride;

	private int _aMaskStride;

	private int _bMaskStride;

	static NNFTest2()
	{
		Similarity = CreateSimilarity();
	}

	private static float[] CreateSimilarity()
	{
		float[] table = new float[65537L];
		for (int i = table.Length - 1; i > -1; i--)
		{
			// At one tenth of the length the tanh argument is 0, so that entry is 0.5.
			table[i] = (float)(0.5 - 0.5 * Math.Tanh(34.5337738932428 * ((double)i / (double)table.Length - 0.1)));
		}
		return table;
	}

	public unsafe byte* ATopLeftPtr(int x, int y)
	{
		// Three bytes per image pixel; the mask helpers below use one byte per pixel.
		return (byte*)(_aImagePtr + x * 3 + y * _aImageStride);
	}

	public unsafe byte* BTopLeftPtr(int x, int y)
	{
		return (byte*)(_bImagePtr + x * 3 + y * _bImageStride);
	}

	public unsafe byte* AMaskTopLeftPtr(int x, int y)
	{
		return (byte*)(_aMaskPtr + x + y * _aMaskStride);
	}

	public unsafe byte* BMaskTopLeftPtr(int x, int y)
	{
		return (byte*)(_bMaskPtr + x + y * _bMaskStride);
	}

	/// <summary>
	/// Coordinates are top-left corners, not centres; a nonzero mask byte on either side costs
	/// 650250 for that pixel.
	/// </summary>
	private unsafe int PatchDistance(int aX, int aY, int bX, int bY)
	{
		int distance = 0;
		byte* aPixel = (byte*)(_aImagePtr + aX * 3 + aY * _aImageStride);
		byte* bPixel = (byte*)(_bImagePtr + bX * 3 + bY * _bImageStride);
		byte* aMask = (byte*)(_aMaskPtr + aX + aY * _aMaskStride);
		byte* bMask = (byte*)(_bMaskPtr + bX + bY * _bMaskStride);
		for (int i = 0; i < _patchSize; i++)
		{
			for (int j = 0; j < _patchSize; j++)
			{
				if ((*aMask | *bMask) > 0)
				{
					distance += 650250;
				}
				else
				{
					int diff0 = aPixel[0] - bPixel[0];
					int diff1 = aPixel[1] - bPixel[1];
					int diff2 = aPixel[2] - bPixel[2];
					distance += diff0 * diff0 * 3 + diff1 * diff1 * 6 + diff2 * diff2;
				}
				aMask++;
				bMask++;
				aPixel += 3;
				bPixel += 3;
			}
			aPixel += _aImageRowSkip;
			bPixel += _bImageRowSkip;
			aMask += _aMaskRowSkip;
			bMask += _bMaskRowSkip;
		}
		return distance;
	}

	private unsafe int BoundedPatchDistance(int aX, int aY, int bX, int bY, int limit)
	{
		int distance = 0;
		byte* aPixel = (byte*)(_aImagePtr + aX * 3 + aY * _aImageStride);
		byte* bPixel = (byte*)(_bImagePtr + bX * 3 + bY * _bImageStride);
		byte* aMask = (byte*)(_aMaskPtr + aX + aY * _aMaskStride);
		byte* bMask = (byte*)(_bMaskPtr + bX + bY * _bMaskStride);
		for (int i = 0; i < _patchSize; i++)
		{
			for (int j = 0; j < _patchSize; j++)
			{
				if ((*aMask | *bMask) > 0)
				{
					distance += 650250;
				}
				else
				{
					int diff0 = aPixel[0] - bPixel[0];
					int diff1 = aPixel[1] - bPixel[1];
					int diff2 = aPixel[2] - bPixel[2];
					distance += diff0 * diff0 * 3 + diff1 * diff1 * 6 + diff2 * diff2;
				}
				aMask++;
				bMask++;
				aPixel += 3;
				bPixel += 3;
			}
			// Tested after each row, before the pointers move on; returning the limit tells
			// TryImprove only that the candidate is not better.
			if (distance >= limit)
			{
				return limit;
			}
			aPixel += _aImageRowSkip;
			bPixel += _bImageRowSkip;
			aMask += _aMaskRowSkip;
			bMask += _bMaskRowSkip;
		}
		return distance;
	}

	public NNFTest2 Randomize()
	{
		// Random matches are drawn within the Output image size. Their distances are then filled
		// with the same 3, 6, 1 channel weights as PatchDistance, with the work split across all
		// processors.
		IPP.RandomizeNNF(Buffer, Stride, Size, Output.Image.Size);
		IPP.InitDistanceNNF_8u_C3MR(Buffer, Stride, Size, Input.Image.Buffer, Input.Image.Stride, Input.Mask.Buffer, Input.Mask.Stride, Output.Image.Buffer, Output.Image.Stride, Output.Mask.Buffer, Output.Mask.Stride, _patchSize, 3, 6, 1, Environment.ProcessorCount);
		return this;
	}

	public unsafe Patch GetPatch(int x, int y)
	{
		// Reinterprets the field pixel at (x, y) as a Patch, so the field's pixel layout must
		// match that struct.
		return *(Patch*)(void*)FastGetBuffer(x, y);
	}

	private unsafe void AccumulateMaskedImage(byte* image, int imageStride, float* accumulator, int accumulatorStride, byte* mask, int maskStride, float weight, int width, int height)
	{
		// The stride is in bytes and a float is 4 bytes, so this is floats per row. Each pixel
		// takes four floats: three weighted channel sums and the total weight.
		int accumulatorStep = accumulatorStride / 4;
		for (int y = 0; y < height; y++)
		{
			byte* pixel = image + y * imageStride;
			float* sum = accumulator + y * accumulatorStep;
			byte* maskPixel = mask + y * maskStride;
			for (int x = 0; x < width; x++)
			{
				// Masked pixels add nothing but still advance both pointers.
				if (*maskPixel++ != 0)
				{
					pixel += 3;
					sum += 4;
				}
				else
				{
					*sum++ += *pixel++ * weight;
					*sum++ += *pixel++ * weight;
					*sum++ += *pixel++ * weight;
					*sum++ += weight;
				}
			}
		}
	}

	private unsafe void AccumulatePatch(MaskedImageTest image, int x, int y, float* accumulator, int accumulatorStride, float weight, int patchSize)
	{
		int accumulatorStep = accumulatorStride / 4;
		int radius = patchSize >> 1;
		x -= radius;
		y -= radius;
		// Steps back radius rows and radius pixels of four floats each, so the accumulator
		// argument must point at the patch centre.
		accumulator -= radius * (4 + accumulatorStep);
		for (int row = 0; row < patchSize; row++)
		{
			byte* mask = (byte*)(void*)image.Mask.FastGetBuffer(x, y + row);
			byte* pixel = (byte*)(void*)image.Image.FastGetBuffer(x, y + row);
			float* sum = accumulator + row * accumulatorStep;
			for (int col = 0; col < patchSize; col++)
			{
				if (*mask <= 0)
				{
					sum[0] += pixel[0] * weight;
					sum[1] += pixel[1] * weight;
					sum[2] += pixel[2] * weight;
					sum[3] += weight;
				}
				mask++;
				pixel += 3;
				sum += 4;
			}
		}
	}

	private static byte HistogramMean(double[] histogram, double lowerBound, double upperBound)
	{
		double cumulative = 0d;
		double weightedSum = 0d;
		double count = 0d;
		// Bins are summed while the running count is at most upperBound and kept once it reaches
		// lowerBound; the result is the truncated mean bin index.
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

	internal void Reconstruct(MaskedImageTest source, MaskedImageTest target, bool upscale)
	{
		// Four floats per target pixel: three channel sums and a weight, all starting at zero for
		// the votes.
		IppImage accumulator = new IppImage(target.Width, target.Height, IppFormat.ippFormat_32f_C4, default(Int32Thickness), true, "1");
		Vote(false, accumulator, source, upscale);
		ResolveVotes(target, accumulator);
	}

	private void Vote(bool unused, IppImage accumulator, MaskedImageTest source, bool upscale)
	{
		int radius = _patchRadius;
		int inputHeight = Input.Height;
		int inputWidth = Input.Width;
		int outputHeight = Output.Height;
		int outputWidth = Output.Width;
		for (int y = 0; y < inputHeight; y++)
		{
			for (int x = 0; x < inputWidth; x++)
			{
				Patch patch = GetPatch(x, y);
				int matchX = patch.X;
				int matchY = patch.Y;
				// D times a long constant is computed in 64 bits. E.g. D equal to MaxDiff / 10
				// gives index 6553, near the 0.5 midpoint of the curve.
				float weight = Similarity[patch.D * DScale / MaxDiff];
				for (int dy = -radius; dy <= radius; dy++)
				{
					for (int dx = -radius; dx <= radius; dx++)
					{
						int srcX = matchX + dx;
						int srcY = matchY + dy;
						int dstX = x + dx;
						int dstY = y + dy;
						// A vote is dropped when the shifted source leaves Output or the shifted
						// destination leaves Input, so border patches vote only with their inside
						// part.
						if (srcX >= 0 && srcX < outputWidth && srcY >= 0 && srcY < outputHeight && dstX >= 0 && dstX < inputWidth && dstY >= 0 && dstY < inputHeight)
						{
							if (upscale)
							{
								// Each vote becomes a 2x2 block at doubled coordinates, e.g. a
								// match at (5, 6) for target (3, 4) reads source (10, 12) to (11,
								// 13) into accumulator (6, 8) to (7, 9).
								AddWeightedPixel(source, 2 * srcX, 2 * srcY, accumulator, 2 * dstX, 2 * dstY, weight);
								AddWeightedPixel(source, 2 * srcX + 1, 2 * srcY, accumulator, 2 * dstX + 1, 2 * dstY, weight);
								AddWeightedPixel(source, 2 * srcX, 2 * srcY + 1, accumulator, 2 * dstX, 2 * dstY + 1, weight);
								AddWeightedPixel(source, 2 * srcX + 1, 2 * srcY + 1, accumulator, 2 * dstX + 1, 2 * dstY + 1, weight);
							}
							else
							{
								AddWeightedPixel(source, srcX, srcY, accumulator, dstX, dstY, weight);
							}
						}
					}
				}
			}
		}
	}

	private unsafe void AddWeightedPixel(MaskedImageTest source, int srcX, int srcY, IppImage accumulator, int dstX, int dstY, float weight)
	{
		byte* mask = (byte*)(void*)source.Mask.FastGetBuffer(srcX, srcY);
		// Masked source pixels cast no vote.
		if (*mask != 0)
		{
			return;
		}
		float* sum = (float*)(void*)accumulator.FastGetBuffer(dstX, dstY);
		byte* pixel = (byte*)(void*)source.Image.FastGetBuffer(srcX, srcY);
		sum[0] += weight * pixel[0];
		sum[1] += weight * pixel[1];
		sum[2] += weight * pixel[2];
		sum[3] += weight;
	}

	private unsafe void ResolveVotes(MaskedImageTest target, IppImage accumulator)
	{
		for (int y = 0; y < target.Height; y++)
		{
			float* sum = (float*)(void*)accumulator.GetBuffer(0, y);
			byte* pixel = (byte*)(void*)target.Image.GetBuffer(0, y);
			byte* mask = (byte*)(void*)target.Mask.GetBuffer(0, y);
			for (int x = 0; x < target.Width; x++)
			{
				// Pixels with no votes keep their colour and mask. The others get the rounded
				// average, e.g. sums 300, 150, 60 with weight 2 give 150, 75, 30.
				if (sum[3] > 0f)
				{
					pixel[0] = (byte)(sum[0] / sum[3] + 0.5f);
					pixel[1] = (byte)(sum[1] / sum[3] + 0.5f);
					pixel[2] = (byte)(sum[2] / sum[3] + 0.5f);
					*mask = 0;
				}
				sum += 4;
				pixel += 3;
				mask++;
			}
		}
	}

	private unsafe void NormalizeToBytes(float* accumulator, int accumulatorStride, byte* destination, int destinationStride, Int32Size size)
	{
		int accumulatorStep = accumulatorStride / 4;
		for (int y = 0; y < size.Height; y++)
		{
			float* sum = accumulator + y * accumulatorStep;
			byte* pixel = destination + y * destinationStride;
			for (int x = 0; x < size.Width; x++)
			{
				// With zero weight the scale is 1, so the raw sums are written rather than divided
				// by zero.
				float scale = sum[3] != 0f ? 1f / sum[3] : 1f;
				int c0 = (int)(*sum++ * scale + 0.5f);
				int c1 = (int)(*sum++ * scale + 0.5f);
				int c2 = (int)(*sum++ * scale + 0.5f);
				*pixel++ = (byte)c0;
				*pixel++ = (byte)c1;
				*pixel++ = (byte)c2;
				sum++;
			}
		}
	}

	internal void TryImprove(int aX, int aY, ref int bestX, ref int bestY, ref int bestDistance, int candidateX, int candidateY)
	{
		// The best distance so far is the cut-off, so poor candidates stop early; ties keep the
		// existing match.
		int distance = BoundedPatchDistance(aX, aY, candidateX, candidateY, bestDistance);
		if (distance < bestDistance)
		{
			bestDistance = distance;
			bestX = candidateX;
			bestY = candidateY;
		}
	}
}
