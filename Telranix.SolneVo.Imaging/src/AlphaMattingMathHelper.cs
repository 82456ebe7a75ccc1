using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Telranix.SolneVo.Imaging;

public static unsafe class AlphaMattingMathHelper
{
    private static uint _seedW = 2282506733;
    private static uint _seedZ = 1591164231;

    /// <summary>
    /// Advances both seeds and combines their low halves into one 32-bit value; this shares static
    /// state and so is not meant for concurrent callers.
    /// </summary>
    public static uint Rand()
    {
        // G. Marsaglia's MWC with a period of 2^63
        _seedZ = 36969 * (_seedZ & 65535) + (_seedZ >> 16);
        _seedW = 18000 * (_seedW & 65535) + (_seedW >> 16);
        return (_seedZ << 16) + (_seedW & 65535);
    }

    /// <summary>
    /// Single multiply-with-carry step on a caller-held seed; the result is also the next seed.
    /// </summary>
    public static uint Rand(uint seed) => 18000 * (seed & 65535) + (seed >> 16);

    public static int Rand(int maxValue, ref uint seed)
    {
        seed = 18000 * (seed & 65535) + (seed >> 16);
        // A maxValue of zero divides by zero.
        return (int)(seed % (uint)maxValue);
    }

    public static int Rand(int minValue, int maxValue, ref uint seed)
    {
        seed = 18000 * (seed & 65535) + (seed >> 16);
        // The result is in [minValue, maxValue); minValue equal to maxValue divides by zero.
        return minValue + (int)(seed % (uint)((maxValue - minValue)));
    }

