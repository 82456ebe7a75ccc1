using System;
using System.Diagnostics;
using System.Windows;
using SolneVo.Imaging;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Sample search of the global sampling matting (He et al. 2011): every unknown pixel keeps the
    /// best foreground/background boundary pair found so far; passes propagate pairs from the
    /// neighbours and try random pairs at shrinking distances.
    /// </summary>
    public partial class MyGlobalMatting
    {
        private int SampleIndex(int x, int y) => (y - roi.Y) * roi.Width + (x - roi.X);

        /// <summary>
        /// One sample per pixel of the unknown bounding box: random boundary pair, inverse distances
        /// to the nearest foreground and background boundary points, no cost yet.
        /// </summary>
        unsafe public void InitSamples()
        {
            Stopwatch sw = Stopwatch.StartNew();
            samples = new Sample[roi.Width * roi.Height];
            uint seed = seedA;
            for (int y = roi.Y; y < roi.Y + roi.Height; y++)
            {
                byte* pTri = (byte*)trimap[roi.X, y];
                for (int x = roi.X; x < roi.X + roi.Width; x++)
                {
                    if (pTri[x - roi.X] != 128)
                        continue;
                    Int32Point p = new Int32Point(x, y);
                    ref Sample s = ref samples[SampleIndex(x, y)];
                    s.fi = AlphaMattingMathHelper.Rand(foreBoundary.Count, ref seed);
                    s.bj = AlphaMattingMathHelper.Rand(backBoundary.Count, ref seed);
                    s.df = 1.0f / Math.Max(Distance(foreBoundary, p), 1.0f);
                    s.db = 1.0f / Math.Max(Distance(backBoundary, p), 1.0f);
                    s.cost = float.MaxValue;
                    s.alpha = 0.0f;
                }
            }
            sw.Stop();
            OnProgress(GlobalMattingProgress.Initialization, 1, 1, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Cost of the pair (fi, bj) for pixel p; keeps it in s when it is lower.
        /// </summary>
        unsafe private void TryPair(ref Sample s, Int32Point p, byte* I, int fi, int bj)
        {
            Int32Point fp = foreBoundary[fi];
            Int32Point bp = backBoundary[bj];
            byte* F = (byte*)source[fp.X, fp.Y];
            byte* B = (byte*)source[bp.X, bp.Y];
            float cost = ColorCostAndAlpha(F, B, I, out float alpha) + DistCost(p, fp, s.df) + DistCost(p, bp, s.db);
            if (cost < s.cost)
            {
                s.fi = fi;
                s.bj = bj;
                s.cost = cost;
                s.alpha = alpha;
            }
        }

        /// <summary>
        /// One pass over [left, right) x [top, bottom): propagation from the 8 neighbours (scan
        /// order reversed on odd passes) then random search. The random numbers come from the pixel
        /// position and the pass seed, so strips can run in parallel.
        /// </summary>
        unsafe private void UpdateMatting(int left, int top, int right, int bottom, int n, uint seed)
        {
            bool reverse = (n & 1) == 1;
            int w2 = Math.Max(foreBoundary.Count, backBoundary.Count);
            int roiRight = roi.X + roi.Width;
            int roiBottom = roi.Y + roi.Height;

            for (int j = 0; j < bottom - top; j++)
            {
                int y = reverse ? bottom - 1 - j : top + j;
                byte* pTri = (byte*)trimap[0, y];
                for (int i = 0; i < right - left; i++)
                {
                    int x = reverse ? right - 1 - i : left + i;
                    if (pTri[x] != 128)
                        continue;

                    Int32Point p = new Int32Point(x, y);
                    byte* I = (byte*)source[x, y];
                    ref Sample s = ref samples[SampleIndex(x, y)];

                    // propagation
                    for (int y2 = Math.Max(y - 1, roi.Y); y2 <= Math.Min(y + 1, roiBottom - 1); y2++)
                    {
                        byte* pTri2 = (byte*)trimap[0, y2];
                        for (int x2 = Math.Max(x - 1, roi.X); x2 <= Math.Min(x + 1, roiRight - 1); x2++)
                        {
                            if (pTri2[x2] != 128 || (x2 == x && y2 == y))
                                continue;
                            Sample s2 = samples[SampleIndex(x2, y2)];
                            TryPair(ref s, p, I, s2.fi, s2.bj);
                        }
                    }

                    // random search around the current pair
                    uint pixelSeed = AlphaMattingMathHelper.PixelSeed(x, y, seed);
                    for (int k = 0; ; k++)
                    {
                        int r = (int)(w2 * Math.Pow(0.5, k));
                        if (r < 1)
                            break;
                        int fi = s.fi + AlphaMattingMathHelper.Rand(-r, r + 1, ref pixelSeed);
                        int bj = s.bj + AlphaMattingMathHelper.Rand(-r, r + 1, ref pixelSeed);
                        if (fi < 0 || fi >= foreBoundary.Count || bj < 0 || bj >= backBoundary.Count)
                            continue;
                        TryPair(ref s, p, I, fi, bj);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the 8-bit matte of sourceRect: known trimap pixels as they are, unknown pixels from
        /// their best sample. Alphas within threshold of 0 or 1 are snapped to 0 or 255. With mode 2
        /// a pixel whose sample never got a cost keeps the trimap value.
        /// </summary>
        unsafe public void CopyPixels(Int32Rect sourceRect, IntPtr buffer, int stride, int mode, float threshold)
        {
            for (int j = 0; j < sourceRect.Height; j++)
            {
                int y = sourceRect.Y + j;
                byte* pTri = (byte*)trimap[0, y];
                byte* pDst = (byte*)buffer + (long)j * stride;
                for (int i = 0; i < sourceRect.Width; i++)
                {
                    int x = sourceRect.X + i;
                    byte t = pTri[x];
                    if (t != 128 || samples == null || !roi.Contains(x, y))
                    {
                        pDst[i] = t;
                        continue;
                    }
                    Sample s = samples[SampleIndex(x, y)];
                    if (mode == 2 && s.cost == float.MaxValue)
                    {
                        pDst[i] = t;
                        continue;
                    }
                    float alpha = s.alpha;
                    if (alpha < threshold)
                        alpha = 0.0f;
                    else if (alpha > 1.0f - threshold)
                        alpha = 1.0f;
                    pDst[i] = (byte)Math.Round(alpha * 255.0f);
                }
            }
        }

        /// <summary>
        /// Like CopyPixels, then smooths the unknown region with the native LocalSmooth over the
        /// samples.
        /// </summary>
        unsafe public void CopyPixelsWithLocalSmooth(Int32Rect sourceRect, IntPtr buffer, int stride)
        {
            using IppImage matte = new IppImage(trimap.Width, trimap.Height, IppFormat.ippFormat_8u_C1, default(Int32Thickness), true, "1");
            CopyPixels(new Int32Rect(0, 0, trimap.Width, trimap.Height), matte.Buffer, matte.Stride, 2, 0.0001f);
            fixed (Sample* pSamples = samples)
            {
                LocalSmooth(source.Buffer, source.Stride, IPP.GetChannelCount(source.Format), trimap.Buffer, trimap.Stride,
                    matte.Buffer, matte.Stride, pSamples, roi.Width * sizeof(Sample), roi);
            }
            for (int j = 0; j < sourceRect.Height; j++)
            {
                Buffer.MemoryCopy((byte*)matte[sourceRect.X, sourceRect.Y + j], (byte*)buffer + (long)j * stride, stride, sourceRect.Width);
            }
        }
    }
}
