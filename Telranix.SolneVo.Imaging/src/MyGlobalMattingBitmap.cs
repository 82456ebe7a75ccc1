/*
 * Computes an alpha matte from a color image and a trimap, and writes it into the caller's buffer
 * when pixels are requested. CopyPixelsCore wraps the trimap (the base Source) and the image. It
 * may expand the known regions, then runs either the native or the managed matting pipeline: init,
 * boundaries, optional random samples, sorting, samples, compute and copy. If an init step fails,
 * the trimap is copied out as is. Progress reports from either pipeline reach Progress
 * subscribers, whose Cancel flag and the token can stop the work. IntensityComparer orders pixel
 * coordinates by a weighted difference of their first three channel bytes.
 */
using SolneVo.Imaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.Imaging
{
    public class MyGlobalMattingBitmap : CancellableChainedBitmap
    {
        /// <summary>
        /// Passed to both pipelines; the managed pipeline skips its compute step entirely when this
        /// is zero or negative.
        /// </summary>
        private int iterations = 5;
        private bool addRandomBgAndFgPixels = false;
        private bool usePatchLoop = true;
        private bool useFastSqrt = false;
        private int maxDegreesOfParalellism = 4;
        /// <summary>
        /// Only tested for being positive to run SharedExpandKnown once; the count itself is not
        /// passed on.
        /// </summary>
        private int expandKnownRegionsIterations = 9;
        /// <summary>
        /// Elapsed milliseconds of the last CopyPixelsCore call, covering expansion and matting
        /// together.
        /// </summary>
        private long totalTime;
        private BitmapSource Image;
        private bool _useCpp;
        private bool _useOpenMP;
        /// <summary>
        /// Backing delegate for the Progress event; both pipelines invoke it, and add/remove update
        /// it without locks.
        /// </summary>
        private GlobalMattingProgressEventHandler ProgressEvent;
        /// <summary>
        /// Stored in a field rather than a local, so the callback handed to the native object stays
        /// reachable as long as this instance.
        /// </summary>
        private global::SolneVo.Imaging.GlobalMattingProgressDelegate ProgressSolneVoDelegate;
        private bool _localSmooth;
        private bool _refineSamples;
        private bool _expandKnown;
        private int _distCostType = 1;

        /// <summary>
        /// The trimap goes to the base class as Source and defines the output; the color image is
        /// kept separately.
        /// </summary>
        public MyGlobalMattingBitmap(BitmapSource image, BitmapSource trimap, CancellationToken token)
          : base(trimap, token)
        {
            Image = image;
        }

        public int Iterations { get => iterations; set => iterations = value; }
        public bool AddRandomBgAndFgPixels { get => addRandomBgAndFgPixels; set => addRandomBgAndFgPixels = value; }
        public bool UsePatchPatchLoop { get => usePatchLoop; set => usePatchLoop = value; }
        public bool UseFastSqrt { get => useFastSqrt; set => useFastSqrt = value; }
        /// <summary>
        /// Only used when UseOpenMP is set, and capped at the processor count: 4 on a 2-core
        /// machine gives 2 threads; otherwise a single thread is used.
        /// </summary>
        public int MaxDegreesOfParalellism { get => maxDegreesOfParalellism; set => maxDegreesOfParalellism = value; }
        public int ExpandKnownRegionsIterations { get => expandKnownRegionsIterations; set => expandKnownRegionsIterations = value; }
        public long TotalTime { get => totalTime; set => totalTime = value; }
        public bool UseCpp { get => _useCpp; set => _useCpp = value; }
        public bool UseOpenMP { get => _useOpenMP; set => _useOpenMP = value; }

        public event GlobalMattingProgressEventHandler? Progress
        {
            // Compare-and-swap loop: combine with the current handler list and publish only if no
            // other thread replaced it meanwhile, else retry with the newer list.
            add
            {
                GlobalMattingProgressEventHandler expected;
                GlobalMattingProgressEventHandler originalProgressHandler = ProgressEvent;
                do
                {
                    expected = originalProgressHandler;
                    GlobalMattingProgressEventHandler updated = (GlobalMattingProgressEventHandler)Delegate.Combine(expected, value);
                    originalProgressHandler = Interlocked.CompareExchange(ref ProgressEvent, updated, expected);
                }
                while (originalProgressHandler != expected);
            }
            // Same lock-free retry pattern as add, removing the handler instead of combining it.
            remove
            {
                GlobalMattingProgressEventHandler expected;
                GlobalMattingProgressEventHandler originalProgressHandler = ProgressEvent;
                do
                {
                    expected = originalProgressHandler;
                    GlobalMattingProgressEventHandler updated = (GlobalMattingProgressEventHandler)Delegate.Remove(expected, value);
                    originalProgressHandler = Interlocked.CompareExchange(ref ProgressEvent, updated, expected);
                }
                while (originalProgressHandler != expected);
            }
        }

        public bool LocalSmooth { get => _localSmooth; set => _localSmooth = value; }
        public bool RefineSamples { get => _refineSamples; set => _refineSamples = value; }
        public bool ExpandKnown { get => _expandKnown; set => _expandKnown = value; }
        public int DistCostType { get => _distCostType; set => _distCostType = value; }

        /// <summary>
        /// Recomputes the whole matting on every call; cancellation is checked between stages and
        /// surfaces as an OperationCanceledException.
        /// </summary>
        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            _token.ThrowIfCancellationRequested();

            // a wraps the trimap, im wraps the color image; both are disposed when the method
            // leaves, so the pointers passed below are only valid inside this block.
            using (var a = IppImage.Create(Source, default, default, IppFormat.IppFormat_Invalid, IppChannelOrder.Default, true))
            using (var im = IppImage.Create(Image))
            {

                Stopwatch watch = Stopwatch.StartNew();
                Stopwatch watch2 = Stopwatch.StartNew();

                // Expansion writes into the trimap buffer a in place, so both the matting and the
                // fallback copies below see the expanded trimap.
                if (ExpandKnownRegionsIterations > 0)
                {
                    MyGlobalMatting.SharedExpandKnown((IntPtr)im, im.Stride, (IntPtr)a, a.Stride, a.Size);

                    watch2.Stop();
                    watch2.Restart();
                }


                if (UseCpp)
                {
                    // The native side receives 1 to stop when a subscriber set Cancel or the token
                    // was cancelled, and 0 to continue.
                    ProgressSolneVoDelegate = delegate (GlobalMattingProgress p, int i, int comp, float time)
                    {
                        GlobalMattingProgressEventArgs e = new GlobalMattingProgressEventArgs(p, i, comp, time);
                        ProgressEvent?.Invoke(this, e);
                        return e.Cancel || _token.IsCancellationRequested ? 1 : 0;
                    };
                    var mattingNative = new global::SolneVo.Imaging.MyFasterGlobalMatting(im.Width, im.Height, (IntPtr)im, im.Stride, (IntPtr)a, a.Stride);

                    mattingNative.SetProgressCallback(ProgressSolneVoDelegate);

                    // A false result skips all matting, and the trimap bytes are copied to the
                    // output instead.
                    if (mattingNative.Init(UseOpenMP))
                    {
                        var sourceRect2 = sourceRect;
                        if (mattingNative.InitBoundaries())
                        {
                            _token.ThrowIfCancellationRequested();


                            if (AddRandomBgAndFgPixels)
                                mattingNative.AddRandomBackgroundAndForeground();

                            mattingNative.SortBoundariesByIntensity();
                            _token.ThrowIfCancellationRequested();

                            mattingNative.InitSamples();
                            _token.ThrowIfCancellationRequested();

                            // Thread count follows the same rule as the managed path:
                            // min(MaxDegreesOfParalellism, processors) with UseOpenMP, else 1.
                            mattingNative.ComputeMatting(sourceRect2, Iterations, UseOpenMP ? Math.Min(MaxDegreesOfParalellism, Environment.ProcessorCount) : 1, UsePatchPatchLoop, UseFastSqrt);

                            _token.ThrowIfCancellationRequested();

                            mattingNative.CopyPixels(sourceRect2, buffer, stride, 0, 0.0001f);

                        }
                        else // Something unexpected happened (segfault?), so fallback on the source i.e.we don't apply global matting
                        {
                            _token.ThrowIfCancellationRequested();
                            // OffsetTo(0, 0) keeps only the width and height of sourceRect, so the
                            // copied block always starts at the trimap's top-left corner.
                            IPP.Copy_8u_C1R((IntPtr)a, a.Stride, buffer, stride, sourceRect.OffsetTo(0, 0));
                        }
                    }
                    else // Something unexpected happened (segfault?), so fallback on the source i.e.we don't apply global matting
                    {
                        _token.ThrowIfCancellationRequested();
                        IPP.Copy_8u_C1R((IntPtr)a, a.Stride, buffer, stride, sourceRect.OffsetTo(0, 0));
                    }
                }
                else // Not Cpp
                {


                    // The managed pipeline reports through ProgressHandler, which is subscribed
                    // here and removed at the end of this branch.
                    MyGlobalMatting Matting = new MyGlobalMatting(im, a);

                    Matting.Progress += ProgressHandler;
                    if (Matting.Init())
                    {
                        var sourceRect2 = sourceRect;
                        if (Matting.InitBoundaries())
                        {
                            _token.ThrowIfCancellationRequested();


                            if (AddRandomBgAndFgPixels)
                                Matting.AddRandomBackgroundAndForeground();

                            Matting.SortBoundariesByIntensity();
                            _token.ThrowIfCancellationRequested();

                            Matting.InitSamples();
                            _token.ThrowIfCancellationRequested();

                            // With zero iterations the copy below still runs on whatever state
                            // InitSamples left.
                            if (Iterations > 0)
                                Matting.ComputeMattingAlt(sourceRect2, Iterations, new ParallelOptions { MaxDegreeOfParallelism = UseOpenMP ? Math.Min(MaxDegreesOfParalellism, Environment.ProcessorCount) : 1 }); // Bad perfs with a bunch of threads


                            _token.ThrowIfCancellationRequested();


                            // LocalSmooth only affects the managed pipeline; the native path
                            // always uses its plain CopyPixels.
                            if (LocalSmooth)
                                Matting.CopyPixelsWithLocalSmooth(sourceRect2, buffer, stride);
                            else
                                Matting.CopyPixels(sourceRect2, buffer, stride, 2, 0.0001f);
                        }
                        else // Something unexpected happened (segfault?), so fallback on the source i.e.we don't apply global matting
                        {
                            _token.ThrowIfCancellationRequested();
                            IPP.Copy_8u_C1R((IntPtr)a, a.Stride, buffer, stride, sourceRect.OffsetTo(0, 0));
                        }
                    }
                    else // Init failed
                    {
                        if (Matting.Hist[128] == 0) // Happens when there's no unknown zone - then just copy
                        {
                            _token.ThrowIfCancellationRequested();
                            IPP.Copy_8u_C1R((IntPtr)a, a.Stride, buffer, stride, sourceRect.OffsetTo(0, 0));
                        }
                        else
                        {
                            _token.ThrowIfCancellationRequested();
                            IPP.Copy_8u_C1R((IntPtr)a, a.Stride, buffer, stride, sourceRect.OffsetTo(0, 0));
                        }
                    }


                    Matting.Progress -= ProgressHandler;


                }

                watch2.Stop();

                watch.Stop();

                // Read from the outer watch, which started before the expansion step.
                TotalTime = watch.ElapsedMilliseconds;

            }
        }

        /// <summary>
        /// Sets Cancel from the token before forwarding, so subscribers see the token's state and
        /// can still change it on the same args object.
        /// </summary>
        private void ProgressHandler(object sender, GlobalMattingProgressEventArgs e)
        {
            e.Cancel = _token.IsCancellationRequested;

            this.ProgressEvent?.Invoke(this, e);
        }
    }

    public class IntensityComparer : Comparer<Int32Point>
    {
        /// <summary>
        /// Raw pointer into pixel data that the comparer neither owns nor pins; it must stay valid
        /// for as long as Compare can be called.
        /// </summary>
        unsafe byte* pBufferComparer;
        int strideComparer;
        int channels;

        public unsafe IntensityComparer(byte* pBuffer, int stride, int channels)
        {
            this.pBufferComparer = pBuffer;
            this.strideComparer = stride;
            this.channels = channels;
        }
        public override unsafe int Compare(Int32Point p1, Int32Point p2)
        {
            // Byte offset of a pixel, e.g. stride 300, channels 3, point (2,1) gives 1*300 + 2*3 =
            // 306.
            var ptr1 = pBufferComparer + p1.Y * strideComparer + p1.X * channels;
            var ptr2 = pBufferComparer + p2.Y * strideComparer + p2.X * channels;

            // Bytes are promoted to int before subtracting, so negative differences keep their
            // sign; the first three bytes are weighted 3, 6 and 1. E.g. p1 = (10,20,30), p2 =
            // (12,18,30) gives -6 + 12 + 0 = 6, so p1 sorts after p2. Reads index 2, so channels
            // must be at least 3.
            return (int)(*ptr1 - *ptr2) * 3 + (int)(ptr1[1] - ptr2[1]) * 6 + (int)(ptr1[2] - ptr2[2]);
        }
    }


}
