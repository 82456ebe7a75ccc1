/*
 * Turns a filled field back into pixels by voting. Each masked pixel collects the colors that the
 * matches of overlapping patches place on it, weights them by how well those patches matched, and
 * combines them. When nextLevel is given, the field counts as half the size of nextLevel and votes
 * are read from nextLevel at doubled coordinates; without it, votes come from SourceImage at the
 * field's own scale. ReconstructMeanShift weights votes with an adaptive Gaussian and picks a
 * dominant color with MeanShift, while ReconstructMean takes a weighted average with a fixed
 * Gaussian.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Telranix.SolneVo.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;

public partial class ReferenceNearestNeighborField
{
    /// <summary>
    /// Averages the histogram bins reached once the running total passes sum_threshold, stopping
    /// after the total exceeds sum_max; the bin that crosses sum_max is still included.
    /// </summary>
    private static byte TrimmedMean(float[] histogram, float sum_threshold, float sum_max)
    {
        float cumulative = 0f;
        float weightedSum = 0f;
        float count = 0f;
        for (int i = 0; i < 256 && cumulative <= sum_max; i++)
        {
            cumulative += histogram[i];
            if (cumulative >= sum_threshold)
            {
                weightedSum += (float)i * histogram[i];
                count += histogram[i];
            }
        }
        return (byte)(weightedSum / count + 0.5f);
    }

    /// <summary>
    /// For each channel, averages the bins in the 40%–60% band of the total weight sum_threshold,
    /// which gives a value near the weighted median. With a total of 10, bins are taken from where
    /// the running sum reaches 4 until just after it passes 6; below a total of 1 nothing is
    /// written.
    /// </summary>
    private unsafe static void TrimmedMeanRgb(byte* dst, float[][] histo, float sum_threshold)
    {
        if (sum_threshold < 1f)
        {
            return;
        }
        float lower = 0.4f * sum_threshold;
        float upper = 0.6f * sum_threshold;
        for (int i = 0; i < 3; i++)
        {
            float cumulative = 0f;
            float weightedSum = 0f;
            float count = 0f;
            float[] channel = histo[i];
            for (int j = 0; j < 256 && cumulative <= upper; j++)
            {
                cumulative += channel[j];
                if (cumulative >= lower)
                {
                    weightedSum += (float)j * channel[j];
                    count += channel[j];
                }
            }
            dst[i] = (byte)(weightedSum / count + 0.5f);
        }
    }

    public unsafe IppImage ReconstructMeanShift(IppImage nextLevel, IppImage nextLevelMask)
    {
        // Maps patch distances to 0..1 relative to MaxPatchDistance.
        float distanceScale = 1f / (float)(double)MaxPatchDistance;
        if (nextLevel != null)
        {
            // The window spans two patches because each coarse field position covers a 2×2 block
            // of nextLevel pixels.
            int windowSize = PatchSize * 2;
            IppImage upscaled = new IppImage(nextLevel.Width, nextLevel.Height, nextLevel.Format, default(Int32Thickness), nextLevel.IsRGB, "1");
            // A cubic upscale of SourceImage gives the value kept by masked pixels that collect no
            // votes.
            IPP.Resize_8u((nint)SourceImage, SourceImage.Size, SourceImage.Stride, (nint)upscaled, upscaled.Size, upscaled.Stride, new Int32Point(0, 0), upscaled.Size, 3, IppiInterpolationType.IppiInterpolationCubic, 1f / 3f, 1f / 3f, 3, IppiBorderType.IppBorderRepl);
            int rangeX = upscaled.Width - windowSize + 1;
            int rangeY = upscaled.Height - windowSize + 1;
            for (int i = 0; i < upscaled.Height; i++)
            {
                byte* dst = (byte*)upscaled[i];
                byte* next = (byte*)nextLevel[i];
                byte* nextMask = (byte*)nextLevelMask[i];
                for (int j = 0; j < upscaled.Width; j++, nextMask++, dst += 3, next += 3)
                {
                    // Pixels outside nextLevelMask are copied unchanged from nextLevel.
                    if (*nextMask == 0)
                    {
                        *dst = *next;
                        dst[1] = next[1];
                        dst[2] = next[2];
                        continue;
                    }
                    List<byte> list_r = new List<byte>(windowSize * windowSize);
                    List<byte> list_g = new List<byte>(windowSize * windowSize);
                    List<byte> list_b = new List<byte>(windowSize * windowSize);
                    List<float> weights = new List<float>(windowSize * windowSize);
                    // Looks at fine anchor positions up to windowSize above and to the left of
                    // this pixel; each anchor maps to the coarse field position (px/2, py/2).
                    for (int k = -windowSize; k < 0; k++)
                    {
                        for (int l = -windowSize; l < 0; l++)
                        {
                            int px = j + l;
                            int py = i + k;
                            if (py < 0 || px < 0 || px >= rangeX || py >= rangeY)
                            {
                                continue;
                            }
                            Patch patch = GetPatch(px / 2, py / 2);
                            // The vote comes from the doubled coarse match plus the anchor's
                            // parity, moved by the pixel's offset from the anchor. For example,
                            // OffsetX 20, px = 7 and l = -3 give 40 + 1 + 3 = 44.
                            int sx = patch.OffsetX * 2 + px % 2 - l;
                            int sy = patch.OffsetY * 2 + py % 2 - k;
                            // Votes are taken only from unmasked pixels of nextLevel, so the
                            // filled content comes from known image areas.
                            if (sx < nextLevel.Width && sy < nextLevel.Height && *(byte*)(void*)nextLevelMask[sx, sy] == 0)
                            {
                                float distance = (float)(double)patch.Distance * distanceScale;
                                byte* color = (byte*)nextLevel[sx, sy];
                                list_r.Add(*color);
                                list_g.Add(color[1]);
                                list_b.Add(color[2]);
                                weights.Add(distance);
                            }
                        }
                    }
                    if (weights.Count > 0)
                    {
                        List<float> sorted = new List<float>(weights);
                        sorted.Sort();
                        // The 75th-percentile distance q sets the Gaussian width, weight = exp(-d
                        // / (2q)), and all weights are then divided by the largest so the best
                        // vote has weight 1. For q = 0.1, d = 0 gives 1 and d = 0.1 gives about
                        // 0.61.
                        int quantileIndex = weights.Count * 3 / 4;
                        float quantile = sorted[quantileIndex];
                        if (quantile != 0f)
                        {
                            quantile = -1f / (2f * quantile);
                            float maxWeight = 0f;
                            for (int m = 0; m < weights.Count; m++)
                            {
                                weights[m] = (float)Math.Exp(weights[m] * quantile);
                                maxWeight = Math.Max(maxWeight, weights[m]);
                            }
                            float normalize = 1f / maxWeight;
                            for (int n = 0; n < weights.Count; n++)
                            {
                                weights[n] *= normalize;
                            }
                            MeanShift(dst, list_r, list_g, list_b, weights, 50);
                            continue;
                        }
                        // If q is 0, more than three quarters of the votes are exact matches, so
                        // only exact matches keep weight 1 and the others get 0.
                        for (int n2 = 0; n2 < weights.Count; n2++)
                        {
                            weights[n2] = ((!(weights[n2] == 0f)) ? 0f : 1f);
                        }
                        MeanShift(dst, list_r, list_g, list_b, weights, 50);
                    }
                }
            }
            return upscaled;
        }
        // Same-level path: the clone keeps unmasked pixels, and masked ones are rebuilt from
        // SourceImage using the field directly.
        int size = PatchSize;
        IppImage reconstructed = SourceImage.Clone(true);
        int lastX = reconstructed.Width - size + 1;
        int lastY = reconstructed.Height - size + 1;
        for (int row = 0; row < reconstructed.Height; row++)
        {
            byte* dstRow = (byte*)reconstructed[row];
            byte* maskRow = (byte*)mask[row];
            for (int col = 0; col < reconstructed.Width; col++, maskRow++, dstRow += 3)
            {
                if (*maskRow == 0)
                {
                    continue;
                }
                List<byte> reds = new List<byte>(size * size);
                List<byte> greens = new List<byte>(size * size);
                List<byte> blues = new List<byte>(size * size);
                List<float> patchWeights = new List<float>(size * size);
                // Each field anchor up to size positions above and to the left contributes the
                // pixel at the same relative place in its matched patch; lastX and lastY keep the
                // anchors inside the field's valid region.
                for (int offY = -size; offY < 0; offY++)
                {
                    for (int offX = -size; offX < 0; offX++)
                    {
                        int nx = col + offX;
                        int ny = row + offY;
                        if (ny < 0 || nx < 0 || nx >= lastX || ny >= lastY)
                        {
                            continue;
                        }
                        Patch match = GetPatch(nx, ny);
                        int srcX = match.OffsetX - offX;
                        int srcY = match.OffsetY - offY;
                        float matchDistance = (float)(double)match.Distance * distanceScale;
                        byte* srcColor = (byte*)SourceImage[srcX, srcY];
                        reds.Add(*srcColor);
                        greens.Add(srcColor[1]);
                        blues.Add(srcColor[2]);
                        patchWeights.Add(matchDistance);
                    }
                }
                // With no votes the pixel keeps its cloned value.
                if (patchWeights.Count <= 0)
                {
                    continue;
                }
                List<float> sortedWeights = new List<float>(patchWeights);
                sortedWeights.Sort();
                int thresholdIndex = patchWeights.Count * 3 / 4;
                float threshold = sortedWeights[thresholdIndex];
                // Uses the same adaptive weighting as the upscaling path.
                if (threshold != 0f)
                {
                    threshold = -1f / (2f * threshold);
                    float peak = 0f;
                    for (int wi = 0; wi < patchWeights.Count; wi++)
                    {
                        patchWeights[wi] = (float)Math.Exp(patchWeights[wi] * threshold);
                        peak = Math.Max(peak, patchWeights[wi]);
                    }
                    float norm = 1f / peak;
                    for (int wj = 0; wj < patchWeights.Count; wj++)
                    {
                        patchWeights[wj] *= norm;
                    }
                    MeanShift(dstRow, reds, greens, blues, patchWeights, 50);
                    continue;
                }
                for (int wk = 0; wk < patchWeights.Count; wk++)
                {
                    patchWeights[wk] = ((!(patchWeights[wk] == 0f)) ? 0f : 1f);
                }
                MeanShift(dstRow, reds, greens, blues, patchWeights, 50);
            }
        }
        return reconstructed;
    }

    /// <summary>
    /// Takes a weighted average with a fixed Gaussian, weight = exp(-d² / (2·0.3²)), where d is the
    /// distance divided by PatchSize² · 255² · 3. d = 0 gives 1 and d = 0.3 gives about 0.61.
    /// </summary>
    public unsafe IppImage ReconstructMean(IppImage nextLevel, IppImage nextLevelMask)
    {
        double falloff = 0.3;
        falloff = (-1.0) / (2.0 * falloff * falloff);
        float distanceScale = 1f / (float)((long)PatchSize * (long)PatchSize * 255L * 255L * 3L);
        if (nextLevel != null)
        {
            int windowSize = PatchSize * 2;
            // Starting from nextLevel keeps its unmasked pixels as they are.
            IppImage result = nextLevel.Clone(true);
            int rangeX = result.Width - windowSize + 1;
            int rangeY = result.Height - windowSize + 1;
            for (int i = 0; i < result.Height; i++)
            {
                byte* dst = (byte*)result[i];
                byte* nextMask = (byte*)nextLevelMask[i];
                for (int j = 0; j < result.Width; j++, nextMask++, dst += 3)
                {
                    if (*nextMask == 0)
                    {
                        continue;
                    }
                    float sumR = 0f;
                    float sumG = 0f;
                    float sumB = 0f;
                    float weightSum = 0f;
                    for (int k = -windowSize; k < 0; k++)
                    {
                        for (int l = -windowSize; l < 0; l++)
                        {
                            int px = j + l;
                            int py = i + k;
                            if (py < 0 || px < 0 || px >= rangeX || py >= rangeY)
                            {
                                continue;
                            }
                            Patch patch = GetPatch(px / 2, py / 2);
                            // Maps the vote as ReconstructMeanShift does: the doubled coarse match
                            // plus parity, shifted by the pixel's offset.
                            int sx = patch.OffsetX * 2 + px % 2 - l;
                            int sy = patch.OffsetY * 2 + py % 2 - k;
                            if (sx < nextLevel.Width && sy < nextLevel.Height && *(byte*)(void*)nextLevelMask[sx, sy] == 0)
                            {
                                float distance = (float)(double)patch.Distance * distanceScale;
                                float weight = (float)Math.Exp(distance * distance * falloff);
                                byte* color = (byte*)nextLevel[sx, sy];
                                sumR += (float)(int)(*color) * weight;
                                sumG += (float)(int)color[1] * weight;
                                sumB += (float)(int)color[2] * weight;
                                weightSum += weight;
                            }
                        }
                    }
                    // With no votes every sum is 0 and norm is 1, so the pixel becomes 0 in each
                    // channel.
                    double norm = ((!(weightSum > 0f)) ? 1f : (1f / weightSum));
                    *dst = (byte)((double)sumR * norm + 0.5);
                    dst[1] = (byte)((double)sumG * norm + 0.5);
                    dst[2] = (byte)((double)sumB * norm + 0.5);
                }
            }
            return result;
        }
        int size = PatchSize;
        // The same-level path votes from SourceImage and mirrors ReconstructMeanShift without
        // MeanShift.
        IppImage reconstructed = SourceImage.Clone(true);
        int lastX = reconstructed.Width - size + 1;
        int lastY = reconstructed.Height - size + 1;
        for (int row = 0; row < reconstructed.Height; row++)
        {
            byte* dstRow = (byte*)reconstructed[row];
            byte* maskRow = (byte*)mask[row];
            for (int col = 0; col < reconstructed.Width; col++, maskRow++, dstRow += 3)
            {
                if (*maskRow == 0)
                {
                    continue;
                }
                float red = 0f;
                float green = 0f;
                float blue = 0f;
                float total = 0f;
                for (int offY = -size; offY < 0; offY++)
                {
                    for (int offX = -size; offX < 0; offX++)
                    {
                        int nx = col + offX;
                        int ny = row + offY;
                        if (ny < 0 || nx < 0 || nx >= lastX || ny >= lastY)
                        {
                            continue;
                        }
                        Patch match = GetPatch(nx, ny);
                        int srcX = match.OffsetX - offX;
                        int srcY = match.OffsetY - offY;
                        float matchDistance = (float)(double)match.Distance * distanceScale;
                        float matchWeight = (float)Math.Exp(matchDistance * matchDistance * falloff);
                        byte* srcColor = (byte*)SourceImage[srcX, srcY];
                        red += (float)(int)(*srcColor) * matchWeight;
                        green += (float)(int)srcColor[1] * matchWeight;
                        blue += (float)(int)srcColor[2] * matchWeight;
                        total += matchWeight;
                    }
                }
                double factor = ((!(total > 0f)) ? 1f : (1f / total));
                *dstRow = (byte)((double)red * factor + 0.5);
                dstRow[1] = (byte)((double)green * factor + 0.5);
                dstRow[2] = (byte)((double)blue * factor + 0.5);
            }
        }
        return reconstructed;
    }
}
