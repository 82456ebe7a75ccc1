/*
 * Searches for automatic exposure and colour correction settings by brute force. Each estimator
 * shrinks its bitmaps to a small shared pixel budget. It then renders every candidate from a fixed
 * grid in parallel, scores each against the target by mean squared error, and returns the
 * lowest-error candidate. The mono pass reports progress over 0 to 77 % and the colour pass over
 * 77 to 100 %, both through Progress. EstimateAsync runs the Estimate method on this instance's
 * scheduler and raises Completed on the caller's synchronization context with a result, an error
 * or a cancellation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Controls.Threading;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using static Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.RenderingEngine;
using AdjustedBitmap = Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.RenderingEngine.AdjustedBitmap;


namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels
{
    public partial class AutoCorrectionHelper
    {
        #region Static variables and constructor

        /// <summary>
        /// The estimation size is shared by all instances, so changing it affects every estimate.
        /// The estimators get the 512 px working copy, so the size is a pixel budget (0.015
        /// megapixel, about 150 x 100), about what the engine's 1.5 % gives on a full-size photo.
        /// </summary>
        public static ImageLength AutoCorrectionEstimateSize = new ImageLength(ImageLengthType.Megapixels, 0.015, false);

        #endregion

        #region Instance Variable

        private readonly ImageLength _user_estimatesize = new ImageLength(ImageLengthType.ShortEdge, 512, true);
        /// <summary>
        /// Every EstimateAsync call on this instance queues its long-running task on this one
        /// scheduler instead of the default pool.
        /// </summary>
        private readonly TaskScheduler _scheduler = new OrderedTaskScheduler();
        /// <summary>
        /// Set once by the constructor; IsDebug re-checks it on every save, so null or empty turns
        /// all debug output off.
        /// </summary>
        private readonly string _debug_directory;

        /// <summary>
        /// Backing delegate for Progress; the event accessors replace it atomically, and null means
        /// no subscribers, hence the ?. at each raise.
        /// </summary>
        private TypedEventHandler<AutoCorrectionHelper, ProgressEventArgs> _progress;
        private TypedEventHandler<AutoCorrectionHelper, EstimateExposureCompletedEventArgs> _completed;
        private Exception _lasterror;

        #endregion

        #region Constructor

        public AutoCorrectionHelper(string debugDir)
        {
            _debug_directory = debugDir;
        }

        #endregion

        #region Accessors

        /// <summary>
        /// Checked on every call rather than cached, so creating or deleting the directory at run
        /// time switches debug saving on or off.
        /// </summary>
        public bool IsDebug
        {
            get
            {
                return !string.IsNullOrEmpty(_debug_directory) && Directory.Exists(_debug_directory);
            }
        }

        /// <summary>
        /// Callers pass mse * N and N (N = pixel count), so this reduces to 10 * log10(N / mse);
        /// e.g. N = 15000, mse = 0.01 gives 10 * log10(1.5e6), about 61.8 dB. Because these are
        /// doubles, an mse of zero yields positive infinity instead of throwing.
        /// </summary>
        private double PSNR(double mse, double power)
        {
            return 10 * Math.Log10((power * power) / mse);
        }

        #endregion

        #region Debug Methods

        private void Save_Jpeg(BitmapSource bmp, string filename)
        {
            if (!IsDebug)
                return;

            // GetFileNameWithoutExtension drops any folder and extension from the given name, so
            // output always lands directly in the debug directory, as a JPEG at quality 90.
            string fname = Path.Combine(_debug_directory, Path.GetFileNameWithoutExtension(filename) + ".jpg");
            bmp.SaveJpeg(fname, 90);
        }

        private void Save_Png(BitmapSource bmp, string filename)
        {
            if (!IsDebug)
                return;

            string fname = Path.Combine(_debug_directory, Path.GetFileNameWithoutExtension(filename) + ".png");
            bmp.SavePng(fname);
        }

        private void Save_Tiff(BitmapSource bmp, string filename)
        {
            if (!IsDebug)
                return;

            string fname = Path.Combine(_debug_directory, Path.GetFileNameWithoutExtension(filename) + ".tif");
            // Written uncompressed, unlike the JPEG variant.
            bmp.SaveTiff(fname, TiffCompressOption.None);
        }

        #endregion

        #region Internal Methods

        private IppMemoryBitmap Denoised(BitmapSource src)
        {
            // E.g. a short edge of 512 px gives ceil(20.48) = 21 px; Ceiling keeps the radius at
            // least 1 for any non-empty image.
            int radius = (int)Math.Ceiling(src.ShortEdge() * 0.04); // 4 percent of the original image's shortest edge
            double regularization = 0.01;
            var guided = new GuidedFilterBitmap(src, radius, regularization);
            var ippbmp = new IppMemoryBitmap(guided);
            // The filtered result is copied into memory and frozen before it is handed out, as
            // every bitmap in this file is before use.
            ippbmp.Freeze();

            return ippbmp;
        }

        #endregion

        #region AutoExposure Estimators

        /// <summary>
        /// Estimate monochrome auto-exposure with default settings
        /// </summary>
        public AutoExposure EstimateSettingsMono(IppMemoryBitmap input, IppMemoryBitmap luminosityMask, IppMemoryBitmap target, CancellationToken token)
        {
            // scale estimate down
            double scale = AutoCorrectionEstimateSize.ComputeScale(input.PixelWidth, input.PixelHeight, 1.0);
            // All three bitmaps use the scale computed from input, so they keep matching sizes and
            // the per-pixel error below compares like with like. The parameters are reassigned
            // locally; the caller's bitmaps are not replaced.
            input = new IppMemoryBitmap(new ResizedBitmap(input, scale, IppiInterpolationType.Lanczos));
            input.Freeze();
            luminosityMask = new IppMemoryBitmap(new ResizedBitmap(luminosityMask, scale, IppiInterpolationType.Lanczos));
            luminosityMask.Freeze();
            target = new IppMemoryBitmap(new ResizedBitmap(target, scale, IppiInterpolationType.Lanczos));
            target.Freeze();

            double exposure = 0.0;
            double shadows = 0.0;
            double highlights = 0.0;
            // Blacks, whites and grain stay 0 throughout; only exposure, shadows and highlights
            // are searched in this pass.
            double blacks = 0.0;
            double whites = 0.0;
            double grain = 0.0;

            List<AutoExposure> settings = new List<AutoExposure>();
            // Exposure -8..8 divided by 4 covers -2..+2 in 0.25 steps (17 values); shadows and
            // highlights cover -1..+1 in 0.1 steps (21 values each), giving 17 * 21 * 21 = 7497
            // candidates. The counters step by whole numbers, so the counts are exact.
            for (exposure = -8; exposure <= 8; exposure += 1)
                for (shadows = -100; shadows <= 100; shadows += 10)
                    for (highlights = -100; highlights <= 100; highlights += 10)
                        settings.Add(new AutoExposure(exposure / 4, shadows * 0.01, highlights * 0.01, blacks * 0.01, whites * 0.01, grain * 0.01, 0, 0));

            // Default options: no degree-of-parallelism limit and no token, so cancellation is
            // only checked inside the loop body.
            ParallelOptions popt = new ParallelOptions();

            int progressCounter = 0;
            string key = "Auto Exposure Estimation 1/2";
            // Each iteration reads only its own candidate and writes only that candidate's MSE and
            // PSNR, so the list needs no lock.
            Parallel.For(0, settings.Count, popt, i =>
            {
                AutoExposure s = settings[i];
                var adjusted = new IppMemoryBitmap(new AdjustedBitmap(input, luminosityMask, s.Exposure, s.Shadows, s.Highlights));
                adjusted.Freeze();
                // Single-channel comparison over the adjusted bitmap's bounds, so target must be
                // at least that size.
                double mse = IPP.MeanSquaredError_32f_C1R(adjusted.Buffer, adjusted.Stride, target.Buffer, target.Stride, adjusted.Bounds());
                double psnr = PSNR(mse * adjusted.PixelCount(), adjusted.PixelCount());
                adjusted.Dispose();
                s.MSE = mse;
                s.PSNR = psnr;

                // Iterations finish in any order, so the counter is shared atomically. Progress is
                // raised on worker threads, every tenth completion, and subscribers must marshal
                // to the UI themselves. Since percent is current / (Count - 1), the last value is
                // 7497 / 7496, just over 1.
                int current = Interlocked.Increment(ref progressCounter);
                double percent = current / (settings.Count - 1.0);
                if ((current % 10) == 0)
                {
                    ProgressEventArgs args = new ProgressEventArgs(key, percent * 0.77); // this will take up to 77% of estimation progress
                    _progress?.Invoke(this, args);
                    // Cancellation is only observed at these tenth-step checkpoints, so up to nine
                    // more candidates per thread may be evaluated after a request.
                    token.ThrowIfCancellationRequested();
                }
            });

            // Strict less-than means ties keep the earlier candidate in grid order.
            AutoExposure best = settings[0];
            for (int light = 1; light < settings.Count; light++)
            {
                if (settings[light].MSE < best.MSE)
                    best = settings[light];
            }

            return best;
        }

        /// <summary>
        /// Second pass, on colour: only the values passed as blacks, temperature and tint vary, and
        /// exposure, shadows and highlights are 0.
        /// </summary>
        public AutoExposure EstimateSettingsColor(IppMemoryBitmap input, IppMemoryBitmap target, CancellationToken token)
        {
            // scale estimate down
            double scale = AutoCorrectionEstimateSize.ComputeScale(input.PixelWidth, input.PixelHeight, 1.0);
            input = new IppMemoryBitmap(new ResizedBitmap(input, scale, IppiInterpolationType.Lanczos));
            input.Freeze();
            target = new IppMemoryBitmap(new ResizedBitmap(target, scale, IppiInterpolationType.Lanczos));
            target.Freeze();

            double temp = 0.0;
            double tint = 0.0;
            int idx = 0;

            List<AutoExposure> settings = new List<AutoExposure>();
            // idx 0..20 step 5 gives 5 values (0..0.2), temp 0..5 gives 6 values (0..0.05), tint
            // 0..20 step 2 gives 11 values (0..0.2): 5 * 6 * 11 = 330 candidates.
            for (idx = 0; idx <= 20; idx += 5)
                for (temp = 0; temp <= 5; temp += 1)
                    for (tint = 0; tint <= 20; tint += 2)
                        settings.Add(new AutoExposure(0, 0, 0, idx * 0.01, 0, 0, temp * 0.01, tint * 0.01));

            ParallelOptions popt = new ParallelOptions();

            int progressCounter = 0;
            string key = "Auto Exposure Estimation 2/2";
            Parallel.For(0, settings.Count, popt, i =>
            {
                AutoExposure s = settings[i];
                // The candidate renders its own adjusted copy of input; the second argument's
                // meaning lies with GetBitmap.
                var adjusted = s.GetBitmap(input, true) as IppMemoryBitmap;
                adjusted.Freeze();
                // AC4R compares four-channel 32-bit float pixels while leaving the alpha channel
                // out of the error.
                double mse = IPP.MeanSquaredError_32f_AC4R(adjusted.Buffer, adjusted.Stride, target.Buffer, target.Stride, adjusted.Bounds());
                adjusted.Dispose();
                double psnr = PSNR(mse * adjusted.PixelCount(), adjusted.PixelCount());
                s.MSE = mse;
                s.PSNR = psnr;

                int current = Interlocked.Increment(ref progressCounter);
                double percent = current / (settings.Count - 1.0);
                if ((current % 10) == 0)
                {
                    // Continues the scale from where the mono pass stops: 0.77 plus this pass's
                    // share of the remaining 0.23.
                    ProgressEventArgs args = new ProgressEventArgs(key, 0.77 + (percent * 0.23));
                    _progress?.Invoke(this, args);
                    token.ThrowIfCancellationRequested();
                }
            });

            AutoExposure best = settings[0];
            for (int light = 1; light < settings.Count; light++)
            {
                if (settings[light].MSE < best.MSE)
                    best = settings[light];
            }

            return best;
        }

        public void EstimateAsync(BitmapSource source, bool fuse, object userState, CancellationToken token)
        {
            // A token already cancelled before the task starts cancels it without running
            // Estimate. FromCurrentSynchronizationContext needs a context on the calling thread
            // (e.g. the UI thread), or it throws.
            Task.Factory
                .StartNew(() => { return Estimate(source, fuse, token); }, token, TaskCreationOptions.LongRunning, _scheduler)
                .ContinueWith(antecedant =>
                {
                    // A faulted task has IsCanceled false, so the error case reports cancelled =
                    // false with the task's AggregateException as Error.
                    if (antecedant.IsFaulted)
                    {
                        _completed?.Invoke(this, new EstimateExposureCompletedEventArgs(null, antecedant.Exception, antecedant.IsCanceled, userState));
                    }
                    else if (antecedant.IsCanceled || token.IsCancellationRequested)
                    {
                        // The token is checked here as well, so a cancel requested after Estimate
                        // finished still discards its result.
                        _completed?.Invoke(this, new EstimateExposureCompletedEventArgs(null, null, true, userState));
                    }
                    else
                    {
                        // Result is read only on success; reading it on a faulted or cancelled
                        // task would throw.
                        _completed?.Invoke(this, new EstimateExposureCompletedEventArgs(antecedant.Result, null, false, userState));
                    }
                }
                , TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Raised on the calling thread; returns the handler's Cancel flag so the caller can stop
        /// when a subscriber asks.
        /// </summary>
        private bool FireProgress(string key, double progress)
        {
            ProgressEventArgs args = new ProgressEventArgs(key, progress);
            _progress?.Invoke(this, args);
            return args.Cancel;
        }

        #endregion

        #region Events

        public event TypedEventHandler<AutoCorrectionHelper, ProgressEventArgs> Progress
        {
            // Lock-free add: combine with the delegate last seen and store it only if _progress
            // still holds that delegate; otherwise retry with the newer one, so concurrent
            // subscribes are never lost.
            add
            {
                TypedEventHandler<AutoCorrectionHelper, ProgressEventArgs> observed = _progress;
                TypedEventHandler<AutoCorrectionHelper, ProgressEventArgs> expected;
                do
                {
                    expected = observed;
                    TypedEventHandler<AutoCorrectionHelper, ProgressEventArgs> updated = (TypedEventHandler<AutoCorrectionHelper, ProgressEventArgs>)Delegate.Combine(expected, value);
                    observed = System.Threading.Interlocked.CompareExchange(ref _progress, updated, expected);
                }
                while (observed != expected);
            }

            // Same retry loop, removing the handler instead; removing one that was never added
            // leaves the list unchanged.
            remove
            {
                TypedEventHandler<AutoCorrectionHelper, ProgressEventArgs> observed = _progress;
                TypedEventHandler<AutoCorrectionHelper, ProgressEventArgs> expected;
                do
                {
                    expected = observed;
                    TypedEventHandler<AutoCorrectionHelper, ProgressEventArgs> updated = (TypedEventHandler<AutoCorrectionHelper, ProgressEventArgs>)Delegate.Remove(expected, value);
                    observed = System.Threading.Interlocked.CompareExchange(ref _progress, updated, expected);
                }
                while (observed != expected);
            }
        }

        /// <summary>
        /// Same compare-exchange pattern as Progress, applied to the completion handlers.
        /// </summary>
        public event TypedEventHandler<AutoCorrectionHelper, EstimateExposureCompletedEventArgs> Completed
        {
            add
            {
                TypedEventHandler<AutoCorrectionHelper, EstimateExposureCompletedEventArgs> observed = _completed;
                TypedEventHandler<AutoCorrectionHelper, EstimateExposureCompletedEventArgs> expected;
                do
                {
                    expected = observed;
                    TypedEventHandler<AutoCorrectionHelper, EstimateExposureCompletedEventArgs> updated = (TypedEventHandler<AutoCorrectionHelper, EstimateExposureCompletedEventArgs>)Delegate.Combine(expected, value);
                    observed = System.Threading.Interlocked.CompareExchange(ref _completed, updated, expected);
                }
                while (observed != expected);
            }

            remove
            {
                TypedEventHandler<AutoCorrectionHelper, EstimateExposureCompletedEventArgs> observed = _completed;
                TypedEventHandler<AutoCorrectionHelper, EstimateExposureCompletedEventArgs> expected;
                do
                {
                    expected = observed;
                    TypedEventHandler<AutoCorrectionHelper, EstimateExposureCompletedEventArgs> updated = (TypedEventHandler<AutoCorrectionHelper, EstimateExposureCompletedEventArgs>)Delegate.Remove(expected, value);
                    observed = System.Threading.Interlocked.CompareExchange(ref _completed, updated, expected);
                }
                while (observed != expected);
            }
        }

        /// <summary>
        /// Readable inside the assembly; only this class can set it.
        /// </summary>
        internal Exception LastError
        {
            get { return _lasterror; }
            private set { _lasterror = value; }
        }

        #endregion
    }

    /// <summary>
    /// Completion arguments for EstimateAsync; the result is only reachable through the guarded
    /// Result getter.
    /// </summary>
    public class EstimateExposureCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly AutoExposure _result;

        public EstimateExposureCompletedEventArgs(AutoExposure result, Exception exception, bool cancelled, object userToken)
            : base(exception, cancelled, userToken)
        {
            _result = result;
        }

        public AutoExposure Result
        {
            get
            {
                // AsyncCompletedEventArgs throws here if the operation was cancelled or carries an
                // Error, so handlers must check Cancelled and Error before reading Result.
                RaiseExceptionIfNecessary();
                return _result;
            }
        }
    }
}
