/*
 * Fills the masked region of an image by coarse-to-fine patch matching over an image pyramid, then
 * converts the result to a four-channel bitmap. Process builds the pyramid and seeds an Nnf field
 * with random matches on the last level. It carries that field to each finer level through
 * Nnf.Initialize(Nnf) and refines it in Upscale, which alternates Nnf.Minimize with
 * Nnf.ExpectationMaximization and ends by resizing the filled image to the next level's size.
 * Process2 walks the levels the same way with a forward and a reverse NNFTest2 field. Vote and
 * VoteNoWeightning scatter patch colours into a four-float-per-pixel accumulator through Sum or
 * SumInfinite, and NnfToImage or NnfToImageNoWeightning turn that accumulator back into pixels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.Imaging
{
    public partial class InpaintTest2
    {
        /// <summary>
        /// Forward and reverse NNFTest2 fields used by Process2; each level's pair is built from
        /// the previous level's pair.
        /// </summary>
        NNFTest2 ann5, ann5Rev;

        /// <summary>
        /// Field used by Process and Upscale; Upscale reads and replaces its A image, so it must be
        /// set before Upscale runs.
        /// </summary>
        Nnf ann;

        /// <summary>
        /// Half the patch size, rounded down (7 gives 3); Vote uses it as the patch half-width.
        /// </summary>
        int m_radius;
        int m_patchSize;

        /// <summary>
        /// Refines ann against level n and returns an image sized like level n-1. It makes min(2n,
        /// 4) passes of min(5, n) Minimize iterations each: n = 1 gives two passes of one
        /// iteration, n = 3 gives four passes of three. Every pass but the last fills a clone of
        /// the current A from list[n]; the last pass resizes A to list[n-1] and fills it in upscale
        /// mode, so the returned image is one level finer.
        /// </summary>
        private MaskedImageTest Upscale(List<MaskedImageTest> list, int n)
        {
            var r = ann.A;
            var s = ann.B;

            MaskedImageTest lastImg = null;

            var max = Math.Min(2 * n, 4);
            var count = Math.Min(5, n);
            for (var i = 1; i <= max; i++)
            {
                // The image filled by the previous pass becomes the field's A, so the next
                // Minimize matches from it.
                if (lastImg != null)
                {
                    ann.A = lastImg;
                    r = lastImg;
                    lastImg = null;
                }

                ann.Minimize(count, int.MaxValue);

                var lastIteration = false;
                // Only the final pass upsamples; n is at least 1 when called from Process, because
                // its loop stops before index 0.
                if (n >= 1 && i == max)
                {
                    s = list[n - 1];
                    lastImg = r.Resize(s.Width, s.Height);
                    lastIteration = true;
                }
                else
                {
                    s = list[n];
                    lastImg = r.Clone();
                }

                // Pixels unmasked in s are copied, and masked ones are averaged from the field's
                // matches.
                ann.ExpectationMaximization(s, lastImg, lastIteration);
            }

            return lastImg;
        }

        /// <summary>
        /// The loop walks the pyramid from its last entry down to index 1. Index 0 is reached only
        /// through Upscale's final resize, so the result has the size of the first level.
        /// </summary>
        public IppMemoryBitmap Process(IppMemoryBitmap image, IppMemoryBitmap mask, int patchSize)
        {
            m_patchSize = patchSize;
            m_radius = m_patchSize >> 1;

            var inputImage = new MaskedImageTest((BitmapSource)image, (BitmapSource)mask);

            var steps = CreatePyramidLevels(inputImage, m_patchSize * 2 >> 1);

            var currentImage = steps.Last().CloneImageOnly();

            for (var i = steps.Count - 1; i > 0; i--)
            {
                var current = steps[i];

                // On the first pass the last pyramid entry is both the A image and the B it is
                // matched against.
                if (i == steps.Count - 1)
                {
                    // The first field starts with random matches.
                    ann = new Nnf(currentImage.Image,
                        current.Image,
                        currentImage.Mask,
                        current.Mask,
                        m_patchSize);

                    ann.Initialize();
                }
                else
                {
                    // Finer levels start from the previous field's matches, scaled to the new
                    // sizes, instead of random ones.
                    var next = new Nnf(currentImage.Image,
                        current.Image,
                        currentImage.Mask,
                        current.Mask,
                        m_patchSize);
                    next.Initialize(ann);
                    ann = next;
                }

                currentImage = Upscale(steps, i);
            }

            var outputImage = new IppMemoryBitmap(currentImage.Width, currentImage.Height, image.Format, 0);

            // Channel order {2, 1, 0, 3} with fill value 255 writes the three colour bytes in
            // reverse order and 255 as the fourth channel, following IPP's C3C4R channel swap.
            IPP.SwapChannels_8u_C3C4R((nint)currentImage.Image,
                currentImage.Image.Stride,
                outputImage.Buffer,
                outputImage.Stride,
                currentImage.Image.Bounds,
                new[] { 2, 1, 0, 3 }, 255);
            return outputImage;
        }

        /// <summary>
        /// Same level walk as Process, but with two NNFTest2 fields, one matching each image
        /// against the other, and NextLevel in place of Upscale.
        /// </summary>
        public IppMemoryBitmap Process2(IppMemoryBitmap image, IppMemoryBitmap mask, int radius)
        {
            // The radius argument is overwritten here: patch size and radius are both 7, so
            // m_radius is 3.
            m_patchSize = radius = 7;
            m_radius = m_patchSize >> 1;

            var inputImage = new MaskedImageTest((BitmapSource)image, (BitmapSource)mask);

            var steps = CreatePyramidLevels(inputImage, m_patchSize * 2 >> 1);

            var currentImage = steps.Last().CloneImageOnly();

            for (var i = steps.Count - 1; i > 0; i--)
            {
                var current = steps[i];

                if (i == steps.Count - 1)
                {
                    ann5 = new NNFTest2(current, currentImage, radius);
                    ann5.Randomize();

                    ann5Rev = new NNFTest2(currentImage, current, radius);
                    ann5Rev.Randomize();
                }
                else
                {
                    var next = new NNFTest2(current, currentImage, radius);
                    next.Propagate(ann5);
                    ann5 = next;

                    next = new NNFTest2(currentImage, current, radius);
                    next.Propagate(ann5Rev);
                    ann5Rev = next;
                }

                currentImage = NextLevel(steps, i);
            }

            var outputImage = new IppMemoryBitmap(currentImage.Width, currentImage.Height, image.Format, 0);

            IPP.SwapChannels_8u_C3C4R((nint)currentImage.Image,
                currentImage.Image.Stride,
                outputImage.Buffer,
                outputImage.Stride,
                currentImage.Image.Bounds,
                new[] { 2, 1, 0, 3 }, 255);
            return outputImage;
        }

        /// <summary>
        /// Returns true if any byte in the (2·radius+1)-square window centred on (x, y) is nonzero.
        /// Only one byte per pixel is read, so pixels must be a single-channel mask. Radius 3
        /// checks a 7×7 window.
        /// </summary>
        private unsafe bool NeedsInpaint(IppImage pixels, int x, int y, int radius)
        {
            for (var dy = -radius; dy <= radius; dy++)
            {
                var ptr = (byte*)pixels.FastGetBuffer(x - radius, y + dy);
                for (var dx = -radius; dx <= radius; dx++)
                {
                    if ((*ptr++) != 0)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Averages the bin indices of a 256-bin histogram over the bins whose running count lies
        /// between min and max. Example: 10 counts each in bins 0, 100 and 200 with min 15 and max
        /// 25. Bin 0 brings the count to 10, below min. Bin 100 brings it to 20 and adds 1000. Bin
        /// 200 brings it to 30 and adds 2000. At bin 201 the count exceeds 25 and the loop stops,
        /// giving 3000 / 20 = 150.
        /// </summary>
        private static byte Threshold(double[] a, double min, double max)
        {
            double black = 0, total = 0, wbpcount = 0;
            for (var i = 0; i < 256; i++)
            {
                // The cut-off is tested before a bin is added, so the bin that carries the running
                // count past max is still included.
                if (black > max) break;
                black += (double)a[i];
                if (black >= min)
                {
                    wbpcount += (double)i * (double)a[i];
                    total += a[i];
                }
            }
            // The byte cast truncates the weighted mean rather than rounding it.
            var k = wbpcount / total;
            return (byte)k;
        }

        /// <summary>
        /// Divides each accumulated colour sum by its weight, rounds to the nearest byte, writes it
        /// into target and clears that pixel's mask. Pixels with zero weight keep their colour and
        /// mask. inFw holds four floats per pixel; target holds three image bytes and one mask byte
        /// per pixel. Example: sums (300, 150, 30) with weight 2 give bytes 150, 75, 15.
        /// </summary>
        private unsafe void NnfToImage(MaskedImageTest target, IppImage inFw)
        {
            for (var y = 0; y < target.Height; y++)
            {
                var ptr = (float*)inFw.GetBuffer(0, y);
                var _img = (byte*)target.Image.GetBuffer(0, y);
                var _mask = (byte*)target.Mask.GetBuffer(0, y);
                for (var x = 0; x < target.Width; x++)
                {
                    if (*(ptr + 3) > 0)
                    {
                        *_img = (byte)((*ptr) / (*(ptr + 3)) + 0.5f);
                        *(_img + 1) = (byte)((*(ptr + 1)) / (*(ptr + 3)) + 0.5f);
                        *(_img + 2) = (byte)((*(ptr + 2)) / (*(ptr + 3)) + 0.5f);
                        *_mask = 0;
                    }
                    ptr += 4; _img += 3; _mask++;
                }
            }
        }

        /// <summary>
        /// Counterpart for accumulators filled by SumInfinite, which hold one chosen sample rather
        /// than a sum, so the colour floats are truncated into bytes without dividing.
        /// </summary>
        private unsafe void NnfToImageNoWeightning(MaskedImageTest target, IppImage inFw)
        {
            for (var y = 0; y < target.Height; y++)
            {
                var ptr = (float*)inFw.GetBuffer(0, y);
                var _img = (byte*)target.Image.GetBuffer(0, y);
                var _mask = (byte*)target.Mask.GetBuffer(0, y);
                for (var x = 0; x < target.Width; x++)
                {
                    if (*(ptr + 3) > 0)
                    {
                        *_img = (byte)(*ptr);
                        *(_img + 1) = (byte)(*(ptr + 1));
                        *(_img + 2) = (byte)(*(ptr + 2));
                        *_mask = 0;
                    }
                    ptr += 4; _img += 3; _mask++;
                }
            }
        }

        /// <summary>
        /// For each input pixel, takes its patch match and weight, then calls Sum for every offset
        /// in the (2·m_radius+1)-square patch. In forward mode it reads target at the matched
        /// position in Output space and accumulates into inFw at the input-space position; reverse
        /// mode swaps the two roles and the bounds checked against them. With upsampling, target
        /// and inFw are at twice the field's resolution, and each pair becomes four matching
        /// sub-pixels of a 2×2 block.
        /// </summary>
        private void Vote(NNFTest2 ann, bool reverse, IppImage inFw, MaskedImageTest target, bool upsampling)
        {
            var radius = m_radius;

            var hIn = ann.Input.Height;
            var wIn = ann.Input.Width;
            var hOut = ann.Output.Height;
            var wOut = ann.Output.Width;

            for (var yIn = 0; yIn < hIn; yIn++)
            {
                for (var xIn = 0; xIn < wIn; xIn++)
                {
                    var patch = ann.GetPatch(xIn, yIn);
                    var xOrigin = patch.X;
                    var yOrigin = patch.Y;
                    // Patch distance is scaled to an index out of 65536 of MaxDiff; the long
                    // multiplication keeps D × 65536 from overflowing int. D equal to half of
                    // MaxDiff reads Similarity[32768].
                    var w = (float)NNFTest2.Similarity[patch.D * 65536L / ann.MaxDiff];
                    for (var dyIn = -radius; dyIn <= radius; dyIn++)
                        for (var dxIn = -radius; dxIn <= radius; dxIn++)
                        {
                            int xOut, yOut;

                            if (reverse)
                            {
                                xOut = xIn + dxIn;
                                yOut = yIn + dyIn;
                                xOrigin = patch.X + dxIn;
                                yOrigin = patch.Y + dyIn;
                            }
                            else
                            {
                                xOut = patch.X + dxIn;
                                yOut = patch.Y + dyIn;
                                xOrigin = xIn + dxIn;
                                yOrigin = yIn + dyIn;
                            }

                            // An offset is skipped entirely if either position falls outside its
                            // image, so border patches contribute fewer samples.
                            if (xOut < 0 || xOut >= (reverse ? wIn : wOut) ||
                                yOut < 0 || yOut >= (reverse ? hIn : hOut) ||
                                xOrigin < 0 || xOrigin >= (reverse ? wOut : wIn) ||
                                yOrigin < 0 || yOrigin >= (reverse ? hOut : hIn))
                                continue;

                            if (upsampling)
                            {
                                Sum(target, xOut * 2, yOut * 2, inFw, xOrigin * 2, yOrigin * 2, w);
                                Sum(target, xOut * 2 + 1, yOut * 2, inFw, xOrigin * 2 + 1, yOrigin * 2, w);
                                Sum(target, xOut * 2, yOut * 2 + 1, inFw, xOrigin * 2, yOrigin * 2 + 1, w);
                                Sum(target, xOut * 2 + 1, yOut * 2 + 1, inFw, xOrigin * 2 + 1, yOrigin * 2 + 1, w);
                            }
                            else
                            {
                                Sum(target, xOut, yOut, inFw, xOrigin, yOrigin, w);
                            }
                        }
                }
            }
        }

        /// <summary>
        /// Same traversal as Vote but through SumInfinite, so each accumulator pixel ends up
        /// holding the single sample with the highest weight instead of a weighted sum.
        /// </summary>
        private void VoteNoWeightning(NNFTest2 ann, bool reverse, IppImage inFw, MaskedImageTest target, bool upsampling)
        {
            var radius = m_radius;

            var hIn = ann.Input.Height;
            var wIn = ann.Input.Width;
            var hOut = ann.Output.Height;
            var wOut = ann.Output.Width;

            for (var yIn = 0; yIn < hIn; yIn++)
            {
                for (var xIn = 0; xIn < wIn; xIn++)
                {
                    var patch = ann.GetPatch(xIn, yIn);
                    var xOrigin = patch.X;
                    var yOrigin = patch.Y;
                    var w = (float)NNFTest2.Similarity[patch.D * 65536L / ann.MaxDiff];
                    for (var dyIn = -radius; dyIn <= radius; dyIn++)
                        for (var dxIn = -radius; dxIn <= radius; dxIn++)
                        {
                            int xOut, yOut;

                            if (reverse)
                            {
                                xOut = xIn + dxIn;
                                yOut = yIn + dyIn;
                                xOrigin = patch.X + dxIn;
                                yOrigin = patch.Y + dyIn;
                            }
                            else
                            {
                                xOut = patch.X + dxIn;
                                yOut = patch.Y + dyIn;
                                xOrigin = xIn + dxIn;
                                yOrigin = yIn + dyIn;
                            }

                            if (xOut < 0 || xOut >= (reverse ? wIn : wOut) ||
                                yOut < 0 || yOut >= (reverse ? hIn : hOut) ||
                                xOrigin < 0 || xOrigin >= (reverse ? wOut : wIn) ||
                                yOrigin < 0 || yOrigin >= (reverse ? hOut : hIn))
                                continue;

                            if (upsampling)
                            {
                                SumInfinite(target, xOut * 2, yOut * 2, inFw, xOrigin * 2, yOrigin * 2, w);
                                SumInfinite(target, xOut * 2 + 1, yOut * 2, inFw, xOrigin * 2 + 1, yOrigin * 2, w);
                                SumInfinite(target, xOut * 2, yOut * 2 + 1, inFw, xOrigin * 2, yOrigin * 2 + 1, w);
                                SumInfinite(target, xOut * 2 + 1, yOut * 2 + 1, inFw, xOrigin * 2 + 1, yOrigin * 2 + 1, w);
                            }
                            else
                            {
                                SumInfinite(target, xOut, yOut, inFw, xOrigin, yOrigin, w);
                            }
                        }
                }
            }
        }

        /// <summary>
        /// Adds w times the target pixel's three colour bytes to the first three floats at (x2, y2)
        /// in input, and adds w to the fourth, which NnfToImage divides by. Pixels whose target
        /// mask byte is nonzero contribute nothing.
        /// </summary>
        private unsafe void Sum(MaskedImageTest output, int x, int y, IppImage input, int x2, int y2, float w)
        {
            var mask = (byte*)output.Mask.FastGetBuffer(x, y);
            if (*mask != 0) return;
            var ptr4 = (float*)input.FastGetBuffer(x2, y2);
            var ptr = (byte*)output.Image.FastGetBuffer(x, y);
            *ptr4 += w * (*ptr); ptr4++;
            *ptr4 += w * (*(ptr + 1)); ptr4++;
            *ptr4 += w * (*(ptr + 2)); ptr4++;
            *ptr4 += w; ptr4++;
        }

        private unsafe void SumInfinite(MaskedImageTest output, int x, int y, IppImage input, int x2, int y2, float w)
        {
            var mask = (byte*)output.Mask.FastGetBuffer(x, y);
            if (*mask != 0) return;
            var ptr4 = (float*)input.FastGetBuffer(x2, y2);
            var ptr = (byte*)output.Image.FastGetBuffer(x, y);
            // A sample replaces the stored one only if its weight is strictly larger, so on ties
            // the first sample wins; when the stored weight is 0, a zero-weight sample is never
            // written.
            var update = w > *(ptr4 + 3);
            if (update)
            {
                (*ptr4) = (*ptr); ptr4++;
                (*ptr4) = (*(ptr + 1)); ptr4++;
                (*ptr4) = (*(ptr + 2)); ptr4++;
                (*ptr4) = w;
            }
        }
    }
}
