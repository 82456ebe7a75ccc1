/*
 * Static helpers for mask-guided inpainting of 8-bit images that hold three bytes per pixel,
 * paired with one-byte masks in which any nonzero pixel is treated as occluded (filled, excluded
 * or counted as hole). BuildPyramids measures the hole with GetOcclusionBounds and
 * GetOcclusionSize, turns that into a level count with EstimateLevelCount and halves image and
 * mask level by level with DownScale. The hole can be pre-filled (FillRandom, FillBoundary,
 * FillOnionPeel), NNF buffers are seeded by Randomize and resampled by the ResizeNNF wrappers, and
 * Reconstruct hands an NNF, the mask and a WeightMap to native routines that rewrite the occluded
 * pixels. UpsampleImage carries a coarse result to the next finer level by replacing only its
 * occluded pixels. The static _rng and the Similarity table are the only shared state.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using Telranix.SolneVo.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models
{
	public static class InpaintHelper
	{
		/// <summary>
		/// Shared by every Randomize call; FillRandom makes its own generator instead.
		/// </summary>
		private static Random _rng = new Random();

		/// <summary>
		/// The Similarity table has DScale + 1 entries, indexed 0..65536.
		/// </summary>
		public const long DScale = 65536;
		/// <summary>
		/// Built once when the class is first used, so the tanh evaluations are not repeated per
		/// lookup.
		/// </summary>
		public static readonly double[] Similarity = GetSimilarityLutForL2();

		/// <summary>
		/// The Reconstruct* imports share one signature, which the NativeReconstruct delegate
		/// mirrors so that Reconstruct can take any of them; ReconstructHistoCurve adds a curve
		/// pointer and a scale and so cannot be passed there.
		/// </summary>
		[DllImport("Telranix.SolneVo.Imaging.IPP.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
		public static extern IppStatus ReconstructWeightedMean_8u_C3R(IntPtr pSrc, Int32Size srcSize, Int32 srcStep, IntPtr pDst, Int32 dstStep, IntPtr pNnf, Int32Size nnfSize, Int32 nnfStep, IntPtr pOcc, Int32 occStep, IntPtr pWeight, Int32 weightStep, Int32 patchSize, Int32Rect roiRect, Boolean isScaled);
		[DllImport("Telranix.SolneVo.Imaging.IPP.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
		public static extern IppStatus ReconstructBest_8u_C3R(IntPtr pSrc, Int32Size srcSize, Int32 srcStep, IntPtr pDst, Int32 dstStep, IntPtr pNnf, Int32Size nnfSize, Int32 nnfStep, IntPtr pOcc, Int32 occStep, IntPtr pWeight, Int32 weightStep, Int32 patchSize, Int32Rect roiRect, Boolean isScaled);
		[DllImport("Telranix.SolneVo.Imaging.IPP.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
		public static extern IppStatus ReconstructMean_8u_C3R(IntPtr pSrc, Int32Size srcSize, Int32 srcStep, IntPtr pDst, Int32 dstStep, IntPtr pNnf, Int32Size nnfSize, Int32 nnfStep, IntPtr pOcc, Int32 occStep, IntPtr pWeight, Int32 weightStep, Int32 patchSize, Int32Rect roiRect, Boolean isScaled);
		[DllImport("Telranix.SolneVo.Imaging.IPP.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
		public static extern IppStatus ReconstructMeanShift_8u_C3R(IntPtr pSrc, Int32Size srcSize, Int32 srcStep, IntPtr pDst, Int32 dstStep, IntPtr pNnf, Int32Size nnfSize, Int32 nnfStep, IntPtr pOcc, Int32 occStep, IntPtr pWeight, Int32 weightStep, Int32 patchSize, Int32Rect roiRect, Boolean isScaled);
		[DllImport("Telranix.SolneVo.Imaging.IPP.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
		public static extern IppStatus ReconstructHisto_8u_C3R(IntPtr pSrc, Int32Size srcSize, Int32 srcStep, IntPtr pDst, Int32 dstStep, IntPtr pNnf, Int32Size nnfSize, Int32 nnfStep, IntPtr pOcc, Int32 occStep, IntPtr pWeight, Int32 weightStep, Int32 patchSize, Int32Rect roiRect, Boolean isScaled);
		[DllImport("Telranix.SolneVo.Imaging.IPP.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
		public static extern IppStatus ReconstructHistoCurve_8u_C3R(IntPtr pSrc, Int32Size srcSize, Int32 srcStep, IntPtr pDst, Int32 dstStep, IntPtr pNnf, Int32Size nnfSize, Int32 nnfStep, IntPtr pOcc, Int32 occStep, IntPtr pWeight, Int32 weightStep, Int32 patchSize, Int32Rect roiRect, Boolean isScaled, IntPtr pCurve, Single scale);

		[DllImport("Telranix.SolneVo.Imaging.IPP.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
		public static extern IppStatus ResizeNNF(IntPtr pSrc, Int32Size srcSize, Int32 srcStep, IntPtr pDst, Int32Size dstSize, Int32 dstStep, Int32Rect roiRect, Boolean useResidual);
		[DllImport("Telranix.SolneVo.Imaging.IPP.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
		public static extern IppStatus ResizeNNF_X2(IntPtr pSrc, Int32Size srcSize, Int32 srcStep, IntPtr pDst, Int32Size dstSize, Int32 dstStep, Int32Rect roiRect, Int32 invalidDist);
		/// <summary>
		/// Unlike the other imports this one returns a plain Int32 rather than an IppStatus.
		/// </summary>
		[DllImport("Telranix.SolneVo.Imaging.IPP.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
		public static extern Int32 MinimizeNNF_8u_C3R(IntPtr pNnf, Int32Size nnfSize, Int32 nnfStep, Int32Rect roiRect, IntPtr pImg, Int32 imgStep, IntPtr pOcc, Int32Size occSize, Int32 occStep, Int32 patchSize, Boolean rgbCoeffs, Int32 rs_max, Int32 nn_iters, Int32 offset_iter);

		/// <summary>
		/// Returns a new single-channel float image: the distance transform of the mask (chessboard
		/// metric, 5x5 mask) is taken and each distance d is replaced in place by power^-d, so d =
		/// 0 gives 1.0 and d = 2 with the default 1.3 gives about 0.59. The caller owns and
		/// disposes the result, as Reconstruct does with using.
		/// </summary>
		public static unsafe IppImage WeightMap(IppImage occlusion, Double power = 1.3)
		{
			IppImage weights = new IppImage(occlusion.Width, occlusion.Height, IppFormat.IPP_32F_C1);

			CV.DistanceTransform_8u32f_C1R(occlusion, occlusion.Stride, weights, weights.Stride, weights.Size, DistanceTypes.Dist_C, DistanceTransformMasks.Mask_5x5);

			for(Int32 y = 0; y < weights.Height; y++)
			{
				Single* pWeight = (Single*)weights[y];

				// The counter only sets how many pixels of the row are visited; the pointer walks
				// the row left to right.
				for(Int32 x = weights.Width; x > 0; --x)
				{
					*pWeight = (Single)Math.Pow(power, -*pWeight);
					pWeight++;
				}
			}
			return weights;
		}

		/// <summary>
		/// Lists every zero (unoccluded) mask pixel at least borderSize pixels from each edge,
		/// packed as (x &lt;&lt; 16) | y; Randomize unpacks it with &gt;&gt; 16 and &amp; 0xFFFF,
		/// so coordinates above 65535 would overlap the other half.
		/// </summary>
		public static unsafe List<UInt32> GetCandidates(IppImage mask, Int32 borderSize = 0)
		{
			Int32 maxWidth  = mask.Width  - borderSize;
			Int32 maxHeight = mask.Height - borderSize;

			// Capacity is the window area (W - 2b) * (H - 2b), e.g. 100x80 with b = 3 gives 94 *
			// 74 = 6956; a border of more than half the size makes it negative and the List
			// constructor throws.
			List<UInt32> candidates = new List<UInt32>((maxWidth - borderSize) * (maxHeight - borderSize));

			for(Int32 y = borderSize; y < maxHeight; ++y)
			{
				Byte* pWeight = (Byte*)mask[borderSize, y];

				for(Int32 x = borderSize; x < maxWidth; ++x)
				{
					if(*pWeight == 0)
					{
						candidates.Add((UInt32)((x << 16) | y));
					}
					pWeight++;
				}
			}
			return candidates;
		}

		/// <summary>
		/// Build LUT to accelerate similarity computations
		/// </summary>
		private static Double[] GetSimilarityLutForL2()
		{
			// One more entry than DScale so that an index equal to DScale is still in range.
			Double[] lut = new Double[DScale + 1];

			for(Int32 i = lut.Length - 1; i >= 0; --i)
			{
				// The curve falls from near 1 at index 0 through exactly 0.5 where i / 65537 = 0.1
				// (about index 6554) towards 0 at the top of the table; the index is divided by
				// the table length, not by DScale.
				lut[i] = 0.5 - 0.5 * Math.Tanh(34.5337738932428 * ((Double)i / lut.Length - 0.1));
			}
			return lut;
		}

		/// <summary>
		/// Upsample a lower resolution image to higher level resolution
		/// </summary>
		public static IppImage UpsampleImage(IppImage image, IppImage nextLevelImage, IppImage nextLevelOcclusion, Int32Rect nextLevelOcclusionBounds = default(Int32Rect))
		{
			if(nextLevelOcclusionBounds.IsEmpty)
			{
				nextLevelOcclusionBounds = nextLevelOcclusion.Bounds;
			}

			// The next level's pixels are kept wherever the next level's mask is zero; only masked
			// pixels are replaced below.
			IppImage result = nextLevelImage.Clone(true);

			using(var temp = new IppImage(nextLevelOcclusionBounds.Width, nextLevelOcclusionBounds.Height, nextLevelImage.Format, isRGB: nextLevelImage.IsRGB))
			{
				// Lanczos resampling of the coarse image is written into temp, which is only as
				// large as the occlusion bounds, so no work is spent outside the hole's box.
				IPP.Resize(image, temp, result.Size, temp.Stride, nextLevelOcclusionBounds, IppiInterpolationType.LANCZOS, 1.0f/3, 1.0f/3, 3, IppiBorderType.REPLICATE);
				// The masked copy writes a temp pixel into result only where the next-level mask
				// is nonzero at the same offset inside the bounds.
				IPP.Copy_8u_C3MR(temp, temp.Stride, result[nextLevelOcclusionBounds.X, nextLevelOcclusionBounds.Y], result.Stride, temp.Bounds, nextLevelOcclusion[nextLevelOcclusionBounds.X, nextLevelOcclusionBounds.Y], nextLevelOcclusion.Stride);
			}
			return result;
		}

		/// <summary>
		/// Returns one row of a separable kernel; the 2-D weight is the product of two entries, as
		/// DownScale computes with kernel[j] * kernel[i]. The Gaussian rows are binomial and sum to
		/// 4, 16 and 64; any other enum value throws NotImplementedException.
		/// </summary>
		public static Int16[] GetKernel(InpaintKernel type)
		{
			switch(type)
			{
				case InpaintKernel.Gaussian3x3: return new Int16[] { 1, 2, 1 };
				case InpaintKernel.Gaussian5x5: return new Int16[] { 1, 4, 6, 4, 1 };
				case InpaintKernel.Gaussian7x7: return new Int16[] { 1, 6, 15, 20, 15, 6, 1 };
				case InpaintKernel.Box3x3: return new Int16[] { 1, 1, 1 };
				case InpaintKernel.Box5x5: return new Int16[] { 1, 1, 1, 1, 1 };
				case InpaintKernel.Box7x7: return new Int16[] { 1, 1, 1, 1, 1, 1, 1 };
				default: throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Writes a four-byte image: bytes 0 and 1 hold the vertical and horizontal response times
		/// 127/255, bytes 2 and 3 their rounded absolute values. Only unoccluded in-image taps
		/// contribute, and each response is divided by the sum of the used coefficients (at least
		/// 1) and then by the number of taps used.
		/// </summary>
		public static unsafe IppImage GradientMasked(IppImage gray, IppImage mask, Int16[,] kernelX, Int16[,] kernelY)
		{
			IppImage result = new IppImage(gray.Width, gray.Height, IppFormat.IPP_8U_C4);

			Int32 i, j;
			// With the row kernel {{-1, 0, 1}} (1x3) and the column kernel {{-1},{0},{1}} (3x1)
			// these give kx = 1, kxD2 = 0, ky = 1, kyH = 0, so the first pass runs over rows
			// i-1..i and the second over columns j-1..j.
			Int32 ky = kernelY.GetLength(0) >> 1, kx = kernelX.GetLength(1) >> 1;
			Int32 kyH = kernelY.GetLength(1) >> 1, kxD2 = kernelX.GetLength(0) >> 1;
			Single ratio = 127 / 255f;

			for (i = 0; i < gray.Height; i++)
			{
				Byte* dest = (Byte*)result[i];
				for (j = 0; j < gray.Width; j++)
				{
					Single yg = 0.0f, xg = 0.0f;
					Int32 sumy = 0, sumx = 0, nbvy = 0, nbvx = 0;
					// Despite the names, this pass takes kernelX's coefficients along image rows,
					// so yg is a vertical difference.
					for (Int32 y = -kx; y <= kx; y++)
					{
						Int32 pCury = i + y;
						if ((UInt32)pCury >= (UInt32)gray.Height) continue;
						for (Int32 x = -kxD2; x <= kxD2; x++)
						{
							Int32 pCurx = j + x;
							if ((UInt32)pCurx >= (UInt32)gray.Width) continue;
							if (*(Byte*)mask[pCurx, pCury] != 0) continue;

							// kernelX is indexed [column offset, row offset], so the 1x3 row
							// kernel supplies -1, 0, 1 for the rows above, at and below the pixel.
							Int32 coefK = kernelX[x + kxD2, y + kx];
							yg += *(Byte*)gray[pCurx, pCury] * coefK;
							sumy += coefK;
							nbvy++;
						}
					}
					// Second pass: kernelY's 3x1 entries are applied along columns, giving the
					// horizontal difference xg.
					for (Int32 x = -kyH; x <= kyH; x++)
					{
						Int32 pCurx = i + x;
						if ((UInt32)pCurx >= (UInt32)gray.Height) continue;
						for (Int32 y = -ky; y <= ky; y++)
						{
							Int32 pCury = j + y;
							if ((UInt32)pCury >= (UInt32)gray.Width) continue;
							if (*(Byte*)mask[pCury, pCurx] != 0) continue;

							Int32 coefK = kernelY[y + ky, x + kyH];
							xg += *(Byte*)gray[pCury, pCurx] * coefK;
							sumx += coefK;
							nbvx++;
						}
					}
					// A full -1/0/1 window has coefficient sum 0, so Math.Max makes this divide by
					// 1; the division by tap count follows. Example: above 10, below 40 gives yg =
					// 30, then 30 / 3 = 10.
					xg /= Math.Max(sumx, 1);
					yg /= Math.Max(sumy, 1);
					yg /= Math.Max(nbvy, 1);
					xg /= Math.Max(nbvx, 1);
					*dest = (Byte)(0.5f + yg * ratio);
					dest[1] = (Byte)(0.5f + xg * ratio);
					dest[2] = (Byte)(Math.Abs(yg) + 0.5f);
					dest[3] = (Byte)(Math.Abs(xg) + 0.5f);
					dest += 4;
				}
			}
			return result;
		}

		/// <summary>
		/// Halves image and mask in one pass, each output pixel being the kernel-weighted mean of
		/// the unoccluded source pixels around (2x, 2y). With roundup the size is rounded up: a 5x4
		/// input gives 3x2, without it 2x2. Both outputs are new images returned through the out
		/// parameters.
		/// </summary>
		public static unsafe void DownScale(IppImage src, IppImage mask, Int16[] kernel, out IppImage newSource, out IppImage newMask, bool roundup = true)
		{
			Int64 sum, red, green, blue, masked, nul;
			Int32 x, y, xDest, yDest;

			Int32 width  = roundup ? (src.Width  + 1) : src.Width;
			Int32 height = roundup ? (src.Height + 1) : src.Height;

			Int32 halfWidth = width >> 1;
			Int32 halfHeight = height >> 1;

			newSource = new IppImage(halfWidth, halfHeight, src.Format, isRGB: src.IsRGB);
			newMask   = new IppImage(halfWidth, halfHeight, mask.Format);

			for(yDest = 0, y = 0; yDest < halfHeight; y += 2, yDest++)
			{
				Byte* pDest = (Byte*)newSource[yDest];
				Byte* pDestAlpha = (Byte*)newMask[yDest];

				for(x = 0, xDest = 0; xDest < halfWidth; x += 2, xDest++)
				{
					red = green = blue = masked = nul = sum = 0;

					for(Int32 i = 0; i < kernel.Length; i++)
					{
						// The window always starts two pixels before the sample point, so only a
						// 5-tap kernel is centred on (x, y); 3 taps span y-2..y and 7 taps
						// y-2..y+4.
						Int32 posY = y + i - 2;

						if((UInt32)posY < (UInt32)src.Height)
						{
							for(Int32 j = 0; j < kernel.Length; j++)
							{
								Int32 posX = x + j - 2;

								if((UInt32)posX < (UInt32)src.Width)
								{
									nul++;

									// Masked taps count towards both nul and masked but add
									// nothing to the colour sums.
									if(*(Byte*)mask[posX, posY] != 0)
									{
										masked++;
										continue;
									}

									// Example with the 5-tap Gaussian: the centre tap weighs 6 * 6
									// = 36 and a corner tap 1 * 1 = 1 out of a full total of 256.
									Int32 coef = kernel[j] * kernel[i];
									Byte* pPixel = (Byte*)src[posX, posY];

									red   += coef * pPixel[0];
									green += coef * pPixel[1];
									blue  += coef * pPixel[2];
									sum   += coef;
								}
							}
						}
					}

					// When more than 75% of the in-image window is masked, or nothing unmasked
					// remains, the output colour is set to black and the mask byte is set to 0xFF.
					// The other branch clears the mask byte.
					if((sum == 0) || (masked > 0.75 * nul))
					{
						pDest[0] = 0;
						pDest[1] = 0;
						pDest[2] = 0;
						*pDestAlpha = 0xFF;
					}
					else
					{
						// Example: a 5x5 window wholly inside the image has nul = 25, so 19 or
						// more masked taps exceed 18.75 and take the other branch; with 18 the
						// mean of the unmasked taps is kept and the pixel leaves the hole.
						Single ratio = 1f / sum;
						pDest[0] = (Byte)(0.5f + red   * ratio);
						pDest[1] = (Byte)(0.5f + green * ratio);
						pDest[2] = (Byte)(0.5f + blue  * ratio);
						*pDestAlpha = 0;
					}

					pDest += 3;
					pDestAlpha++;
				}
			}
		}

		/// <summary>
		/// Same sampling and halving as DownScale, but masked taps are counted and still added to
		/// the colour sums, so the colour of every output pixel is the mean of all in-image taps
		/// whatever the mask says; the mask only decides the output mask byte (0xFF above 75%
		/// masked, else 0).
		/// </summary>
		public static unsafe void DownScaleLaMa(IppImage src, IppImage mask, Int16[] kernel, out IppImage newSource, out IppImage newMask, bool roundup = true)
		{
			Int64 sum, red, green, blue, masked, nul;
			Int32 x, y, xDest, yDest;

			Int32 width  = roundup ? (src.Width  + 1) : src.Width;
			Int32 height = roundup ? (src.Height + 1) : src.Height;

			Int32 halfWidth = width >> 1;
			Int32 halfHeight = height >> 1;

			newSource = new IppImage(halfWidth, halfHeight, src.Format, isRGB: src.IsRGB);
			newMask   = new IppImage(halfWidth, halfHeight, mask.Format);

			for(yDest = 0, y = 0; yDest < halfHeight; y += 2, yDest++)
			{
				Byte* pDest = (Byte*)newSource[yDest];
				Byte* pDestAlpha = (Byte*)newMask[yDest];

				for(x = 0, xDest = 0; xDest < halfWidth; x += 2, xDest++)
				{
					red = green = blue = masked = nul = sum = 0;

					for(Int32 i = 0; i < kernel.Length; i++)
					{
						Int32 posY = y + i - 2;

						if((UInt32)posY < (UInt32)src.Height)
						{
							for(Int32 j = 0; j < kernel.Length; j++)
							{
								Int32 posX = x + j - 2;

								if((UInt32)posX < (UInt32)src.Width)
								{
									nul++;

									if(*(Byte*)mask[posX, posY] != 0)
									{
										masked++;
									}

									// Unlike DownScale there is no continue after a masked tap, so
									// occluded source colours enter the average.
									Int32 coef = kernel[j] * kernel[i];
									Byte* pPixel = (Byte*)src[posX, posY];

									red   += coef * pPixel[0];
									green += coef * pPixel[1];
									blue  += coef * pPixel[2];
									sum   += coef;
								}
							}
						}
					}

					if((sum == 0) || (masked > 0.75 * nul))
					{
						Single ratio = 1f / sum;
						pDest[0] = (Byte)(0.5f + red   * ratio);
						pDest[1] = (Byte)(0.5f + green * ratio);
						pDest[2] = (Byte)(0.5f + blue  * ratio);
						*pDestAlpha = 0xFF;
					}
					else
					{
						Single ratio = 1f / sum;
						pDest[0] = (Byte)(0.5f + red   * ratio);
						pDest[1] = (Byte)(0.5f + green * ratio);
						pDest[2] = (Byte)(0.5f + blue  * ratio);
						*pDestAlpha = 0;
					}

					pDest += 3;
					pDestAlpha++;
				}
			}
		}

		/// <summary>
		/// Returns false and null images once the input is 1x1; otherwise halves with rounding up
		/// (5 becomes 3) using a kernel centred on (2x, 2y). Colours are weighted by kernel product
		/// times (255 - mask) / 255, so a mask of 255 removes a tap and 128 halves it; the output
		/// mask is the kernel-weighted mean of the input mask, so soft masks stay soft.
		/// </summary>
		public static unsafe Boolean PyrDown(IppImage srcImg, IppImage srcOcc, Int16[] kernel,
			out IppImage dstImg, out IppImage dstOcc)
		{
			if((srcImg.Width == 1) && (srcImg.Height == 1))
			{
				dstImg = null;
				dstOcc = null;
				return false;
			}
			Int32 width  = srcImg.Width;
			Int32 height = srcImg.Height;

			Int32 halfWidth  = (srcImg.Width  + 1) >> 1;
			Int32 halfHeight = (srcImg.Height + 1) >> 1;

			dstImg = new IppImage(halfWidth, halfHeight, srcImg.Format, isRGB: srcImg.IsRGB);
			dstOcc = new IppImage(halfWidth, halfHeight, srcOcc.Format);

			Int32 halfKernelSize = kernel.Length >> 1;
			Int32 srcStride = srcImg.Stride, occStride = srcOcc.Stride;

			for(Int32 y = 0, halfY = 0; halfY < halfHeight; y += 2, halfY++)
			{
				Byte* pSrcImg = (Byte*)srcImg[y], pDstImg = (Byte*)dstImg[halfY];
				Byte* pSrcOcc = (Byte*)srcOcc[y], pDstOcc = (Byte*)dstOcc[halfY];

				for(Int32 x = 0, halfX = 0; halfX < halfWidth; x += 2, halfX++)
				{
					Single r = 0, g = 0, b = 0, wsum = 0;
					Single occSum = 0, cnt = 0;

					for(Int32 i = -halfKernelSize; i <= halfKernelSize; ++i)
					{
						if((UInt32)(y + i) >= (UInt32)height) continue;

						for(Int32 j = -halfKernelSize; j <= halfKernelSize; ++j)
						{
							if((UInt32)(x + j) >= (UInt32)width) continue;

							// Kernel entries are taken relative to the centre, e.g. for {1, 2, 1}
							// the tap at i = -1, j = 0 weighs 1 * 2 = 2.
							Int32 fk = (Int32)kernel[halfKernelSize + i], fj = (Int32)kernel[halfKernelSize + j], f = fk * fj;
							// Offsets are relative to the current pixel pointers, which are moved
							// along the row below rather than recomputed.
							Int32 offset = i * srcStride + j * 3;

							Byte br = pSrcImg[offset + 0], bg = pSrcImg[offset + 1], bb = pSrcImg[offset + 2];
							Byte bm = pSrcOcc[i * occStride + j];

							Single weight = ((255 - bm) / 255f) * f;
							r += br * weight; g += bg * weight; b += bb * weight;
							wsum += weight;

							// Example with {1, 2, 1} fully inside the image: only the centre
							// masked at 255 gives occSum = 255 * 4 / 16 = 63.75, stored as 64.
							occSum += bm * f; cnt += f;
						}
					}

					r /= wsum; g /= wsum; b /= wsum;
					occSum /= cnt;

					*(Byte*)pDstImg = (Byte)(r + 0.5f);
					*(Byte*)(pDstImg + 1) = (Byte)(g + 0.5f);
					*(Byte*)(pDstImg + 2) = (Byte)(b + 0.5f);

					*pDstOcc = (Byte)(occSum + 0.5f);

					// Each output pixel advances two source pixels: 6 image bytes and 2 mask
					// bytes.
					pSrcImg += 6;
					pSrcOcc += 2;
					pDstImg += 3;
					pDstOcc += 1;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns the level count; level 0 holds the caller's own img and occ objects, each later
		/// level is made by DownScale from the one before, and each level's mask bounds are stored
		/// alongside.
		/// </summary>
		public static Int32 BuildPyramids(IppImage img, IppImage occ, Int32 patchSize, Int16[] kernel, Boolean binarize,
			out IppImage[] pyrImg, out IppImage[] pyrOcc, out Int32Rect[] pyrOccBox, Boolean roundUp = true)
		{
			Int32Rect occBounds = GetOcclusionBounds(occ);
			// The level count is the rounded estimate, at least 1 because EstimateLevelCount never
			// returns less than 1.0.
			Int32 levels = (Int32)Math.Round(EstimateLevelCount(GetOcclusionSize(occ, occBounds), patchSize));

			pyrImg    = new IppImage[levels];
			pyrOcc    = new IppImage[levels];
			pyrOccBox = new Int32Rect[levels];

			pyrImg[0]    = img;
			pyrOcc[0]    = occ;
			pyrOccBox[0] = occBounds;

			for(Int32 level = 1; level < levels; level++)
			{
				IppImage levelImg, levelOcc;

				DownScale(pyrImg[level - 1], pyrOcc[level - 1], kernel, out levelImg, out levelOcc, roundUp);

				pyrImg[level]    = levelImg;
				pyrOcc[level]    = levelOcc;
				pyrOccBox[level] = GetOcclusionBounds(pyrOcc[level]);
			}

			// Binarizing happens after the coarser levels are built, so they were downscaled from
			// the unthresholded mask; occ itself is changed in place, which callers such as
			// BuildPyramidsWithTexture then see.
			if(binarize)
			{
				Threshold(pyrOcc[0], 0);
			}
			return levels;
		}

		/// <summary>
		/// Overwrites every masked pixel inside the bounds (default: the whole mask) with random
		/// colour bytes 0..255; unmasked pixels and the mask stay as they are.
		/// </summary>
		public static unsafe void FillRandom(IppImage img, IppImage occ, Int32Rect occBounds = default)
		{
			if(occBounds.IsEmpty)
			{
				occBounds = occ.Bounds;
			}

			Random random = new Random();

			for(Int32 y = 0; y < occBounds.Height; y++)
			{
				Byte* pImg = (Byte*)img[occBounds.X, occBounds.Y + y];
				Byte* pOcc = (Byte*)occ[occBounds.X, occBounds.Y + y];

				for(Int32 x = 0; x < occBounds.Width; x++, pImg += 3)
				{
					if(pOcc[x] != 0)
					{
						pImg[0] = (Byte)random.Next(256);
						pImg[1] = (Byte)random.Next(256);
						pImg[2] = (Byte)random.Next(256);
					}
				}
			}
		}

		/// <summary>
		/// Diffuses colour into the hole from its rim: each pass sets every masked pixel in the
		/// current bounds to the kernel-weighted mean of its unmasked neighbours, then erodes the
		/// mask by 3x3 and shrinks the bounds, until no masked pixel remains. Returns the number of
		/// passes; img is changed in place, while the caller's mask is only read, since each
		/// erosion yields a new image.
		/// </summary>
		public static unsafe Int32 FillBoundary(IppImage img, IppImage occ, Int16[] kernel, Int32Rect occBounds = default)
		{
			if(occBounds.IsEmpty)
			{
				occBounds = GetOcclusionBounds(occ);
			}

			Int32 halfKernelSize = kernel.Length >> 1;
			Int32 iterations = 0;

			while(!occBounds.IsEmpty)
			{
				Int32 right  = occBounds.Right();
				Int32 bottom = occBounds.Bottom();

				for(Int32 y = occBounds.Y; y < bottom; y++)
				{
					Byte* pImg = (Byte*)img[occBounds.X, y];
					Byte* pOcc = (Byte*)occ[occBounds.X, y];

					for(Int32 x = occBounds.X; x < right; x++, pImg += 3, pOcc++)
					{
						// Pixels filled earlier in the same pass are still masked, so they do not
						// feed their neighbours until the next pass.
						if(*pOcc == 0)
						{
							continue;
						}

						Int32 red = 0, green = 0, blue = 0, sum = 0;

						for(Int32 i = -halfKernelSize; i <= halfKernelSize; i++)
						{
							Int32 posY = y + i;

							if((UInt32)posY >= (UInt32)img.Height) continue;

							Int32 coefY = kernel[halfKernelSize + i];

							for(Int32 j = -halfKernelSize; j <= halfKernelSize; j++)
							{
								Int32 posX = x + j;

								if((UInt32)posX >= (UInt32)img.Width) continue;
								if(*(Byte*)occ[posX, posY] != 0) continue;

								Byte* pPixel = (Byte*)img[posX, posY];
								Int32 coef = kernel[halfKernelSize + j] * coefY;

								red   += pPixel[0] * coef;
								green += pPixel[1] * coef;
								blue  += pPixel[2] * coef;
								sum   += coef;
							}
						}

						// With no unmasked neighbour all sums stay 0 and the pixel becomes black
						// for this pass.
						sum = Math.Max(1, sum);

						pImg[0] = (Byte)(red   / sum);
						pImg[1] = (Byte)(green / sum);
						pImg[2] = (Byte)(blue  / sum);
					}
				}

				// Eroding removes the outer ring that was just filled, so the next pass reaches
				// one pixel further inwards.
				occ = Erode3x3(occ, occBounds, false);
				// The search is limited to the previous bounds; erosion only shrinks the mask, so
				// nothing can appear outside them.
				occBounds = GetOcclusionBounds(occ, occBounds);
				iterations++;
			}
			return iterations;
		}

		/// <summary>
		/// Builds an NNFOld2 over the mask bounds with onion-peel options for the given radius,
		/// runs its OnionPeelInitialization with the arguments 10 and true, copies the resulting
		/// image back into img and returns the count that call reports.
		/// </summary>
		public static Int32 FillOnionPeel(IppImage img, IppImage occ, Int32 radius, Int32Rect occBounds = default)
		{
			if(occBounds.IsEmpty)
			{
				occBounds = GetOcclusionBounds(occ);
			}

			NNFOld2 nnf = new NNFOld2(img, occ, InpaintOptions.CreateOnionPeel(radius), occBounds, null);
			Int32 iterations = nnf.OnionPeelInitialization(10, true);
			img.Set(nnf.Image);
			return iterations;
		}

		/// <summary>
		/// Builds the image and mask pyramids, then one gradient texture per level: level 0 from
		/// the grey version of the full-resolution image, the others by resizing that level-0
		/// texture to each level's size rather than recomputing gradients.
		/// </summary>
		public static Int32 BuildPyramidsWithTexture(IppImage img, IppImage occ, Int32 patchSize, Int16[] kernel, Boolean binarize,
			out IppImage[] pyrImg, out IppImage[] pyrOcc, out Int32Rect[] pyrOccBox, out IppImage[] pyrTex)
		{
			Int32 levels = BuildPyramids(img, occ, patchSize, kernel, binarize, out pyrImg, out pyrOcc, out pyrOccBox);

			pyrTex = new IppImage[levels];

			// The weights 0.299, 0.587 and 0.114 are the common luma weights applied to the three
			// channels in order.
			using(IppImage gray = IppImage.ColorToGray(img, new Single[] { 0.299f, 0.587f, 0.114f }))
			{
				Int16[,] kernelY = new Int16[,] { { -1 }, { 0 }, { 1 } };
				Int16[,] kernelX = new Int16[,] { { -1, 0, 1 } };

				// occ is read after BuildPyramids, so with binarize it is already the thresholded
				// mask.
				pyrTex[0] = GradientMasked(gray, occ, kernelX, kernelY);

				for(Int32 level = 1; level < levels; level++)
				{
					pyrTex[level] = IppImage.ResizeSuper(pyrTex[0], pyrImg[level].Size);
				}
			}
			return levels;
		}

		/// <summary>
		/// Turns the mask in place into 0 and 0xFF inside the region (default: whole mask). With
		/// threshold 0 every nonzero value becomes 0xFF; otherwise values below the threshold
		/// become 0 and the rest 0xFF, e.g. threshold 128 maps 127 to 0 and 128 to 255.
		/// </summary>
		public static void Threshold(IppImage mask, Byte threshold, Int32Rect roiRect = default)
		{
			if(roiRect.IsEmpty)
			{
				roiRect = mask.Bounds;
			}

			if(threshold == 0)
			{
				IPP.Threshold_GTVal_8u_C1IR(mask, mask.Stride, roiRect, 0x00, 0xFF);
			}
			else
			{
				// The first step leaves zeros below the threshold, which the second step (greater
				// than threshold - 1) leaves untouched because threshold is at least 1 here.
				IPP.Threshold_LTVal_8u_C1IR(mask, mask.Stride, roiRect, threshold, 0x00);
				IPP.Threshold_GTVal_8u_C1IR(mask, mask.Stride, roiRect, (Byte)(threshold - 1), 0xFF);
			}
		}

		/// <summary>
		/// Blends per channel dst = src1 + (src2 - src1) * t / 255, rounded, with t a
		/// one-byte-per-pixel map; e.g. 100 and 200 with t = 128 give 150. The channel count comes
		/// from src1's format and the same count is assumed for src2 and dst.
		/// </summary>
		public static unsafe void Lerp(IppImage src1, IppImage src2, IppImage dst, IppImage t, Int32Rect roiRect = default)
		{
			if(roiRect.IsEmpty)
			{
				roiRect = src1.Bounds;
			}

			Int32 nbChannels = IPP.GetChannelCount(src1.Format);

			for(Int32 j = 0; j < roiRect.Height; j++)
			{
				Byte* pData1 = (Byte*)src1[roiRect.X, roiRect.Y + j];
				Byte* pData2 = (Byte*)src2[roiRect.X, roiRect.Y + j];
				Byte* pDest = (Byte*)dst[roiRect.X, roiRect.Y + j];
				Byte* tData = (Byte*)t[roiRect.X, roiRect.Y + j];

				for(Int32 i = 0; i < roiRect.Width; i++)
				{
					Single avprob = (*tData) / 255f;

					for(Int32 k = 0; k < nbChannels; k++)
					{
						*(Byte*)(pDest + k) = (Byte)(*(Byte*)(pData1 + k) + ((*(Byte*)(pData2 + k) - *(Byte*)(pData1 + k)) * avprob) + 0.5f);
					}
					tData++;
					pData1 += nbChannels;
					pData2 += nbChannels;
					pDest += nbChannels;
				}
			}
		}

		/// <summary>
		/// Returns the smallest rectangle holding every nonzero pixel inside the search rectangle
		/// (default: the whole mask), or Int32Rect.Empty when there is none; e.g. hits only at (3,
		/// 4) and (7, 5) give X 3, Y 4, width 5, height 2.
		/// </summary>
		public static unsafe Int32Rect GetOcclusionBounds(IppImage occlusion, Int32Rect searchRect = default)
		{
			if(searchRect.IsEmpty)
			{
				searchRect = occlusion.Bounds;
			}

			Int32 right  = searchRect.Right();
			Int32 bottom = searchRect.Bottom();

			Int32 xMin = right, yMin = bottom;
			Int32 xMax = searchRect.X, yMax = searchRect.Y;

			for(Int32 y = searchRect.Y; y < bottom; y++)
			{
				Byte* pOccurence = (Byte*)occlusion[searchRect.X, y];

				for(Int32 x = searchRect.X; x < right; x++, pOccurence++)
				{
					if(*pOccurence != 0)
					{
						xMin = Math.Min(x, xMin);
						xMax = Math.Max(x, xMax);
						yMin = Math.Min(y, yMin);
						yMax = Math.Max(y, yMax);
					}
				}
			}

			// xMin keeps its start value only when no nonzero pixel was seen, since any hit has x
			// below right.
			if(xMin == right)
			{
				return Int32Rect.Empty;
			}

			return new Int32Rect(xMin, yMin, xMax - xMin + 1, yMax - yMin + 1);
		}

		/// <summary>
		/// Stops at the first nonzero pixel found in the region, so a mask with hole pixels near
		/// the top-left returns quickly.
		/// </summary>
		public static unsafe Boolean IsOcclusionEmpty(IppImage occlusion, Int32Rect searchRect = default)
		{
			if(searchRect.IsEmpty)
			{
				searchRect = occlusion.Bounds;
			}

			for(Int32 y = 0; y < searchRect.Height; y++)
			{
				Byte* pMask = (Byte*)occlusion[searchRect.X, searchRect.Y + y];

				for(Int32 x = 0; x < searchRect.Width; x++, pMask++)
				{
					if(*pMask != 0)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Erodes the mask with a 3x3 block and returns a new image. With crop the result is only
		/// the size of the region, so its coordinates start at the region's top-left corner;
		/// without it the result has the mask's full size and the erosion is written over the
		/// region.
		/// </summary>
		public static IppImage Erode3x3(IppImage occlusion, Int32Rect roiRect = default, Boolean crop = false)
		{
			if(roiRect.IsEmpty)
			{
				roiRect = occlusion.Bounds;
			}

			if(crop)
			{
				IppImage eroded = new IppImage(roiRect.Width, roiRect.Height, IppFormat.IPP_8U_C1);

				IppiBorderType border = occlusion.GetBorderType(IppiBorderType.REPLICATE, roiRect, 1, 1);

				IPP.MorphErode_8u_C1R(occlusion[roiRect.X, roiRect.Y], occlusion.Stride,
					eroded, eroded.Stride, eroded.Bounds, null, new Int32Size(3, 3), border, 0xFF);
				return eroded;
			}
			else
			{
				IppImage result =
					new IppImage(occlusion.Width, occlusion.Height, IppFormat.IPP_8U_C1);

				IppiBorderType border = occlusion.GetBorderType(IppiBorderType.REPLICATE, roiRect, 1, 1);

				IPP.MorphErode_8u_C1R(
					occlusion, occlusion.Stride,
					result, result.Stride, roiRect, (Byte[,])null, new Int32Size(3, 3), border, 0xFF);

				return result;
			}
		}

		/// <summary>
		/// Grows the mask into a new image. By default a patchSize x patchSize block is used; with
		/// setBorder a frame patchSize / 2 wide is then set to 0x80, marking positions too close to
		/// the edge (e.g. patchSize 7 gives a 3-pixel frame).
		/// </summary>
		public static IppImage Dilate(IppImage occlusion, Int32 patchSize, Boolean topLeftIndexing = false, Boolean setBorder = false)
		{
			IppImage dilated = new IppImage(occlusion.Width, occlusion.Height, IppFormat.IPP_8U_C1);

			if(topLeftIndexing)
			{
				// With topLeftIndexing the kernel is 2p - 1 square and only the p x p block from
				// its centre to one corner is set, e.g. p = 3 gives a 5x5 kernel with ones at
				// indices 2..4 in both axes, so the mask grows towards one side only.
				Int32Size kernelSize = new Int32Size(2 * patchSize - 1, 2 * patchSize - 1);
				Byte[,] kernel = new Byte[kernelSize.Width, kernelSize.Height];

				for(Int32 y = 0; y < patchSize; y++)
				{
					for(Int32 x = 0; x < patchSize; x++)
					{
						kernel[patchSize + x - 1, patchSize + y - 1] = 0x01;
					}
				}

				IPP.DilateBorder_8u_C1R(occlusion, occlusion.Stride, dilated, dilated.Stride, dilated.Bounds, kernel, kernelSize, IppiBorderType.REPLICATE, 0x00);
			}
			else
			{
				IPP.MorphDilate_8u_C1R(occlusion, occlusion.Stride,	dilated, dilated.Stride, dilated.Bounds, null, new Int32Size(patchSize, patchSize), IppiBorderType.REPLICATE, 0x00);

				if(setBorder)
				{
					Int32 borderSize = patchSize / 2;
					IPP.Set_8u_C1R(0x80, dilated, dilated.Stride, new Int32Rect(0, 0, dilated.Width, borderSize));
					IPP.Set_8u_C1R(0x80, dilated, dilated.Stride, new Int32Rect(0, dilated.Height - borderSize, dilated.Width, borderSize));
					// The left and right strips skip the rows already set by the top and bottom
					// strips.
					IPP.Set_8u_C1R(0x80, dilated, dilated.Stride, new Int32Rect(0, borderSize, borderSize, dilated.Height - 2 * borderSize));
					IPP.Set_8u_C1R(0x80, dilated, dilated.Stride, new Int32Rect(dilated.Width - borderSize, borderSize, borderSize, dilated.Height - 2 * borderSize));
				}
			}
			return dilated;
		}

		/// <summary>
		/// Counts how many 3x3 erosions it takes to remove the mask, a measure of the hole's
		/// half-thickness: a 7-pixel-wide band shrinks 7, 5, 3, 1, 0 and gives 4. Each erosion is
		/// cropped to the current bounds, so work shrinks with the hole.
		/// </summary>
		public static Int32 GetOcclusionSize(IppImage occlusion, Int32Rect occlusionBounds = default)
		{
			if(occlusionBounds.IsEmpty)
			{
				occlusionBounds = GetOcclusionBounds(occlusion);
			}

			Int32 levels = 0;

			while(!occlusionBounds.IsEmpty)
			{
				levels++;
				occlusion = Erode3x3(occlusion, occlusionBounds, true);
				occlusionBounds = GetOcclusionBounds(occlusion);
			}
			return levels;
		}

		/// <summary>
		/// Gives log2(2 * occlusionSize / patchSize), at least 1; e.g. size 20 with patch 5 gives
		/// log2(8) = 3 levels, while size 0 gives negative infinity and so 1.
		/// </summary>
		public static Double EstimateLevelCount(Int32 occlusionSize, Int32 patchSize)
		{
			return Math.Max(1.0, Math.Log((2.0 * occlusionSize) / patchSize) / Math.Log(2.0));
		}

		/// <summary>
		/// Returns the mean absolute difference per channel between the two images over the masked
		/// pixels of the region; e.g. one masked pixel differing by 3, 0 and 6 gives 9 / 3 = 3.
		/// With no masked pixel the count is clamped to 1 and the result is 0.
		/// </summary>
		public static unsafe Double Residual(
			IppImage image1, IppImage image2, IppImage occlusion, Int32Rect roiRect = default)
		{
			if(roiRect.IsEmpty)
			{
				roiRect = image1.Bounds;
			}

			Int64 errorSum = 0;
			Int32 count = 0;

			for(Int32 j = 0; j < roiRect.Height; j++)
			{
				Byte* p1 = (Byte*)image1[roiRect.X, roiRect.Y + j];
				Byte* p2 = (Byte*)image2[roiRect.X, roiRect.Y + j];
				Byte* pm = (Byte*)occlusion[roiRect.X, roiRect.Y + j];

				for(Int32 i = 0; i < roiRect.Width; i++)
				{
					if(*pm != 0)
					{
						errorSum += Math.Abs(*p1 - *p2);
						errorSum += Math.Abs(*(p1 + 1) - *(p2 + 1));
						errorSum += Math.Abs(*(p1 + 2) - *(p2 + 2));
						count += 3;
					}

					pm += 1;
					p1 += 3;
					p2 += 3;
				}
			}

			return errorSum / (Double)Math.Max(1, count);
		}

		public static void ResizeNNF_X2(IppImage srcNNF, IppImage dstNNF, Int32 invalidDist = 0)
		{
			ResizeNNF_X2(srcNNF, srcNNF.Size, srcNNF.Stride,
				dstNNF, dstNNF.Size, dstNNF.Stride, dstNNF.Bounds, invalidDist);
		}

		public static void ResizeNNF(IppImage srcNNF, IppImage dstNNF, Boolean useResidual = true)
		{
			ResizeNNF(srcNNF, srcNNF.Size, srcNNF.Stride, dstNNF, dstNNF.Size, dstNNF.Stride, dstNNF.Bounds, useResidual);
		}

		/// <summary>
		/// Allocates a two-channel 32-bit integer buffer of the requested size and fills it through
		/// the ResizeNNF wrapper above; the caller owns it.
		/// </summary>
		public static IppImage ResizeNNF(IppImage nnf, Int32Size dstSize, Boolean useResidual = true)
		{
			IppImage result = new IppImage(dstSize.Width, dstSize.Height, IppFormat.IPP_32S_C2);
			ResizeNNF(nnf, result, useResidual);
			return result;
		}

		public static unsafe void CheckNNF(IppImage nnf, IppImage occlusion, IppImage dilatedOcclusion, Boolean partialComparison)
		{
			for(Int32 y = 0; y < nnf.Height; y++)
			{
				NearestMatch* pNN = (NearestMatch*)nnf[y];
				for(Int32 x = 0; x < nnf.Width; x++)
				{
					if(partialComparison)
					{
						Byte occlusionValue = *(Byte*)occlusion[x, y];
					}

					pNN++;
				}
			}
		}

		/// <summary>
		/// Moves the weighted mean of the colour votes towards their densest cluster and writes it
		/// as three rounded bytes. Five rounds use search radii 3, 1.5, 0.75, 0.375 and 0.1875
		/// times sigma; within a round the mean is replaced by the weighted mean of the votes
		/// within the radius until the move is under sqrt(10), no vote is in range, or 11 moves
		/// have been made. The lists are read in parallel up to voteWeight.Count.
		/// </summary>
		public static unsafe void MeanShift(
			Byte* output,
			List<Byte> voteR, List<Byte> voteG, List<Byte> voteB,
			List<Single> voteWeight, Int32 sigma)
		{
			Single meanR = 0;
			Single meanG = 0;
			Single meanB = 0;

			Single totalWeight = 0;

			for(Int32 i = 0; i < voteWeight.Count; ++i)
			{
				meanR += voteR[i] * voteWeight[i];
				meanG += voteG[i] * voteWeight[i];
				meanB += voteB[i] * voteWeight[i];
				totalWeight += voteWeight[i];
			}

			//calculate initial mean colors

			meanR /= totalWeight;
			meanG /= totalWeight;
			meanB /= totalWeight;

			Single diff, diffR, diffG, diffB;

			for(Int32 niter = 0; niter < 5; ++niter)
			{
				// Example with sigma = 10: squared radii 900, 225, 56.25, about 14.06 and about
				// 3.52.
				Single winSize = 3f / (1 << niter);
				Single qqs = winSize * sigma * (winSize * sigma);  //sqeezed distance between colors
				Int32 iter = 0;

				while(true)
				{
					Single moveR = 0;
					Single moveG = 0;
					Single moveB = 0;
					Int32 used = 0;
					totalWeight = 0;

					for(Int32 i = 0; i < voteWeight.Count; ++i)
					{
						diffR = voteR[i] - meanR;
						diffG = voteG[i] - meanG;
						diffB = voteB[i] - meanB;
						diff = diffR * diffR + diffG * diffG + diffB * diffB;
						if(diff < qqs)
						{
							moveR += voteR[i] * voteWeight[i];
							moveG += voteG[i] * voteWeight[i];
							moveB += voteB[i] * voteWeight[i];
							totalWeight += voteWeight[i];
							++used;
						}
					}

					// With no vote in range the round ends and the mean carries over unchanged to
					// the smaller radius.
					if(used == 0)
					{
						break;
					}

					moveR /= totalWeight;
					moveG /= totalWeight;
					moveB /= totalWeight;
					diffR = moveR - meanR;
					diffG = moveG - meanG;
					diffB = moveB - meanB;
					diff = diffR * diffR + diffG * diffG + diffB * diffB;

					// On convergence the last small move is not applied, so the mean stays at the
					// previous estimate.
					if(diff < 10)
					{
						break;
					}

					meanR = moveR;
					meanG = moveG;
					meanB = moveB;
					++iter;

					if(iter > 10)
					{
						break;
					}
				}
			}

			*(Byte*)output = (Byte)(meanR + 0.5);
			*(Byte*)(output + 1) = (Byte)(meanG + 0.5);
			*(Byte*)(output + 2) = (Byte)(meanB + 0.5);
		}

		/// <summary>
		/// Double-precision twin of the overload above, with the same rounds, radii and stopping
		/// rules.
		/// </summary>
		public static unsafe void MeanShift(
			Byte* output,
			List<Byte> voteR, List<Byte> voteG, List<Byte> voteB,
			List<Double> voteWeight, Int32 sigma)
		{
			Double meanR = 0;
			Double meanG = 0;
			Double meanB = 0;

			Double totalWeight = 0;

			for(Int32 i = 0; i < voteWeight.Count; ++i)
			{
				meanR += voteR[i] * voteWeight[i];
				meanG += voteG[i] * voteWeight[i];
				meanB += voteB[i] * voteWeight[i];
				totalWeight += voteWeight[i];
			}

			//calculate initial mean colors

			meanR /= totalWeight;
			meanG /= totalWeight;
			meanB /= totalWeight;

			Double diff, diffR, diffG, diffB;

			for(Int32 niter = 0; niter < 5; ++niter)
			{
				Double winSize = 3.0 / (1 << niter);
				Double qqs = winSize * sigma * (winSize * sigma);  //sqeezed distance between colors
				Int32 iter = 0;

				while(true)
				{
					Double moveR = 0;
					Double moveG = 0;
					Double moveB = 0;
					Int32 used = 0;
					totalWeight = 0;

					for(Int32 i = 0; i < voteWeight.Count; ++i)
					{
						diffR = voteR[i] - meanR;
						diffG = voteG[i] - meanG;
						diffB = voteB[i] - meanB;
						diff = diffR * diffR + diffG * diffG + diffB * diffB;
						if(diff < qqs)
						{
							moveR += voteR[i] * voteWeight[i];
							moveG += voteG[i] * voteWeight[i];
							moveB += voteB[i] * voteWeight[i];
							totalWeight += voteWeight[i];
							++used;
						}
					}

					if(used == 0)
					{
						break;
					}

					moveR /= totalWeight;
					moveG /= totalWeight;
					moveB /= totalWeight;
					diffR = moveR - meanR;
					diffG = moveG - meanG;
					diffB = moveB - meanB;
					diff = diffR * diffR + diffG * diffG + diffB * diffB;

					if(diff < 10)
					{
						break;
					}

					meanR = moveR;
					meanG = moveG;
					meanB = moveB;
					++iter;

					if(iter > 10)
					{
						break;
					}
				}
			}

			*(Byte*)output = (Byte)(meanR + 0.5);
			*(Byte*)(output + 1) = (Byte)(meanG + 0.5);
			*(Byte*)(output + 2) = (Byte)(meanB + 0.5);
		}

		/// <summary>
		/// Copies and sorts the values, leaving the caller's list untouched, and returns the one at
		/// index Count * 3 / 4, e.g. index 6 of 8 or index 0 of 1; an empty list throws from the
		/// indexer.
		/// </summary>
		public static Single GetAdaptiveSigmaSquared(List<Single> weights)
		{
			List<Single> sortedWeights = new List<Single>(weights);
			sortedWeights.Sort();
			Int32 index = (sortedWeights.Count * 3) / 4;
			return sortedWeights[index];
		}

		/// <summary>
		/// Double-precision twin of the overload above.
		/// </summary>
		public static Double GetAdaptiveSigmaSquared(List<Double> weights)
		{
			List<Double> sortedWeights = new List<Double>(weights);
			sortedWeights.Sort();
			Int32 index = (sortedWeights.Count * 3) / 4;
			return sortedWeights[index];
		}

		/// <summary>
		/// percentile is a fraction from 0 to 1: index floor(percentile * (Count - 1)), e.g. 0.5
		/// with 9 values gives index 4. Values outside 0..1 fall outside the list.
		/// </summary>
		public static Single GetAdaptiveSigmaSquared(List<Single> weights, Single percentile)
		{
			List<Single> sortedWeights = new List<Single>(weights);
			sortedWeights.Sort();
			Int32 index = (Int32)Math.Floor(percentile * (weights.Count - 1));
			return sortedWeights[index];
		}

		/// <summary>
		/// Returns the rounded mean bin index over the part of the cumulative histogram between
		/// lowThreshold and highThreshold. Example: mass 0.2 at 10, 0.5 at 20, 0.3 at 30 with
		/// thresholds 0.25 and 0.75: bin 10 is skipped (0.2), bins 20 and 30 are added, giving (10
		/// + 9) / 0.8 = 23.75, stored as 24.
		/// </summary>
		public static Byte ComputeHistoStats(Double[] histo, Double lowThreshold, Double highThreshold)
		{
			Double sum = 0;
			Double meanIntensity = 0;
			Double sumWeights = 0;

			// The high limit is tested before each bin, so the bin that carries the running sum
			// past it is still included.
			for(Int32 i = 0; i < 256 && sum <= highThreshold; ++i)
			{
				sum += histo[i];
				// A bin counts once the running sum including it reaches the low limit, so the bin
				// crossing it is added with its full mass.
				if(sum >= lowThreshold)
				{
					meanIntensity += i * histo[i];
					sumWeights += histo[i];
				}
			}
			return (Byte)((meanIntensity / sumWeights) + 0.5);
		}

		/// <summary>
		/// Single-precision twin of the overload above, with the same band rules.
		/// </summary>
		public static Byte ComputeHistoStats(Single[] histo, Single lowThreshold, Single highThreshold)
		{
			Single sum = 0;
			Single meanIntensity = 0;
			Single sumWeights = 0;

			for(Int32 i = 0; i < 256 && sum <= highThreshold; ++i)
			{
				sum += histo[i];
				if(sum >= lowThreshold)
				{
					meanIntensity += i * histo[i];
					sumWeights += histo[i];
				}
			}
			return (Byte)((meanIntensity / sumWeights) + 0.5f);
		}

		/// <summary>
		/// Signature of the native reconstructions below.
		/// </summary>
		private delegate IppStatus NativeReconstruct(IntPtr pSrc, Int32Size srcSize, Int32 srcStep, IntPtr pDst, Int32 dstStep, IntPtr pNnf, Int32Size nnfSize, Int32 nnfStep, IntPtr pOcc, Int32 occStep, IntPtr pWeight, Int32 weightStep, Int32 patchSize, Int32Rect roiRect, Boolean isScaled);

		/// <summary>
		/// Rebuilds the occluded pixels of target inside bbox from the source pixels the NNF
		/// matches, each pixel being the mean of the votes of the patches covering it, weighted by
		/// the match similarity and by the distance to the hole's rim. Returns target.
		/// </summary>
		public static IppImage ReconstructWeightedMean(IppImage target, IppImage nnf, IppImage source, IppImage occlusion, Int32Rect bbox, Int32 patchRadius, Boolean partialComparison, Boolean trimPatch)
		{
			return Reconstruct(ReconstructWeightedMean_8u_C3R, target, nnf, source, occlusion, bbox, patchRadius);
		}

		/// <summary>
		/// As ReconstructWeightedMean, with unweighted votes.
		/// </summary>
		public static IppImage ReconstructMean(IppImage target, IppImage nnf, IppImage source, IppImage occlusion, Int32Rect bbox, Int32 patchRadius, Boolean partialComparison, Boolean trimPatch)
		{
			return Reconstruct(ReconstructMean_8u_C3R, target, nnf, source, occlusion, bbox, patchRadius);
		}

		/// <summary>
		/// As ReconstructWeightedMean, each pixel taking the mode the votes converge to.
		/// </summary>
		public static IppImage ReconstructMeanShift(IppImage target, IppImage nnf, IppImage source, IppImage occlusion, Int32Rect bbox, Int32 patchRadius, Boolean partialComparison, Boolean trimPatch)
		{
			return Reconstruct(ReconstructMeanShift_8u_C3R, target, nnf, source, occlusion, bbox, patchRadius);
		}

		/// <summary>
		/// Pastes, for each pixel, the vote of the best matching patch covering it.
		/// </summary>
		public static IppImage ReconstructBestPatch(IppImage target, IppImage nnf, IppImage source, IppImage occlusion, Int32Rect bbox, Int32 patchRadius, Boolean partialComparison, Boolean trimPatch)
		{
			return Reconstruct(ReconstructBest_8u_C3R, target, nnf, source, occlusion, bbox, patchRadius);
		}

		/// <summary>
		/// Each pixel takes the peak of the histogram of its votes. nWeight, the cost of one fully
		/// mismatched pixel, is the scale of the NNF distances.
		/// </summary>
		public static IppImage ReconstructHisto(IppImage target, IppImage nnf, IppImage source, IppImage occlusion, Int32Rect bbox, Int32 patchRadius, Int64 nWeight, Boolean partialComparison, Boolean trimPatch)
		{
			return Reconstruct(ReconstructHisto_8u_C3R, target, nnf, source, occlusion, bbox, patchRadius);
		}

		/// <summary>
		/// The NNF itself says how it was built: a trimmed NNF is smaller than the image (indexed by
		/// patch corner), and with partial comparison the patches with an occluded center hold no
		/// match (distance int.MaxValue), so no vote is taken from them. Its distances are
		/// normalized by the compared area.
		/// </summary>
		private static IppImage Reconstruct(NativeReconstruct reconstruct, IppImage target, IppImage nnf, IppImage source, IppImage occlusion, Int32Rect bbox, Int32 patchRadius)
		{
			// An empty box selects the whole occlusion image.
			if(bbox.IsEmpty)
			{
				bbox = occlusion.Bounds;
			}
			// The weight map is rebuilt from the occlusion on each call and disposed only after
			// the native call has returned, so its buffer stays valid while in use.
			using(IppImage weights = WeightMap(occlusion))
			{
				// Patch size is odd, 2 * radius + 1 (radius 3 gives 7), and target is written in
				// place.
				IppStatus status = reconstruct(source.Buffer, source.Size, source.Stride, target.Buffer, target.Stride,
				                               nnf.Buffer, nnf.Size, nnf.Stride, occlusion.Buffer, occlusion.Stride,
				                               weights.Buffer, weights.Stride, patchRadius * 2 + 1, bbox, true);
				// Any status other than no-error raises InvalidOperationException carrying the
				// status.
				if(status != IppStatus.ippStsNoErr)
				{
					throw new InvalidOperationException("Reconstruction failed: " + status);
				}
			}
			return target;
		}

		/// <summary>
		/// Seeds each NNF entry (a NearestMatch) with a random position whose patch lies inside the
		/// image, drawn among the unoccluded candidates when useCandidates is set, else drawn again
		/// while occluded (at most 20 times); distance is the cost stored with each seed.
		/// </summary>
		public static unsafe void Randomize(IppImage nnf, IppImage occlusion, Int32 radius, Boolean useCandidates, Int32 distance)
		{
			// Candidates keep a border of radius pixels, so a patch centred on one lies inside the
			// image.
			List<UInt32> candidates = useCandidates ? GetCandidates(occlusion, radius) : null;
			// Random.Next excludes its upper bound, so these maxima keep the range non-empty on
			// small images: width 5 with radius 3 gives max(4, 2) = 4, and only x = 3 can be
			// drawn.
			Int32 maxX = Math.Max(radius + 1, occlusion.Width - radius);
			Int32 maxY = Math.Max(radius + 1, occlusion.Height - radius);

			for(Int32 y = 0; y < nnf.Height; y++)
			{
				NearestMatch* nn = (NearestMatch*)nnf[y];
				for(Int32 x = 0; x < nnf.Width; x++)
				{
					Int32 bx, by;
					// An empty candidate list falls back to rejection sampling instead of failing
					// on Next(0).
					if(candidates != null && candidates.Count > 0)
					{
						UInt32 candidate = candidates[_rng.Next(candidates.Count)];
						// Unpacks the (x << 16) | y format made by GetCandidates.
						bx = (Int32)(candidate >> 16);
						by = (Int32)(candidate & 0xFFFF);
					}
					else
					{
						// One draw plus up to 20 redraws; if all land on occluded pixels the last
						// one is kept anyway.
						Int32 tries = 20;
						do
						{
							bx = _rng.Next(radius, maxX);
							by = _rng.Next(radius, maxY);
						}
						while(*(Byte*)occlusion[bx, by] != 0 && tries-- > 0);
					}
					// Coordinates are stored as 16-bit values, so positions above 32767 do not
					// fit.
					nn->X = (Int16)bx;
					nn->Y = (Int16)by;
					nn->D = distance;
					nn++;
				}
			}
		}

		/// <summary>
		/// Debug view of an NNF: red and green give the match position relative to the NNF size,
		/// blue the distance (white where there is no match).
		/// </summary>
		public static unsafe void SaveNNFAsPng(IppImage nnf, String fileName)
		{
			// A first pass finds the largest real distance, skipping entries with Int32.MaxValue;
			// starting at 1 avoids dividing by zero below.
			Int32 maxDistance = 1;
			for(Int32 y = 0; y < nnf.Height; y++)
			{
				NearestMatch* nn = (NearestMatch*)nnf[y];
				for(Int32 x = 0; x < nnf.Width; x++, nn++)
				{
					if(nn->D != Int32.MaxValue && nn->D > maxDistance)
					{
						maxDistance = nn->D;
					}
				}
			}

			using(IppImage image = new IppImage(nnf.Width, nnf.Height, IppFormat.RGB_8_3))
			{
				for(Int32 y = 0; y < nnf.Height; y++)
				{
					NearestMatch* nn = (NearestMatch*)nnf[y];
					Byte* p = (Byte*)image[y];
					for(Int32 x = 0; x < nnf.Width; x++, nn++, p += 3)
					{
						if(nn->D == Int32.MaxValue)
						{
							p[0] = p[1] = p[2] = 255;
							continue;
						}
						// Position is scaled to 0..255 over the NNF size, e.g. X = 50 in a
						// 101-wide NNF gives 50 * 255 / 100 = 127.
						p[0] = (Byte)Math.Min(255, Math.Max(0, nn->X * 255 / Math.Max(1, nnf.Width - 1)));
						p[1] = (Byte)Math.Min(255, Math.Max(0, nn->Y * 255 / Math.Max(1, nnf.Height - 1)));
						// Distance is scaled against the largest real distance, so that entry
						// becomes 255; the 64-bit product avoids overflowing large distances times
						// 255.
						p[2] = (Byte)((Int64)nn->D * 255 / maxDistance);
					}
				}
				image.SavePng(fileName);
			}
		}
	}
}
