/*
 * Adds the patch-scoring and voting helpers of the nearest-neighbour field. PatchDistance compares
 * 3×3 patches centred on two points and scales the squared RGB difference to 0–65536, the index
 * range of the similarity table that the static constructor builds once. AccumulatePixel and
 * AccumulateRows add weighted colours and weights into a 4-float accumulator, and
 * NormalizeAccumulator divides the sums by the weight to write back 8-bit pixels.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Telranix.SolneVo.Imaging;

public partial class NNFTest
{
    static NNFTest()
    {
        similarityTable = CreateSimilarityTable();
    }

    /// <summary>
    /// Passes the current best as the cutoff so dist can stop early; a tie keeps the previous
    /// candidate.
    /// </summary>
    internal void ImproveGuess(int x, int y, ref int bestX, ref int bestY, ref int bestDistance, int candidateX, int candidateY)
    {
        int distance = dist(x, y, candidateX, candidateY, bestDistance);
        if (distance < bestDistance)
        {
            bestDistance = distance;
            bestX = candidateX;
            bestY = candidateY;
        }
    }

    /// <summary>
    /// Entries fall smoothly from near 1 to near 0 as the index grows, crossing 0.5 where index /
    /// 65537 is 0.1, at about index 6554.
    /// </summary>
    private static double[] CreateSimilarityTable()
    {
        double[] table = new double[65537];
        for (int index = table.Length - 1; index > -1; index--)
        {
            table[index] = 0.5 - 0.5 * Math.Tanh(34.5337738932428 * ((double)index / (double)table.Length - 0.1));
        }

        return table;
    }

    /// <summary>
    /// Sums the histogram bins whose running total has reached lower, stops once the total exceeds
    /// upper, and returns the mean bin index truncated to a byte. Example: weight 0.5 at bins 10
    /// and 20, with lower 0.25 and upper 1, gives 15.
    /// </summary>
    private static byte TrimmedMean(double[] histogram, double lower, double upper)
    {
        double cumulative = 0.0;
        double weightedSum = 0.0;
        double count = 0.0;
        for (int i = 0; i < 256 && cumulative <= upper; i++)
        {
            cumulative += histogram[i];
            if (!(cumulative < lower))
            {
                weightedSum += (double)i * histogram[i];
                count += histogram[i];
            }
        }

        return (byte)(weightedSum / count);
    }

    /// <summary>
    /// Patches are centred on the points, unlike in dist. A row outside either image adds
    /// LineSSDMax, and a pixel outside either image or masked in Output adds SSDMax.
    /// </summary>
    private unsafe int PatchDistance(PatchPoint source, PatchPoint target)
    {
        long sum = 0L;
        int sourceY = source.Y - halfPatch;
        int targetY = target.Y - halfPatch;
        int sourceLeft = source.X - halfPatch;
        int targetLeft = target.X - halfPatch;
        int row = 0;
        while (row < 3)
        {
            if (sourceY < 0 || targetY < 0 || sourceY >= Input.Height || targetY >= Output.Height)
            {
                sum += 585225L;
            }
            else
            {
                int sourceX = sourceLeft;
                int targetX = targetLeft;
                byte* src = (byte*)Input.Image.FastGetBuffer(sourceX, sourceY);
                byte* dst = (byte*)Output.Image.FastGetBuffer(targetX, targetY);
                for (int i = 0; i < 3; i++)
                {
                    if (sourceX < 0 || targetX < 0 || sourceX >= Input.Width || targetX >= Output.Width || Output.GetMask(targetX, targetY))
                    {
                        sum += 195075L;
                    }
                    else
                    {
                        int dr = *src - *dst;
                        int dg = src[1] - dst[1];
                        int db = src[2] - dst[2];
                        sum += (long)(dr * dr + dg * dg + db * db);
                    }

                    sourceX++;
                    targetX++;
                    src += 3;
                    dst += 3;
                }
            }

            row++;
            sourceY++;
            targetY++;
        }

        // Scales the raw sum so that PatchSSDMax maps to 65536; a raw sum of 585225 gives 21845.
        return (int)(65536L * sum / 1755675L);
    }

    /// <summary>
    /// Stops as soon as the raw sum passes cutoff and returns cutoff unscaled, while a full scan
    /// returns the scaled value; the cutoff is compared with the raw sum.
    /// </summary>
    private unsafe int PatchDistance(PatchPoint source, PatchPoint target, long cutoff)
    {
        long sum = 0L;
        int sourceY = source.Y - halfPatch;
        int targetY = target.Y - halfPatch;
        int sourceLeft = source.X - halfPatch;
        int targetLeft = target.X - halfPatch;
        for (int i = 0; i < 3; i++, sourceY++, targetY++)
        {
            if (sourceY < 0 || targetY < 0 || sourceY >= Input.Height || targetY >= Output.Height)
            {
                sum += 585225L;
                if (sum <= cutoff)
                {
                    continue;
                }

                return (int)cutoff;
            }

            int sourceX = sourceLeft;
            int targetX = targetLeft;
            byte* src = (byte*)Input.Image.FastGetBuffer(sourceX, sourceY);
            byte* dst = (byte*)Output.Image.FastGetBuffer(targetX, targetY);
            for (int j = 0; j < 3; j++, sourceX++, targetX++, src += 3, dst += 3)
            {
                if (sourceX < 0 || targetX < 0 || sourceX >= Input.Width || targetX >= Output.Width || Output.GetMask(targetX, targetY))
                {
                    sum += 195075L;
                    if (sum <= cutoff)
                    {
                        continue;
                    }

                    return (int)cutoff;
                }

                int dr = *src - *dst;
                int dg = src[1] - dst[1];
                int db = src[2] - dst[2];
                sum += (long)(dr * dr + dg * dg + db * db);
            }
        }

        return (int)(65536L * sum / 1755675L);
    }

    /// <summary>
    /// Skips source pixels whose mask byte is above 127; otherwise adds each weighted channel to
    /// the first three floats and the weight to the fourth.
    /// </summary>
    private unsafe void AccumulatePixel(IppImage mask, IppImage image, int x, int y, IppImage accumulator, int accumulatorX, int accumulatorY, float weight)
    {
        if (*(byte*)mask.GetBuffer(x, y) > 127)
        {
            return;
        }

        float* target = (float*)accumulator.GetBuffer(accumulatorX, accumulatorY);
        byte* pixel = (byte*)image.GetBuffer(x, y);
        *target += weight * *pixel;
        target[1] += weight * pixel[1];
        target[2] += weight * pixel[2];
        target[3] += weight;
    }

    private unsafe void AccumulateRows(byte* image, int imageStride, float* accumulator, int accumulatorStride, byte* mask, int maskStride, float weight, int width, int height)
    {
        // The stride is in bytes, so dividing by 4 gives the row length in floats.
        int accumulatorPitch = accumulatorStride / 4;
        for (int y = 0; y < height; y++)
        {
            byte* pixel = image + y * imageStride;
            float* target = accumulator + y * accumulatorPitch;
            byte* maskPixel = mask + y * maskStride;
            for (int x = 0; x < width; x++)
            {
                // Any nonzero mask byte skips the pixel, which skips more pixels than the
                // above-127 test in AccumulatePixel; both pointers still advance so they stay
                // aligned.
                if (*maskPixel++ != 0)
                {
                    pixel += 3;
                    target += 4;
                    continue;
                }

                *target++ += *pixel++ * weight;
                *target++ += *pixel++ * weight;
                *target++ += *pixel++ * weight;
                *target++ += weight;
            }
        }
    }

    private unsafe void NormalizeAccumulator(float* accumulator, int accumulatorStride, byte* image, int imageStride, Int32Size size)
    {
        int accumulatorPitch = accumulatorStride / 4;
        for (int y = 0; y < size.Height; y++)
        {
            float* source = accumulator + y * accumulatorPitch;
            byte* pixel = image + y * imageStride;
            for (int x = 0; x < size.Width; x++)
            {
                // A zero weight leaves the sums unscaled. Example: sums 300, 150, 60 with weight 2
                // give 150, 75, 30, rounded by adding 0.5.
                float scale = ((source[3] != 0f) ? (1f / source[3]) : 1f);
                int red = (int)(*source++ * scale + 0.5f);
                int green = (int)(*source++ * scale + 0.5f);
                int blue = (int)(*source++ * scale + 0.5f);
                *pixel++ = (byte)red;
                *pixel++ = (byte)green;
                *pixel++ = (byte)blue;
                // Skips the weight float to reach the next pixel.
                source++;
            }
        }
    }
}