    /// <summary>
    /// Packs x into the low 11 bits and y above them, so x values of 2048 or more overlap y bits
    /// before mixing with the seed.
    /// </summary>
    public static uint PixelSeed(int x, int y, uint seed)
    {
        return (uint)(x | (y << 11)) ^ seed;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int PointDistanceSq(Int32Point p, Int32Point q)
    {
        var dx = p.X - q.X;
        var dy = p.Y - q.Y;
        return (dx * dx) + (dy * dy);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float PointDistance(Int32Point p, Int32Point q) => (float)Math.Sqrt(PointDistanceSq(p, q));

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float RelativePointDistance(Int32Point p, Int32Point q, float invDist) => PointDistance(p, q) * invDist;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int ColorDistSq(byte* F, byte* B)
    {
        var r = F[2] - B[2];
        var g = F[1] - B[1];
        var b = F[0] - B[0];
        return (r * r) + (g * g) + (b * b);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float ColorDist(byte* F, byte* B)
    {
        return MathF.Sqrt(ColorDistSq(F, B));
    }

    /// <summary>
    /// Mean squared colour difference between pixel p and its neighbourhood of up to (2·radius+1)²
    /// pixels, clipped at the image edges; p is counted too, adding zero.
    /// </summary>
    public static float Sigma2(byte* pImg, Int32Size imgSize, int imgStep, Int32Point p, int radius = 2)
    {
        // Assumes 3 bytes per pixel.
        byte* pI1 = pImg + ((p.Y * imgStep) + (p.X * 3));
        int kMinX = Math.Max(0, p.X - radius);
        int kMaxX = Math.Min(p.X + radius, imgSize.Width - 1);
        int kMinY = Math.Max(0, p.Y - radius);
        int kMaxY = Math.Min(p.Y + radius, imgSize.Height - 1);

        int sum = 0, count = 0;

        // O(NM) but only accesses adjacent & contiguous values
        for (int kY = kMinY; kY <= kMaxY; kY++)
        {
            byte* pI2 = pImg + ((kY * imgStep) + (kMinX * 3));
            for (int kX = kMinX; kX <= kMaxX; kX++)
            {
                int r = pI1[2] - pI2[2];
                int g = pI1[1] - pI2[1];
                int b = pI1[0] - pI2[0];

                sum += (r * r) + (g * g) + (b * b);
                count++;
                pI2 += 3;
            }
        }
        return (float)sum / count;
    }

    /// <summary>
    /// Uses the known color pixels to approximately derive the alpha value of an unknown pixel,
    /// assuming the RGB channels can be expressed as a linear combination.
    /// </summary>
    /// <param name="I">Unknown pixel</param>
    /// <param name="B">Known background pixel</param>
    /// <param name="F">Known foreground pixel</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float CalcAlpha(byte* I, byte* F, byte* B)
    {
        var r = F[2] - B[2];
        var g = F[1] - B[1];
        var b = F[0] - B[0];
        int lengthSquared = r * r + g * g + b * b;
        // Identical foreground and background give no direction to project onto, so the midpoint
        // is used.
        if (lengthSquared == 0) return 0.5f;

        var rI = I[2] - B[2];
        var gI = I[1] - B[1];
        var bI = I[0] - B[0];
        // Projection of I−B onto F−B; for example F−B=(100,0,0) and I−B=(50,0,0) gives 0.5.
        var alpha = (rI * r + gI * g + bI * b) / (float)lengthSquared;

        // number has to lie within range
        return MathF.Min(1, MathF.Max(0, alpha));
    }

    /// <summary>
    /// Computes the magnitude of the difference between the unknown and foreground+background (interpolated) colors.
    /// </summary>
    /// <param name="I">Unknown pixel</param>
    /// <param name="F">Known foreground pixel</param>
    /// <param name="B">Known background pixel</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float ColorCostSq(byte* I, byte* F, byte* B, out float alpha)
    {
        // Notations: I = a F + (1 - a) B
        // Solving with least squared error:
        // min {E(a, F, B)} = min {Σ(I - (a F + (1 - a) B))²}
        // dE/dF = 2Σ(I - (a F + (1 - a) B))·(-a) = 0                Equation (1)
        // dE/dB = 2Σ(I - (a F + (1 - a) B))·(-(1 - a)) = 0          Equation (2)
        // dE/da = 2Σ(I - (a F + (1 - a) B))·(F - B) = 0             Equation (3)
        // To solve this system, we combine Equation (1) and (2) ending with:
        //      Σ(I - (a F + (1 - a) B)) = 0                        Equation (4)
        // By combining Equation (3) and (4), we get:
        //      a = (a·I·(F - B)) / ((F - B)·(F - B))
        // Since the colors are three-component vectors,
        // the RGB and scalar product expand to:
        //      a = (rI·(rF - rB) + gI·(gF - gB) + bI·(bF - bB))
        //        / ((rF - rB)·(rF - rB) + (gF - gB)·(gF - gB) + (bF - bB)·(bF - bB))

        var rF = *F - *B;
        // Channels are taken in stored order here; the squared sums do not depend on the order, so
        // the result matches the per-channel naming either way.
        var gF = F[1] - B[1];
        var bF = F[2] - B[2];
        int lengthSquared = rF * rF + gF * gF + bF * bF;
        if (lengthSquared == 0)
        {
            alpha = 0.5f;
            // Degenerate case returns the squared distance to the background, like the normal
            // path.
            return AlphaMattingMathHelper.ColorDistSq(I, B);
        }
        float rI = *I - B[0];
        float gI = I[1] - B[1];
        float bI = I[2] - B[2];

        alpha = (rI * rF + gI * gF + bI * bF) / (float)lengthSquared;
        alpha = MathF.Min(1, MathF.Max(0, alpha));
        // What is left after removing the part explained by the clamped alpha is the fitting
        // error.
        rI -= rF * alpha;
        gI -= gF * alpha;
        bI -= bF * alpha;
        return rI * rI + gI * gI + bI * bI;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float ColorCost(byte* I, byte* F, byte* B, out float alpha) => MathF.Sqrt(ColorCostSq(I, F, B, out alpha));

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float Lerp(byte F, byte B, float s) => (float)F + ((B - F) * s);
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float Lerp(float F, float B, float s) => F + ((B - F) * s);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float ColorCostSq(byte* I, byte* F, byte* B, float alpha)
    {
        // Notations: I = a F + (1 - a) B
        // This simply applies the lerp from background to foreground by the current normalized alpha factor,
        // and computes the difference with the unknown color.
        var r = *I - AlphaMattingMathHelper.Lerp(*B, *F, alpha);
        var g = I[1] - AlphaMattingMathHelper.Lerp(B[1], F[1], alpha);
        var b = I[2] - AlphaMattingMathHelper.Lerp(B[2], F[2], alpha);
        return (r * r) + (g * g) + (b * b);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float ColorCost(byte* I, byte* F, byte* B, float alpha) => MathF.Sqrt(ColorCostSq(I, F, B, alpha));

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float Confidence(byte* I, byte* F, byte* B, float alpha) => (float)Math.Exp(-0.039215688f * ColorCost(I, F, B, alpha));
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float Confidence(byte* I, byte* F, byte* B) => (float)Math.Exp(-0.039215688f * ColorCost(I, F, B, out _));

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float ChromaticDistortionSqNoDiv(byte* I, byte* F, byte* B) => ColorCostSq(I, F, B, out _);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float ChromaticDistortionSq(byte* I, byte* F, byte* B) => ColorCostSq(I, F, B, out _) * 1.53787e-05f;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float ChromaticDistortion(byte* I, byte* F, byte* B) => ColorCost(I, F, B, out _) * 0.003921569f;

    #region Trimap handling

    public static unsafe void ExpandKnown(byte* pImg, Int32Size imgSize, int imgStep, int imgChannels, byte* pTri, int triStep)
    {
    }

    // bounds are relative to the trimap origin
    public static unsafe Int32Rect GetUnknownBounds(IntPtr pTrimap, int triStep, Int32Rect roiRect, out int unknownCount)
    {
        // scan T & keep track of min_raw (&max), col min (&max) from unknown;
        // from (min, min) to (max, max) count unknown values
        byte* triData = (byte*)pTrimap;
        triData += (roiRect.Y * triStep) + roiRect.X;

        int minCol = int.MaxValue;
        int minRow = int.MaxValue;
        int maxCol = int.MinValue;
        int maxRow = int.MinValue;
        int numUnknown = 0;
        for (int row = 0; row < roiRect.Height; row++)
        {
            // The count is taken before each row so a change afterwards marks the row as holding
            // an unknown pixel.
            unknownCount = numUnknown;
            for (int col = 0; col < roiRect.Width; col++)
            {
                if (triData[col] == (byte)ImageTrimapColorEncoding.Unknown)
                {
                    minCol = minCol < col ? minCol : col;
                    maxCol = maxCol > col ? maxCol : col;
                    numUnknown++;
                }
            }
            if (unknownCount != numUnknown)
            {
                minRow = minRow < row ? minRow : row;
                maxRow = maxRow > row ? maxRow : row;
            }
            triData += triStep;
        }
        unknownCount = numUnknown;
        if (numUnknown == 0) return Int32Rect.Empty;
        return new Int32Rect(
            roiRect.X + minCol,
            roiRect.Y + minRow,
            maxCol - minCol + 1,
            maxRow - minRow + 1);
    }

    /// <summary>
    /// unknownCount must match the number of unknown pixels in the ROI, or indexing goes out of
    /// range; points come out in row-major order.
    /// </summary>
    public static unsafe Int32Point[] GetUnknown(IntPtr pTrimap, int triStep, Int32Rect roiRect, int unknownCount)
    {
        // read sequentially & collect pixel indices
        byte* triData = (byte*)pTrimap;

        int roiMaxX = roiRect.X + roiRect.Width;
        int roiMaxY = roiRect.Y + roiRect.Height;
        var unknown = new Int32Point[unknownCount];
        int unknownIndex = 0;
        triData += roiRect.Y * triStep;
        for (int row = roiRect.Y; row < roiMaxY; row++)
        {
            for (int col = roiRect.X; col < roiMaxX; col++)
            {
                if (triData[col] == (byte)ImageTrimapColorEncoding.Unknown)
                {
                    unknown[unknownIndex++] = new Int32Point(col, row);
                }
            }
            triData += triStep;
        }

        // return index-sorted array of all the unknown vectors
        return unknown;
    }

    // collects the known pixels bordering the unknown region, foreground and background separately
    public static unsafe void GetKnownBoundaries(IntPtr pTrimap, Int32Size triSize, int triStep,
        Int32Rect unknownBounds, out Int32Point[] foregroundBoundary, out Int32Point[] backgroundBoundary)
    {
        byte* triData = (byte*)pTrimap;

        var fVioList = new List<Int32Point>();
        var bVioList = new List<Int32Point>();
        // One pixel of margin around the unknown bounds, clamped to the trimap, so known pixels
        // that touch the region from outside are found.
        int minCol = Math.Max(0, unknownBounds.X - 1);
        int minRow = Math.Max(0, unknownBounds.Y - 1);
        int maxCol = Math.Min(unknownBounds.X + unknownBounds.Width + 1, triSize.Width);
        int maxRow = Math.Min(unknownBounds.Y + unknownBounds.Height + 1, triSize.Height);
        var maxColIndex = triSize.Width - 1;
        var maxRowIndex = triSize.Height - 1;

        triData += minRow * triStep;
        // Neighbour pointers may point outside the row or buffer; the column and row checks stop
        // them being read at the trimap edges.
        byte* triDataL = triData - 1;
        byte* triDataR = triData + 1;
        byte* triDataU = triData - triStep;
        byte* triDataD = triData + triStep;
        for (int row = minRow; row < maxRow; row++)
        {
            for (int col = minCol; col < maxCol; col++)
            {
                if (triData[col] == (byte)ImageTrimapColorEncoding.Unknown) continue;
                if (((col > 0 && triDataL[col] == (byte)ImageTrimapColorEncoding.Unknown) ||
                     (col < maxColIndex && triDataR[col] == (byte)ImageTrimapColorEncoding.Unknown) ||
                     (row > 0 && triDataU[col] == (byte)ImageTrimapColorEncoding.Unknown) ||
                     (row < maxRowIndex && triDataD[col] == (byte)ImageTrimapColorEncoding.Unknown)))
                    // pixel known & neighbored by unknown
                    if (triData[col] == (int)ImageTrimapColorEncoding.Foreground)
                        // output foreground/background separately for distance transform
                        fVioList.Add(new Int32Point(col, row));
                    else bVioList.Add(new Int32Point(col, row));
            }
            triData += triStep; triDataU += triStep; triDataD += triStep;
            triDataL += triStep; triDataR += triStep;
        }

        foregroundBoundary = fVioList.ToArray();
        backgroundBoundary = bVioList.ToArray();
    }

    public static unsafe void GetDistance(IppImage trimap, Int32Rect unknownBounds, Int32Point[] unknown,
        out float[] df, out float[] db)
    {
        // added margin to roi to make rect match mask size, one-step positioning
        Int32Thickness clipped = default;
        // A one-pixel margin lets the distance transform see the known pixels around the unknown
        // region.
        var dfImgBounds = Int32RectExtensions.SafeInflate(unknownBounds, 1, trimap.Size, out clipped);
        var dfImgMask = new IppImage(dfImgBounds.Width, dfImgBounds.Height, IppFormat.IPP_32F, default, true);
        CV.DistanceTransform_8u32f_C1R(trimap[dfImgBounds.X, dfImgBounds.Y], trimap.Stride, dfImgMask,
            dfImgMask.Stride, dfImgMask.Size, DistanceTypes.DIST_L2, DistanceTransformMasks.DIST_MASK_PRECISE);
        // Shifted by the bounds origin so that trimap coordinates of unknown points can index the
        // mask directly.
        var dfImgPixels = (float*)dfImgMask[-dfImgBounds.X, -dfImgBounds.Y];
        var dfImgStep = dfImgMask.Stride / sizeof(float);

        db = new float[unknown.Length];
        for (var i = 0; i < unknown.Length; i++)
        {
            var column = unknown[i].X;
            var row = unknown[i].Y;
            // First pass measures distance on the trimap as it is, stored as the background
            // distance.
            db[i] = dfImgPixels[(row * dfImgStep) + column];
        }

        // invert colors 255 - T[col]; computed distance on T' is inverted as well; inner ROI is still unchanged;
        using var triInv = new IppImage(dfImgBounds.Width, dfImgBounds.Height, IppFormat.IPP_8U, default, true);
        // Inverting swaps the roles of zero and non-zero pixels, so the second pass measures
        // distance to the other known label.
        IPP.Not_8u_C1R(trimap[dfImgBounds.X, dfImgBounds.Y], trimap.Stride, triInv, triInv.Stride, triInv.Bounds);
        CV.DistanceTransform_8u32f_C1R(triInv, triInv.Stride, dfImgMask, dfImgMask.Stride, dfImgMask.Size,
            DistanceTypes.DIST_L2, DistanceTransformMasks.DIST_MASK_PRECISE);
        df = new float[unknown.Length];
        for (var i = 0; i < unknown.Length; i++)
        {
            var column = unknown[i].X;
            var row = unknown[i].Y;
            df[i] = dfImgPixels[(row * dfImgStep) + column];
        }

        dfImgMask.Dispose();
    }

    #endregion
}
