/*
 * Holds a nearest-neighbor field for patch-based erasing: for each patch position in SourceImage,
 * src_m stores a Patch with the offset of its best-matching source patch and their distance. The
 * constructor derives the penalty maxima, dilates the mask into hole_mask and allocates src_m.
 * Randomize (or Init, InitVec, InitVec2) then fills the field, Upscale2 carries a coarse field
 * over to a finer image, and Minimize and the Reconstruct methods refine it and read it back. With
 * trimPatch set, patches are anchored at their top-left corner and only positions where the whole
 * patch fits are used. Otherwise patches are centered, and the parts that fall outside the image
 * or on masked pixels are charged fixed penalties.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Telranix.SolneVo.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;

public partial class ReferenceNearestNeighborField : INearestNeighborField
{
    /// <summary>
    /// Chooses between the two patch layouts. It is set in the constructor and read by most
    /// methods, so a field keeps one layout for its whole life.
    /// </summary>
    private bool trimPatch = true;
    internal IppImage SourceImage;
    private IppImage mask;
    /// <summary>
    /// Dilated mask from ComputeIssuesMap: nonzero where a patch anchored at that position would
    /// overlap a masked pixel, so such positions are refused as sources.
    /// </summary>
    private IppImage hole_mask;
    /// <summary>
    /// The field itself, the same size as SourceImage; each element is read and written as a Patch
    /// through GetNN, GetPatch and SetPatch.
    /// </summary>
    private IppImage src_m;
    private static readonly float[] cookTorranceCoef;
    /// <summary>
    /// Set to 1024 / MaxPatchDistance, so a distance equal to MaxPatchDistance maps to table index
    /// 1024.
    /// </summary>
    private readonly float ctScaleFactor;
    private Random rand = new Random();
    /// <summary>
    /// Per-channel weights for squared differences in SafeDistance and MeanShift. The first and
    /// third swap for non-RGB input, and in both cases the three sum to 10.
    /// </summary>
    private int weight0 = 3;
    private int weight1 = 6;
    private int weight2 = 1;

    private int PatchRadius { get; }

    private int PatchSize { get; }

    /// <summary>
    /// Largest weighted difference of one pixel, 255² × 10 = 650250; it is also the penalty added
    /// for a pixel that is outside the image or masked.
    /// </summary>
    private uint MaxPixelDistance { get; }

    private uint MaxRowDistance { get; }

    /// <summary>
    /// Equals PatchSize² × MaxPixelDistance, for example 31,862,250 for radius 3 (PatchSize 7); it
    /// is used to normalize distances.
    /// </summary>
    private uint MaxPatchDistance { get; }

    static ReferenceNearestNeighborField()
    {
        // Entry i holds exp(-t²/(2·0.3²)) with t = i/1024, so t = 0 gives 1, t = 0.3 gives about
        // 0.607 and t = 1 gives about 0.0039.
        cookTorranceCoef = new float[1024 + 1 + 1];
        double factor = 0.3;
        factor = (-1.0) / (2.0 * factor * factor);
        for (int i = 0; i <= 1024; i++)
        {
            double t = (double)i / 1024.0;
            cookTorranceCoef[i] = (float)Math.Exp(t * t * factor);
        }
        // The extra slot copies the last one so that interpolation at index 1024 can still read
        // index + 1.
        cookTorranceCoef[1025] = cookTorranceCoef[1024];
    }

    public float GetSimilarity(uint d)
    {
        // Interpolates linearly between two table entries. d is expected in 0..MaxPatchDistance so
        // the index stays in 0..1024; for d = MaxPatchDistance / 2, scaled is 512.0 and the result
        // is about 0.25.
        float scaled = (float)d * ctScaleFactor;
        int index = (int)scaled;
        scaled -= (float)index;
        return cookTorranceCoef[index] + (cookTorranceCoef[index + 1] - cookTorranceCoef[index]) * scaled;
    }

    /// <summary>
    /// With trimPatch the box shrinks by patch_w - 1, so it covers only the top-left positions
    /// whose patch lies fully inside the image; for example, a width of 100 with patch_w 7 gives
    /// 94. amask is not read.
    /// </summary>
    public Int32Rect GetBox(IppImage image, IppImage amask, int patch_w)
    {
        Int32Rect box = image.Bounds;
        if (trimPatch)
        {
            box.Width -= patch_w - 1;
            box.Height -= patch_w - 1;
        }
        return box;
    }

    /// <summary>
    /// One multiply-with-carry step on a 32-bit state: the low 16 bits times 18000, plus the high
    /// 16 bits. Init uses it to draw successive coordinates from a single seed.
    /// </summary>
    public uint RANDI(uint u)
    {
        return 18000u * (u & 65535u) + (u >> 16);
    }

    /// <summary>
    /// Gives every box position a pseudo-random source offset without measuring it; the distance
    /// uint.MaxValue marks the entry as unmeasured.
    /// </summary>
    public void Init()
    {
        uint width = (uint)SourceImage.Width;
        uint height = (uint)SourceImage.Height;
        uint rangeX = trimPatch ? width - (uint)PatchSize + 1u : width;
        uint rangeY = trimPatch ? height - (uint)PatchSize + 1u : height;
        Int32Rect box = GetBox(SourceImage, null, PatchSize);
        uint seed = (uint)rand.Next();
        for (int i = 0; i < box.Height; i++)
        {
            for (int j = 0; j < box.Width; j++)
            {
                // Each coordinate is the current seed modulo its range, and the seed advances
                // after each one, so x and y come from consecutive states.
                uint sourceX = seed % rangeX;
                seed = RANDI(seed);
                uint sourceY = seed % rangeY;
                seed = RANDI(seed);
                SetPatch(box.X + j, box.Y + i, (int)sourceX, (int)sourceY, uint.MaxValue);
            }
        }
    }

    /// <summary>
    /// Gives every box position a source drawn uniformly among non-hole positions and stores its
    /// measured distance, so the field starts out consistent.
    /// </summary>
    public void InitVec()
    {
        int width = SourceImage.Width;
        int height = SourceImage.Height;
        int rangeX = (trimPatch ? (width - PatchSize + 1) : width);
        int rangeY = (trimPatch ? (height - PatchSize + 1) : height);
        Int32Rect box = GetBox(SourceImage, null, PatchSize);
        // Candidates are packed as (y << 16) | x, which holds only coordinates below 65536; the
        // ushort offsets in Patch have the same limit.
        List<uint> list = new List<uint>(rangeX * rangeY);
        for (uint y = 0u; y < rangeY; y++)
        {
            for (uint x = 0u; x < rangeX; x++)
            {
                if (!IsHole((int)x, (int)y))
                {
                    uint item = (y << 16) | x;
                    list.Add(item);
                }
            }
        }
        for (int i = 0; i < box.Height; i++)
        {
            for (int j = 0; j < box.Width; j++)
            {
                // If every position is a hole, the list is empty and the modulo throws
                // DivideByZeroException.
                int index = rand.Next() % list.Count;
                int sourceY = (int)(list[index] >> 16);
                int sourceX = (int)(list[index] & 0xFFFF);
                uint d = SafeDistance(j, i, sourceX, sourceY);
                SetPatch(box.X + j, box.Y + i, sourceX, sourceY, d);
            }
        }
    }

    /// <summary>
    /// Repairs an existing field. Offsets that point into a hole are replaced by a random non-hole
    /// source; the others are kept, and their distance is recomputed against the current image.
    /// </summary>
    public void InitVec2()
    {
        int width = SourceImage.Width;
        int height = SourceImage.Height;
        int rangeX = (trimPatch ? (width - PatchSize + 1) : width);
        int rangeY = (trimPatch ? (height - PatchSize + 1) : height);
        Int32Rect box = GetBox(SourceImage, null, PatchSize);
        List<uint> list = new List<uint>(rangeX * rangeY);
        for (uint y = 0u; y < rangeY; y++)
        {
            for (uint x = 0u; x < rangeX; x++)
            {
                if (!IsHole((int)x, (int)y))
                {
                    uint item = (y << 16) | x;
                    list.Add(item);
                }
            }
        }
        for (int i = 0; i < box.Height; i++)
        {
            for (int j = 0; j < box.Width; j++)
            {
                Patch patch = GetPatch(j, i);
                if (IsHole(patch.OffsetX, patch.OffsetY))
                {
                    int index = rand.Next() % list.Count;
                    int sourceY = (int)(list[index] >> 16);
                    int sourceX = (int)(list[index] & 0xFFFF);
                    uint d = SafeDistance(j, i, sourceX, sourceY);
                    SetPatch(box.X + j, box.Y + i, sourceX, sourceY, d);
                }
                else
                {
                    uint d2 = SafeDistance(j, i, patch.OffsetX, patch.OffsetY);
                    SetPatch(j, i, patch.OffsetX, patch.OffsetY, d2);
                }
            }
        }
    }

    /// <summary>
    /// Weighted sum of squared channel differences between the patch at (dx, dy) and the one at
    /// (sx, sy). cutoff is checked after each patch row, and once it is reached the method returns
    /// cutoff itself, so callers reject such candidates by comparing with &lt;.
    /// </summary>
    public unsafe uint SafeDistance(int dx, int dy, int sx, int sy, uint cutoff = uint.MaxValue)
    {
        uint sum = 0u;
        // Trimmed patches are anchored at the top-left corner and must lie fully inside the image,
        // because no bounds or mask checks are made here.
        if (trimPatch)
        {
            for (int i = 0; i < PatchSize; i++)
            {
                for (int j = 0; j < PatchSize; j++)
                {
                    byte* source = (byte*)SourceImage[sx + j, sy + i];
                    byte* target = (byte*)SourceImage[dx + j, dy + i];
                    int d0 = *source - *target;
                    int d1 = source[1] - target[1];
                    int d2 = source[2] - target[2];
                    // Example with weights 3, 6 and 1: channel differences of 10, 5 and 2 add 300
                    // + 150 + 4 = 454.
                    sum += (uint)(d0 * d0 * weight0 + d1 * d1 * weight1 + d2 * d2 * weight2);
                }
                if (sum >= cutoff)
                {
                    return cutoff;
                }
            }
            return sum;
        }
        // Centered patches: a row outside the image for either patch costs MaxRowDistance, and an
        // outside column or a masked source pixel costs MaxPixelDistance. Each penalized pixel
        // therefore scores like the worst possible pixel.
        for (int k = -PatchRadius; k <= PatchRadius; k++)
        {
            if (IsValidRow(dy + k) && IsValidRow(sy + k))
            {
                for (int l = -PatchRadius; l <= PatchRadius; l++)
                {
                    if (IsValidColumn(dx + l) && IsValidColumn(sx + l))
                    {
                        if (!IsMasked(sx + l, sy + k))
                        {
                            byte* sourcePixel = (byte*)SourceImage[sx + l, sy + k];
                            byte* targetPixel = (byte*)SourceImage[dx + l, dy + k];
                            int diff0 = *sourcePixel - *targetPixel;
                            int diff1 = sourcePixel[1] - targetPixel[1];
                            int diff2 = sourcePixel[2] - targetPixel[2];
                            sum += (uint)(diff0 * diff0 * weight0 + diff1 * diff1 * weight1 + diff2 * diff2 * weight2);
                        }
                        else
                        {
                            sum += MaxPixelDistance;
                        }
                    }
                    else
                    {
                        sum += MaxPixelDistance;
                    }
                }
            }
            else
            {
                sum += MaxRowDistance;
            }
            if (sum >= cutoff)
            {
                return cutoff;
            }
        }
        return sum;
    }

    /// <summary>
    /// Dilates the mask by the patch footprint, treating everything outside the border as zero,
    /// which turns it into a map of anchor positions whose patch would touch a masked pixel.
    /// </summary>
    private IppImage ComputeIssuesMap(IppImage maskImage)
    {
        IppImage holeMask = new IppImage(maskImage.Width, maskImage.Height, maskImage.Format, default(Int32Thickness), true, "1");
        Int32Size size;
        byte[,] kernel;
        if (trimPatch)
        {
            // For trimmed patches the kernel is 2·PatchSize - 1 wide, with ones only in the
            // quadrant from its center onward. The footprint therefore matches a patch anchored at
            // its top-left corner instead of a centered one.
            size = new Int32Size(2 * PatchSize - 1, 2 * PatchSize - 1);
            kernel = new byte[size.Width, size.Height];
            for (int i = 0; i < PatchSize; i++)
            {
                for (int j = 0; j < PatchSize; j++)
                {
                    kernel[PatchSize + j - 1, PatchSize + i - 1] = 1;
                }
            }
            IPP.DilateBorder_8u_C1R((nint)maskImage, maskImage.Stride, (nint)holeMask, holeMask.Stride, maskImage.Bounds, kernel, size, IppiBorderType.IppBorderConst, 0);
            return holeMask;
        }
        // Centered patches use a full PatchSize square.
        size = new Int32Size(PatchSize, PatchSize);
        kernel = new byte[size.Width, size.Height];
        for (int k = 0; k < PatchSize; k++)
        {
            for (int l = 0; l < PatchSize; l++)
            {
                kernel[l, k] = 1;
            }
        }
        IPP.DilateBorder_8u_C1R((nint)maskImage, maskImage.Stride, (nint)holeMask, holeMask.Stride, maskImage.Bounds, kernel, size, IppiBorderType.IppBorderConst, 0);
        return holeMask;
    }

    /// <summary>
    /// Throws ArgumentException when src and mask differ in size. The order of assignments matters:
    /// trimPatch and PatchSize must be set before ComputeIssuesMap reads them, and MaxPatchDistance
    /// must be set before ctScaleFactor.
    /// </summary>
    public ReferenceNearestNeighborField(IppImage src, IppImage mask, int radius, bool trim_patch)
    {
        trimPatch = trim_patch;
        if (src.Width != mask.Width || src.Height != mask.Height)
        {
            throw new ArgumentException("Size of src and mask differs!");
        }
        if (!src.IsRGB)
        {
            weight0 = 1;
            weight2 = 3;
        }
        PatchRadius = radius;
        PatchSize = radius * 2 + 1;
        MaxPixelDistance = (uint)(255 * 255 * (weight0 + weight1 + weight2));
        // The products are formed in long and then stored as uint; 650250 × PatchSize² fits only
        // while PatchSize is at most 81.
        MaxRowDistance = (uint)((long)MaxPixelDistance * (long)PatchSize);
        MaxPatchDistance = (uint)((long)MaxRowDistance * (long)PatchSize);
        SourceImage = src;
        this.mask = mask;
        hole_mask = ComputeIssuesMap(mask);
        // The field has the full image size even when trimmed; in that case only the GetBox region
        // is filled.
        src_m = new IppImage(SourceImage.Width, SourceImage.Height, IppFormat.IPP_32F_C1, default(Int32Thickness), true, "1");
        ctScaleFactor = 1024f / (float)MaxPatchDistance;
    }

    /// <summary>
    /// Writes to output the dominant color among weighted samples. It starts from the weighted
    /// mean, then runs five stages whose squared bandwidth is (scale × max_iters)², with scale 3,
    /// 1.5, 0.75, 0.375 and 0.1875. With max_iters 50 that gives 150², 75², 37.5², 18.75² and
    /// 9.375².
    /// </summary>
    private unsafe void MeanShift(byte* output, List<byte> list_r, List<byte> list_g, List<byte> list_b, List<float> list_weights, int max_iters)
    {
        float meanR = 0f;
        float meanG = 0f;
        float meanB = 0f;
        float weightSum = 0f;
        float diffG;
        float diffB;
        for (int i = 0; i < list_weights.Count; i++)
        {
            meanR += (float)(int)list_r[i] * list_weights[i];
            meanG += (float)(int)list_g[i] * list_weights[i];
            meanB += (float)(int)list_b[i] * list_weights[i];
            weightSum += list_weights[i];
        }
        meanR /= weightSum;
        meanG /= weightSum;
        meanB /= weightSum;
        for (int j = 0; j < 5; j++)
        {
            float scale = 3f / (float)(1 << j);
            float bandwidth = scale * (float)max_iters * (scale * (float)max_iters);
            int iteration = 0;
            // Each stage moves the mean to the weighted mean of the samples inside the bandwidth,
            // using the distance weights per channel. A stage stops when no sample is inside, when
            // the weighted squared shift drops below 10, or after 11 updates; the next stage
            // starts from where it stopped.
            while (true)
            {
                float sumR = 0f;
                float sumG = 0f;
                float sumB = 0f;
                int count = 0;
                weightSum = 0f;
                for (int k = 0; k < list_weights.Count; k++)
                {
                    float diffR = (float)(int)list_r[k] - meanR;
                    diffG = (float)(int)list_g[k] - meanG;
                    diffB = (float)(int)list_b[k] - meanB;
                    if (diffR * diffR * weight0 + diffG * diffG * weight1 + diffB * diffB * weight2 < bandwidth)
                    {
                        sumR += (float)(int)list_r[k] * list_weights[k];
                        sumG += (float)(int)list_g[k] * list_weights[k];
                        sumB += (float)(int)list_b[k] * list_weights[k];
                        weightSum += list_weights[k];
                        count++;
                    }
                }
                if (count == 0)
                {
                    break;
                }
                sumR /= weightSum;
                sumG /= weightSum;
                sumB /= weightSum;
                float shiftR = sumR - meanR;
                diffG = sumG - meanG;
                diffB = sumB - meanB;
                if (shiftR * shiftR * weight0 + diffG * diffG * weight1 + diffB * diffB * weight2 < 10f)
                {
                    break;
                }
                meanR = sumR;
                meanG = sumG;
                meanB = sumB;
                if (++iteration > 10)
                {
                    break;
                }
            }
        }
        *output = (byte)(meanR + 0.5);
        output[1] = (byte)(meanG + 0.5);
        output[2] = (byte)(meanB + 0.5);
    }

    /// <summary>
    /// Builds a field for the finer src and mask and seeds it with Randomize. It then offers each
    /// fine position the doubled match of its coarse counterpart, keeping that match only when it
    /// is not a hole and lowers the distance.
    /// </summary>
    public unsafe ReferenceNearestNeighborField Upscale2(IppImage src, IppImage mask, int radius)
    {
        ReferenceNearestNeighborField upscaled = new ReferenceNearestNeighborField(src, mask, radius, trimPatch);
        upscaled.Randomize();
        int rangeX = trimPatch ? src_m.Width - PatchSize + 1 : src_m.Width;
        int rangeY = trimPatch ? src_m.Height - PatchSize + 1 : src_m.Height;
        int upRangeX = trimPatch ? upscaled.src_m.Width - PatchSize + 1 : upscaled.src_m.Width;
        int upRangeY = trimPatch ? upscaled.src_m.Height - PatchSize + 1 : upscaled.src_m.Height;
        int offset = trimPatch ? radius : 0;
        for (int i = 0; i < upRangeY; i++)
        {
            for (int j = 0; j < upRangeX; j++)
            {
                Patch* target = upscaled.GetNN(j, i);
                // Coordinates pass through patch centers: with trimPatch, offset = radius turns a
                // top-left anchor into a center before halving or doubling. Example for radius 3:
                // fine j = 10 has center 13, coarse center 6 and coarse anchor 3; a coarse match
                // at 20 has center 23, doubled to 46, giving fine anchor 43.
                int centerX = j + offset;
                int centerY = i + offset;
                int halfCenterX = centerX / 2;
                int halfCenterY = centerY / 2;
                int lowX = halfCenterX - offset;
                int lowY = halfCenterY - offset;
                // Clamping keeps the lookup inside the coarse field, and the clamp shift is added
                // back to the match so the relative displacement is preserved.
                int clampedX = Math.Max(0, Math.Min(lowX, rangeX - 1));
                int clampedY = Math.Max(0, Math.Min(lowY, rangeY - 1));
                int shiftX = lowX - clampedX;
                int shiftY = lowY - clampedY;
                Patch* source = GetNN(clampedX, clampedY);
                int matchX = source->OffsetX + shiftX;
                int matchY = source->OffsetY + shiftY;
                int matchCenterX = matchX + offset;
                int matchCenterY = matchY + offset;
                int upCenterX = matchCenterX * 2;
                int upCenterY = matchCenterY * 2;
                int upX = upCenterX - offset;
                int upY = upCenterY - offset;
                // The doubled match may overrun the fine range, so it is clamped to a valid
                // position.
                int candidateX = Math.Max(0, Math.Min(upX, upRangeX - 1));
                int candidateY = Math.Max(0, Math.Min(upY, upRangeY - 1));
                if (!upscaled.IsHole(candidateX, candidateY))
                {
                    // The new distance is compared with the value Randomize stored; on a tie the
                    // random match stays.
                    uint distance = upscaled.Distance(j, i, candidateX, candidateY);
                    if (distance < target->Distance)
                    {
                        target->OffsetX = (ushort)candidateX;
                        target->OffsetY = (ushort)candidateY;
                        target->Distance = distance;
                    }
                }
            }
        }
        return upscaled;
    }

    public int Width => src_m.Width;

    public int Height => src_m.Height;

    /// <summary>
    /// Returns a pointer to the first Patch of row y.
    /// </summary>
    public unsafe Patch* GetNNLine(int y)
    {
        if (trimPatch)
        {
            return (Patch*)(void*)src_m[0, y];
        }
        return (Patch*)(void*)src_m[y];
    }

    /// <summary>
    /// Returns a pointer into src_m, so writes through it change the field in place, as Upscale2
    /// does.
    /// </summary>
    public unsafe Patch* GetNN(int x, int y)
    {
        return (Patch*)(void*)src_m[x, y];
    }

    /// <summary>
    /// Returns a copy; changes to it take effect only after SetPatch.
    /// </summary>
    public unsafe Patch GetPatch(int x, int y)
    {
        return *(Patch*)src_m[x, y];
    }

    public unsafe void SetPatch(int x, int y, Patch p)
    {
        if (trimPatch)
        {
            *(Patch*)src_m[x, y] = p;
        }
        else
        {
            *(Patch*)src_m[x, y] = p;
        }
    }

    /// <summary>
    /// Offsets are cast to ushort, so they must lie in 0..65535.
    /// </summary>
    public void SetPatch(int x, int y, int xs, int ys, uint d)
    {
        Patch p = new Patch
        {
            OffsetX = (ushort)xs,
            OffsetY = (ushort)ys,
            Distance = d
        };
        SetPatch(x, y, p);
    }

    /// <summary>
    /// Sums distances normalized by MaxPatchDistance, so a field of exact matches gives 0. An empty
    /// rect means the whole field; otherwise only the rect's width and height are used, counted
    /// from (0, 0).
    /// </summary>
    public double TotalDistance(Int32Rect sourceRect = default(Int32Rect))
    {
        if (sourceRect.Width <= 0 || sourceRect.Height <= 0)
        {
            sourceRect = src_m.Bounds;
        }
        double total = 0.0;
        double scale = 1.0 / (double)MaxPatchDistance;
        for (int i = 0; i < sourceRect.Height; i++)
        {
            for (int j = 0; j < sourceRect.Width; j++)
            {
                double distance = (double)GetPatch(j, i).Distance * scale;
                total += distance;
            }
        }
        return total;
    }

    /// <summary>
    /// Average of GetSimilarity over the same region as TotalDistance; it is near 1 when most
    /// matches are close.
    /// </summary>
    public float TotalSimilarity(Int32Rect sourceRect = default(Int32Rect))
    {
        if (sourceRect.Width <= 0 || sourceRect.Height <= 0)
        {
            sourceRect = src_m.Bounds;
        }
        float total = 0f;
        for (int i = 0; i < sourceRect.Height; i++)
        {
            for (int j = 0; j < sourceRect.Width; j++)
            {
                total += GetSimilarity(GetPatch(j, i).Distance);
            }
        }
        return total / (float)(sourceRect.Width * sourceRect.Height);
    }

    /// <summary>
    /// With trimPatch this calls InitVec. Otherwise each position draws random sources over the
    /// whole image until Distance falls below MaxPatchDistance. That accepts only a source whose
    /// patch has at least one compared pixel that is neither outside nor masked.
    /// </summary>
    public void Randomize()
    {
        if (trimPatch)
        {
            InitVec();
            return;
        }
        for (int i = 0; i < Height; i++)
        {
            for (int j = 0; j < Width; j++)
            {
                bool found = false;
                while (!found)
                {
                    int sourceX = rand.Next() % Width;
                    int sourceY = rand.Next() % Height;
                    uint distance = Distance(j, i, sourceX, sourceY);
                    SetPatch(j, i, sourceX, sourceY, distance);
                    found = distance < MaxPatchDistance;
                }
            }
        }
    }

    private bool IsInside(int x, int y)
    {
        if (x >= 0 && y >= 0 && x < SourceImage.Width)
        {
            return y < SourceImage.Height;
        }
        return false;
    }

    /// <summary>
    /// Reads hole_mask, the dilated mask, so it answers for a whole patch anchored at (x, y);
    /// IsMasked reads the undilated mask for a single pixel.
    /// </summary>
    private unsafe bool IsHole(int x, int y)
    {
        return *(byte*)(void*)hole_mask[x, y] > 0;
    }

    private unsafe bool IsMasked(int x, int y)
    {
        return *(byte*)(void*)mask[x, y] > 0;
    }

    private bool IsValidRow(int y)
    {
        if (y >= 0)
        {
            return y < SourceImage.Height;
        }
        return false;
    }

    private bool IsValidColumn(int x)
    {
        if (x >= 0)
        {
            return x < SourceImage.Width;
        }
        return false;
    }

    /// <summary>
    /// With trimPatch this calls SafeDistance. The centered branch charges the same penalties but
    /// sums unweighted squared differences, so one compared pixel adds at most 3 × 255² = 195075.
    /// </summary>
    public unsafe uint Distance(int dx, int dy, int sx, int sy, uint cutoff = uint.MaxValue)
    {
        if (trimPatch)
        {
            return SafeDistance(dx, dy, sx, sy, cutoff);
        }
        uint sum = 0u;
        for (int i = -PatchRadius; i <= PatchRadius; i++)
        {
            if (IsValidRow(dy + i) && IsValidRow(sy + i))
            {
                for (int j = -PatchRadius; j <= PatchRadius; j++)
                {
                    if (IsValidColumn(dx + j) && IsValidColumn(sx + j) && !IsMasked(sx + j, sy + i))
                    {
                        byte* source = (byte*)SourceImage[sx + j, sy + i];
                        byte* target = (byte*)SourceImage[dx + j, dy + i];
                        int diff0 = *source - *target;
                        int diff1 = source[1] - target[1];
                        int diff2 = source[2] - target[2];
                        sum += (uint)(diff0 * diff0 + diff1 * diff1 + diff2 * diff2);
                    }
                    else
                    {
                        sum += MaxPixelDistance;
                    }
                }
            }
            else
            {
                sum += MaxRowDistance;
            }
            if (sum >= cutoff)
            {
                return cutoff;
            }
        }
        return sum;
    }
}
