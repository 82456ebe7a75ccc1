/*
 * Runs a global matting pass over an image and a single-channel trimap, estimating alpha for each
 * pixel of the band valued 128. Init validates the trimap and stores the band's bounding box in
 * roi. InitBoundaries then collects the known pixels that touch the band into foreground and
 * background point lists. Optionally, AddRandomBackgroundAndForeground and
 * SortBoundariesByIntensity extend and reorder those lists before ComputeMattingAlt runs the
 * iterations. ComputeMattingAlt clips the requested rectangle to roi and splits each iteration
 * into strips run in parallel, and progress events can cancel any stage. The colour helpers
 * project a pixel onto the segment from a background colour to a foreground colour to get alpha
 * and a fit cost.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using SolneVo.Imaging;

namespace Telranix.SolneVo.Imaging
{
    public partial class MyGlobalMatting
    {
        /// <summary>
        /// Sequential layout keeps the field order of two ints followed by four floats, so an array
        /// of these can be handed as a Sample pointer, with a row step, to SamplesToTuples and
        /// LocalSmooth.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Sample
        {
            public int fi;
            public int bj;
            public float df;
            public float db;
            public float cost;
            public float alpha;
        }

        public event GlobalMattingProgressEventHandler Progress;

        private IppImage source;
        readonly private IppImage trimap;

        private int[] hist;
        private uint seedA;
        private uint seedB;

        private Int32Rect roi;
        private List<Int32Point> foreBoundary;
        private List<Int32Point> backBoundary;
        private Sample[] samples;

        public int[] Hist => hist;

        /// <summary>
        /// StdCall imports from the native OpenCV helper library; every image is passed as a base
        /// pointer plus row step in bytes, so buffers must stay in place for the whole call.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SharedExpandKnown(IntPtr pRgb, int rgbStep, IntPtr pTrimap, int trimapStep, Int32Size size);
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall)]
        unsafe public static extern void SharedExpandKnownBand(IntPtr pRgb, int rgbStep, IntPtr pMask, int maskStep, IntPtr pBand, int bandStep, Int32Size size);

        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void SamplesToTuples(IntPtr pImage, int imgStep, int channels, IntPtr pTrimap, int trimapStep, Sample* pSamples, int samplesStep, Int32Rect roiRect, Int32Point* foregroundBoundary, Int32Point* backgroundBoundary);

        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void LocalSmooth(IntPtr pImage, int imgStep, int channels, IntPtr pTrimap, int trimapStep, IntPtr pMatte, int matteStep, Sample* pSamples, int samplesStep, Int32Rect roiRect);


        public MyGlobalMatting(IppImage image, IppImage trimap)
        {
            seedA = 0x95A96ECC;
            seedB = 0x73074B63;

            source = image;
            this.trimap = trimap;
        }


        /// <summary>
        /// Must run before InitBoundaries and ComputeMattingAlt, because both rely on roi; returns
        /// false without touching roi when MaskHelper.IsTrimap rejects the trimap, filling hist
        /// either way through the out argument.
        /// </summary>
        public bool Init()
        {
            if (!MaskHelper.IsTrimap(trimap, out hist))
                return false;
            roi = MaskHelper.GetBBox(trimap, 128);
            return true;
        }

        /// <summary>
        /// Distance to nearest point in set
        /// </summary>
        private float Distance(List<Int32Point> points, Int32Point p)
        {
            // Compares squared integer distances and takes a single square root at the end; an
            // empty list leaves int.MaxValue and so returns about 46341.
            int iMinDist = int.MaxValue;
            for (int i = 0; i < points.Count; i++)
            {
                int dx = (points[i].X - p.X);
                int dy = (points[i].Y - p.Y);
                int iDist = dx * dx + dy * dy;
                iMinDist = Math.Min(iMinDist, iDist);
            }
            return (float)Math.Sqrt((double)iMinDist);
        }

        /// <summary>
        /// Compute alpha value given input image, a color model for background (B) and a color model for foreground (F)
        /// </summary>
        /// <param name="F"></param>
        /// <param name="B"></param>
        /// <param name="I"></param>
        unsafe private float Alpha(byte* F, byte* B, byte* I)
        {
            // Projects I - B onto F - B over the first three channels and clamps the result to
            // 0..1; the tiny start value of denom makes F == B give 0 instead of dividing by zero.
            // For example F=(200,200,200), B=0, I=(100,100,100) gives 60000/120000 = 0.5.
            float num = 0;
            float denom = 0.000001f;
            for (int i = 0; i < 3; i++)
            {
                float f = (float)F[i];
                float b = (float)B[i];
                float c = (float)I[i];
                num += (c - b) * (f - b);
                denom += (f - b) * (f - b);
            }
            return (float)Math.Min(Math.Max(num / denom, 0.0f), 1.0f);
        }

        /// <summary>
        /// Returns true when no handler is attached, and false only if a handler set Cancel on the
        /// event args.
        /// </summary>
        private bool OnProgress(GlobalMattingProgress stage, int iters, int expected, double time)
        {
            var args = new GlobalMattingProgressEventArgs(stage, iters, expected, time);
            Progress?.Invoke(this, args);
            return !args.Cancel;
        }


        /// <summary>
        /// Scans roi inflated by one pixel, so that the known pixels just outside the band's
        /// bounding box are included; a pixel not equal to 128 that has a 4-neighbour equal to 128
        /// is a boundary point. Value 255 goes to foreBoundary, and any other non-128 value goes to
        /// backBoundary.
        /// </summary>
        unsafe public bool InitBoundaries()
        {
            // cancelled ?
            if (!OnProgress(GlobalMattingProgress.Initialization, 0, 1, 0.0))
                return false;

            Stopwatch sw = Stopwatch.StartNew();

            foreBoundary = new List<Int32Point>();
            backBoundary = new List<Int32Point>();

            Int32Thickness thick = default;
            var expanded = roi.SafeInflate((Int32Thickness)1, trimap.Size, out thick);
            for (int j = 0; j < expanded.Height; j++)
            {
                // Row pointer starts at the left edge of the expanded rectangle, and ±Stride
                // reaches the rows above and below; the i and j guards keep every neighbour lookup
                // inside the expanded rectangle.
                byte* pTri = (byte*)trimap[expanded.X, j + expanded.Y];
                for (int i = 0; i < expanded.Width; i++)
                {
                    if (pTri[i] != 128)
                    {
                        if ((i > 0 && pTri[i - 1] == 128) ||
                            (i < expanded.Width - 1 && pTri[i + 1] == 128) ||
                            (j > 0 && pTri[i - trimap.Stride] == 128) ||
                            (j < expanded.Height - 1 && pTri[i + trimap.Stride] == 128))
                        {
                            if (pTri[i] == 255)
                                foreBoundary.Add(new Int32Point(expanded.X + i, expanded.Y + j));
                            else
                                backBoundary.Add(new Int32Point(expanded.X + i, expanded.Y + j));
                        }
                    }
                }
            }

            sw.Stop();

            // cancelled ?
            if (!OnProgress(GlobalMattingProgress.Initialization, 1, 1, sw.ElapsedMilliseconds))
                return false;

            // The stage succeeds only when both lists are non-empty.
            return foreBoundary.Count > 0 && backBoundary.Count > 0;
        }

        unsafe public void AddRandomBackgroundAndForeground(int count = 0)
        {
            // A count of 0 means drawing as many random pixels as there are boundary points
            // already. Only pixels exactly 0 or 255 are added, so fewer than count points may be
            // appended.
            if (count == 0)
                count = backBoundary.Count + foreBoundary.Count;
            Random random = new Random();
            for (int k = 0; k < count; k++)
            {
                int x = random.Next(trimap.Width);
                int y = random.Next(trimap.Height);
                byte v = *(byte*)trimap[x, y];
                if (v == 0)
                    backBoundary.Add(new Int32Point(x, y));
                else if (v == 255)
                    foreBoundary.Add(new Int32Point(x, y));
            }
        }

        unsafe public void SortBoundariesByIntensity()
        {
            // Both lists are sorted with one comparer built over the source buffer, its stride and
            // its channel count.
            IntensityComparer comparer = new IntensityComparer((byte*)source.Buffer, source.Stride, IPP.GetChannelCount(source.Format));
            backBoundary.Sort(comparer);
            foreBoundary.Sort(comparer);
        }



        /// <summary>
        /// Even iterations split the clipped area into horizontal bands, and odd ones split it into
        /// vertical columns. The last iteration, and every iteration when MaxDegreeOfParallelism is
        /// 1 or less (including the ParallelOptions default of -1), runs over the whole area on one
        /// thread. All strips of one iteration share the same seed, which advances after each
        /// iteration.
        /// </summary>
        public void ComputeMattingAlt(Int32Rect sourceRect, int iterations, ParallelOptions options)
        {
            if (!OnProgress(GlobalMattingProgress.Computation, 0, iterations, 0))
                return;

            Stopwatch sw = Stopwatch.StartNew();

            Int32Rect fRoi = sourceRect.Intersect(roi);

            int left = fRoi.X;
            int right = fRoi.X + fRoi.Width;
            int top = fRoi.Y;
            int bottom = fRoi.Y + fRoi.Height;

            Console.WriteLine($"Compute matting sourceRect={sourceRect}");

            var seed = seedB;

            for (int n = 0; n < iterations; n++)
            {
                if ((options.MaxDegreeOfParallelism > 1) && (n < iterations - 1))
                {
                    Action[] tasks = new Action[options.MaxDegreeOfParallelism];
                    for (int i = 0; i < options.MaxDegreeOfParallelism; i++)
                    {
                        int l, t, r, b;
                        if (n % 2 == 0)
                        {
                            l = left;
                            // Integer-divided bounds tile the range with no gaps; for example,
                            // top=0, bottom=100 and 4 tasks give rows 0-25, 25-50, 50-75 and
                            // 75-100.
                            t = top + ((bottom - top) * i) / options.MaxDegreeOfParallelism;
                            r = right;
                            b = top + ((bottom - top) * (i + 1)) / options.MaxDegreeOfParallelism;
                        }
                        else
                        {
                            l = left + ((right - left) * i) / options.MaxDegreeOfParallelism;
                            t = top;
                            r = left + ((right - left) * (i + 1)) / options.MaxDegreeOfParallelism;
                            b = bottom;
                        }

                        var roiThread = new Int32Rect(l, t, r - l, b - t);
                        int taskIndex = i;
                        tasks[i] = () =>
                        {
                            Console.WriteLine($"Task {taskIndex} started roi={roiThread}");
                            var localSw = Stopwatch.StartNew();
                            UpdateMatting(roiThread.X, roiThread.Y, roiThread.Right(), roiThread.Bottom(), n, seed);
                            localSw.Stop();
                            Console.WriteLine($"Task {taskIndex} completed => {localSw.ElapsedMilliseconds} ms");
                        };
                    }
                    // Parallel.Invoke blocks until every strip is done, so the captured n and seed
                    // do not change while the tasks run.
                    Parallel.Invoke(options, tasks);
                }
                else
                    UpdateMatting(left, top, right, bottom, n, seed);

                seed = AlphaMattingMathHelper.Rand(seed);

                // Timing covers a single iteration, and the stopwatch is restarted only when
                // another iteration follows.
                sw.Stop();

                // cancelled ?
                if (!OnProgress(GlobalMattingProgress.Computation, n + 1, iterations, sw.ElapsedMilliseconds))
                    return;


                if (n + 1 < iterations)
                    sw.Restart();
            }
        }

        /// <summary>
        /// Euclidean distance between the points p0 and p1, scaled by invMinDist.
        /// </summary>
        public float DistCost(Int32Point p0, Int32Point p1, float invMinDist)
        {
            int dx = (p0.X - p1.X);
            int dy = (p0.Y - p1.Y);
            // For example, points (0,0) and (3,4) with invMinDist 0.5 give 0.5 * 5 = 2.5.
            return invMinDist * (float)Math.Sqrt(dx * dx + dy * dy);
        }


        /// <summary>
        /// Compute euclidean distance between 2 colors
        /// </summary>
        unsafe public float ColorDist(byte* F, byte* B)
        {
            // Only the first three bytes are compared, so any fourth channel is ignored; for
            // example (10,20,30) against (13,24,30) gives 5.
            int dr = F[0] - B[0];
            int dg = F[1] - B[1];
            int db = F[2] - B[2];
            return (float)Math.Sqrt(dr * dr + dg * dg + db * db);
        }

        /// <summary>
        /// Compute squared euclidean distance between 2 colors
        /// </summary>
        unsafe public int ColorDistSq(byte* F, byte* B)
        {
            int dr = F[0] - B[0];
            int dg = F[1] - B[1];
            int db = F[2] - B[2];
            return dr * dr + dg * dg + db * db;
        }


        /// <summary>
        /// Color cost computing by projection of input color to a line segment going from background to foreground
        /// </summary>
        unsafe public float ColorCostAndAlpha(byte* F, byte* B, byte* I, out float alpha)
        {
            int dr = F[0] - B[0];
            int dg = F[1] - B[1];
            int db = F[2] - B[2];
            int dot = dr * dr + dg * dg + db * db;
            if (dot == 0)
            {
                alpha = 0.5f;
                return ColorDist(I, B);
            }
            //Compute projection (alpha) (dot product)
            int r = (I[0] - B[0]) * dr;
            r += (I[1] - B[1]) * dg;
            r += (I[2] - B[2]) * db;
            alpha = Math.Min(1.0f, Math.Max(0.0f, (float)r / (float)dot));

            // Compute distance to projection line
            float dx = I[0] - B[0] - dr * alpha;
            float dy = I[1] - B[1] - dg * alpha;
            float dz = I[2] - B[2] - db * alpha;
            return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

    }
}
