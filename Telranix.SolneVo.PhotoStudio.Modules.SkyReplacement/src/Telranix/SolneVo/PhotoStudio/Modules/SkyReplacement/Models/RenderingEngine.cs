/*
 * Loads a photo into a multi-resolution image pyramid, segments its sky once with an AI model,
 * then renders sky-replaced previews on demand. Loading is a chain of background tasks on
 * _taskScheduler. Each step's continuation returns to the calling synchronization context to
 * publish its result and move State on through thumbnail loading, image loading and finalizing to
 * Ready. RenderAsync works only once Ready: it picks a pyramid level from the zoom factor, wraps
 * that level in matting, edge filtering, contrast and composition bitmaps on _renderTaskScheduler,
 * and produces only the visible region plus a thumbnail. Each new render cancels the previous
 * token and bumps a request counter, which drives IsProcessing and the Timestamp on
 * RenderCompleted. A matting cache is shared between render tasks under a lock.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Threading.Tasks;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Controls.Threading;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.DataModel;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models
{
    public class RenderingEngine : DisposableNotificationObject
    {
        /// <summary>
        /// Passed as the second argument of every BitmapSourcePyramid built here; how it limits the
        /// pyramid is up to that type.
        /// </summary>
        public const int PyramidStopConditionSize = 320;

        /// <summary>
        /// Public static and mutable, so changing any of these affects every engine.
        /// BeginLoadThumbnail reads the loading size for the quick first thumbnail; RenderAsync and
        /// CreateFinalResult read the thumbnail size.
        /// </summary>
        public static ImageLength RequestedLoadingSize;
        public static ImageLength RequestedThumbnailSize;
        public static ImageLength RequestedPreviewSize;

        /// <summary>
        /// Loading and rendering get separate schedulers, so queued renders don't wait behind
        /// loading work. The loading steps and RenderAsync all take their tokens from _cts.
        /// </summary>
        public RenderingEngine()
        {
            _taskScheduler = new OrderedTaskScheduler();
            _renderTaskScheduler = new OrderedTaskScheduler();
            _cts = new CancellationTokenSource();

            _renderThumbTaskScheduler = new OrderedTaskScheduler();
            _ctsThumb = new CancellationTokenSource();

            // Base of the logarithm that maps zoom factor to pyramid level in RenderAsync; see
            // Rate.
            _rate = 2.00;
            _mattingCacheSync = new object();
        }

        static RenderingEngine()
        {
            RequestedLoadingSize = new ImageLength(ImageLengthType.LongEdge, 160.0, true);
            // The 512 long edge picks the pyramid level for preview thumbnails in RenderAsync and
            // sizes the fallback thumbnail in CreateFinalResult.
            RequestedThumbnailSize = new ImageLength(ImageLengthType.LongEdge, 512, true);
            RequestedPreviewSize = new ImageLength(ImageLengthType.Scale, 1.0, true);
        }


        protected readonly TaskScheduler _taskScheduler;
        protected readonly TaskScheduler _renderTaskScheduler;
        /// <summary>
        /// Replaced by a fresh source on every RenderAsync after the old one is cancelled, so
        /// anything still holding the old token sees cancellation.
        /// </summary>
        protected CancellationTokenSource _cts;
        protected readonly TaskScheduler _renderThumbTaskScheduler;
        protected CancellationTokenSource _ctsThumb;

        /// <summary>
        /// RenderAsync increments the request index; a render continuation copies its own index
        /// into _latestRenderedIndex. While the two differ, IsProcessing is true.
        /// </summary>
        private int _renderRequestIndex = 0;
        private int _latestRenderedIndex = 0;

        private string _inputFileName;

        private ThumbnailBitmap _thumbnail;
        private BitmapSourcePyramid _pyramid;
        private RenderingEngineState _state;
        private Exception _lastError;
        private double _rate;
        private Telranix.SolneVo.Imaging.AI.SkyReplacement _skyReplacement;
        private IppMemoryBitmap _mask;
        private bool _skyMaskValid;
        private bool _isProcessing;

        public event RenderCompletedEventHandler RenderCompleted;
        public event EventHandler StateChanged;
        private bool _bConvertedPyramid = false;
        private bool _bConvertedImage = false;

        /// <summary>
        /// When set, disposal keeps pyramid level 0 and the thumbnail alive, for example when
        /// another owner still uses them.
        /// </summary>
        internal bool KeepPyramidFirstLevel
        {
            get { return _bConvertedPyramid; }
            set { _bConvertedPyramid = value; }
        }

        /// <summary>
        /// When set, disposal leaves Mask alone because it is shared.
        /// </summary>
        internal bool IsMaskShared
        {
            get { return _bConvertedImage; }
            set { _bConvertedImage = value; }
        }

        /// <summary>
        /// Disposal depends on the two ownership flags. With KeepPyramidFirstLevel, only the higher
        /// pyramid levels are released and the thumbnail survives. Otherwise the pyramid and
        /// thumbnail go too. Mask is disposed only when it is not shared.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            if (KeepPyramidFirstLevel)
                ImagePyramid?.DisposeAllButFirst();
            else
            {
                ImagePyramid?.Dispose();
                Thumbnail?.Dispose();
            }

            if (!IsMaskShared)
            {
                Mask?.Dispose();
            }

            base.DisposeManagedResources();
        }

        /// <summary>
        /// Starts the file-based load chain: thumbnail, then full image, then pyramid finalizing.
        /// Must be called on a thread with a synchronization context (normally the UI thread),
        /// because each step's continuation is scheduled with
        /// TaskScheduler.FromCurrentSynchronizationContext, which throws where there is none.
        /// </summary>
        public void LoadAsync(string fileName)
        {
            _inputFileName = fileName;
            BeginLoadThumbnail();
        }

        /// <summary>
        /// Loads from an already decoded source instead of a file, skipping the thumbnail task. A
        /// caller-supplied thumbnail is published at once, then the full image is copied to memory
        /// in the background and handed to the same finalizing step as the file path.
        /// </summary>
        public void LoadAsync(BitmapSource source, BitmapSource thumbnail)
        {
            var cancellationToken = _cts.Token;
            // A ThumbnailBitmap is used as is; any other non-null thumbnail is wrapped with the
            // source's pixel size and 96 DPI. A null thumbnail leaves Thumbnail unchanged.
            if (thumbnail is ThumbnailBitmap t)
            {
                Thumbnail = t;
                State = RenderingEngineState.ThumbnailLoaded;
            }
            else if (thumbnail != null)
            {
                var caso = thumbnail;
                Thumbnail = new ThumbnailBitmap(caso, source.PixelWidth, source.PixelHeight, 96.0, 96.0);
                State = RenderingEngineState.ThumbnailLoaded;
            }

            // Setting this right after ThumbnailLoaded means subscribers to StateChanged see both
            // transitions in turn.
            State = RenderingEngineState.ImageLoading;
            Task<IppMemoryBitmap>.Factory.StartNew(() => {
                // A ProgressChainedBitmap reports progress while its pixels are pulled, so its
                // Progress event is hooked around the copy and can cancel it. Other sources are
                // copied in tiles.
                if (source is ProgressChainedBitmap) {
                    void Source_Progress(ProgressChainedBitmap sender, ProgressEventArgs e)
                    {
                        e.Cancel = OnLoadProgress(e.Description, e.Progress);
                    }

                    var progressBitmap = (ProgressChainedBitmap)source;
                    // Transparent images are composited over opaque white first, so later steps
                    // never see alpha.
                    if (source.Format.HasAlpha())
                    {
                        var background = new ColoredBitmap(source.PixelWidth, source.PixelHeight, Colors.White, source.Format);
                        source = new AlphaCompBitmap(background, source);
                    }

                    // Everything downstream (segmentation, ComputeSkyColor) reads three bytes per
                    // pixel, so the copy is forced to Rgb24.
                    if(source.Format != PixelFormats.Rgb24)
                        source = new IppFormatConvertedBitmap(source, PixelFormats.Rgb24);

                    var bitmap = new IppMemoryBitmap(source.PixelWidth, source.PixelHeight, source.Format);

                    // The handler is attached only for the duration of WritePixels, so progress
                    // from this copy reaches LoadProgress and its Cancel flag flows back to the
                    // source.
                    progressBitmap.Progress += Source_Progress;
                    bitmap.WritePixels(source, source.Bounds(), 0, 0);
                    progressBitmap.Progress -= Source_Progress;

                    // Freezing makes the bitmap usable from the UI-thread continuation and from
                    // later background tasks.
                    bitmap.Freeze();
                    return bitmap;

                }

                if (source.Format.HasAlpha())
                {
                    var background = new ColoredBitmap(source.PixelWidth, source.PixelHeight, Colors.White, source.Format);
                    source = new AlphaCompBitmap(background, source);
                }

                if (source.Format != PixelFormats.Rgb24)
                    source = new IppFormatConvertedBitmap(source, PixelFormats.Rgb24);

                var bitmap2 = new IppMemoryBitmap(source.PixelWidth, source.PixelHeight, source.Format);

                source.FreezeSelfAndAncestors();

                // Pixels are pulled with the full image width and 512 given as the tile dimensions
                // rather than in one request.
                bitmap2.WritePixelsTiled(source, source.Bounds(), 0, 0, source.PixelWidth, 512, null);

                bitmap2.Freeze();
                return bitmap2;

            }, cancellationToken, TaskCreationOptions.LongRunning, _taskScheduler)
                .ContinueWith(antecedant =>
                {
                // Runs on the captured context. A fault records the exception and stops the chain,
                // a cancellation stops it silently, and only success builds the pyramid and
                // continues.
                if (antecedant.IsFaulted)
                {
                    LastError = antecedant.Exception;
                    State = RenderingEngineState.Faulted;
                }
                else if (antecedant.IsCanceled)
                {
                    State = RenderingEngineState.Canceled;
                }
                else
                {
                    // Level 0 is the copied full-resolution bitmap; the other levels are created
                    // later in BeginLoadingFinalizing.
                    ImagePyramid = new BitmapSourcePyramid(antecedant.Result, PyramidStopConditionSize);
                    State = RenderingEngineState.ImageLoaded;
                    BeginLoadingFinalizing();
                }
            }, TaskScheduler.FromCurrentSynchronizationContext()  //Get back on UI thread           
            );
        }

        /// <summary>
        /// Maps each decoder stage's own 0..1 progress into a slice of overall 0..1 progress.
        /// Example: a raw file in Dequantizing at 0.4 gives 0.4 * 0.5 + 0.2 = 0.4, inside its 0.2
        /// to 0.7 slice. Statuses not listed, and senders that aren't BitmapImageEx, report 0.
        /// </summary>
        private void LoadingImage_ProgressChanged(object s, BitmapImageProgressChangedEventArgs a)
        {
            var p = 0.0;

            if (s is BitmapImageEx bitmap)
            {
                if (bitmap.IsRaw)
                {

                    switch (a.Status)
                    {
                        case BitmapImageProgressStatus.DecodingRaw:
                            p = a.Progress * 0.05;
                            break;
                        case BitmapImageProgressStatus.DemosaicingRaw:
                            p = (a.Progress * 0.05) + 0.05;
                            break;
                        case BitmapImageProgressStatus.ConvertingColorSpace:
                            p = (a.Progress * 0.1) + 0.1;
                            break;
                        case BitmapImageProgressStatus.Dequantizing:
                            p = (a.Progress * 0.5) + 0.2;
                            break;
                        case BitmapImageProgressStatus.HueSatLum:
                            p = (a.Progress * 0.1) + 0.7;
                            break;
                        case BitmapImageProgressStatus.NoiseBiletralFilter:
                            p = (a.Progress * 0.1) + 0.8;
                            break;
                        case BitmapImageProgressStatus.ToneCurve:
                            p = (a.Progress * 0.1) + 0.9;
                            break;
                    }
                }
                else
                {
                    // For non-raw files, decoding takes 0 to 0.1, the embedded thumbnail 0.1 to
                    // 0.9 and EXIF rotation 0.9 to 1.
                    switch (a.Status)
                    {
                        case BitmapImageProgressStatus.DecodingGeneric:
                            p = a.Progress * 0.1;
                            break;
                        case BitmapImageProgressStatus.EmbeddedThumbnail:
                            p = a.Progress * 0.8 + 0.1;
                            break;
                        case BitmapImageProgressStatus.ExifRotation:
                            p = a.Progress * 0.1 + 0.9;
                            break;
                    }
                }
            }

            // Whatever a LoadProgress subscriber sets on Cancel is copied back, letting the UI
            // abort decoding.
            a.Cancel = OnLoadProgress(a.Status.ToString(), p);
        }

        /// <summary>
        /// Raises LoadProgress synchronously on the loading thread and returns true when a handler
        /// asked to cancel; with no subscribers it returns the args' default Cancel value.
        /// </summary>
        private bool OnLoadProgress(string description, double progress)
        {
            var args = new ProgressEventArgs(description, progress);
            _loadProgress?.Invoke(this, args);

            return args.Cancel;
        }

        private event TypedEventHandler<RenderingEngine, ProgressEventArgs> _loadProgress;
        /// <summary>
        /// Explicit accessors over the private delegate so OnLoadProgress can invoke it directly.
        /// </summary>
        public event TypedEventHandler<RenderingEngine, ProgressEventArgs> LoadProgress
        {
            add { _loadProgress += value; }
            remove { _loadProgress -= value; }
        }

        public ThumbnailBitmap Thumbnail
        {
            get { return _thumbnail; }
            set { SetAndRaisePropertyChanged(ref _thumbnail, value, nameof(Thumbnail)); }
        }

        public BitmapSourcePyramid ImagePyramid
        {
            get { return _pyramid; }
            set { SetAndRaisePropertyChanged(ref _pyramid, value, nameof(ImagePyramid)); }
        }

        public RenderingEngineState State
        {
            get { return _state; }
            set
            {
                // StateChanged fires only when the value actually changes, so setting the same
                // state twice raises nothing.
                if (SetAndRaisePropertyChanged(ref _state, value, nameof(State)))
                    StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Exception LastError
        {
            get { return _lastError; }
            set { SetAndRaisePropertyChanged(ref _lastError, value, nameof(LastError)); }
        }

        /// <summary>
        /// First step of the file load. It decodes a small thumbnail on _taskScheduler, publishes
        /// it, then chains into BeginLoadImage. The token is taken before the task starts, so a
        /// later cancel of _cts stops a task that hasn't run yet.
        /// </summary>
        private void BeginLoadThumbnail()
        {
            var cancellationToken = _cts.Token;
            State = RenderingEngineState.ThumbnailLoading;

            var task = Task<ThumbnailBitmap>.Factory.StartNew(() =>
            {
                // Uses RequestedLoadingSize (160 px long edge), so something is shown quickly
                // before the full decode.
                return ThumbnailService.GetThumbnail(_inputFileName, RequestedLoadingSize, ThumbnailOptions.Decoding | ThumbnailOptions.Exif);
            }, cancellationToken, TaskCreationOptions.LongRunning, _taskScheduler);

            task.ContinueWith(antecedant =>
            {
                if (antecedant.IsFaulted)
                {
                    LastError = antecedant.Exception;
                    State = RenderingEngineState.Faulted;
                }
                else if (antecedant.IsCanceled)
                {
                    State = RenderingEngineState.Canceled;
                }
                else
                {
                    Thumbnail = antecedant.Result;
                    State = RenderingEngineState.ThumbnailLoaded;
                    // The full decode starts only after the thumbnail succeeded; a faulted or
                    // cancelled thumbnail ends the chain.
                    BeginLoadImage();
                }
            }, TaskScheduler.FromCurrentSynchronizationContext()  //Get back on UI thread           
            );
        }
        /// <summary>
        /// Overridable decode settings. The defaults ask for 8-bit RGB24 sRGB with an opaque white
        /// background, matching what the in-memory LoadAsync path produces.
        /// </summary>
        protected virtual void ConfigureLoadingImage(BitmapImageEx loadingImage)
        {
            loadingImage.AllowTransparency = false;
            loadingImage.PreferredFormat = PixelFormats.Rgb24;
            loadingImage.PreferredColorProfile = ColorProfileSource.sRGB;
            loadingImage.Prefers8BitRaw = true;
            loadingImage.PreferredBitDepth = 8;
            loadingImage.PrefersRgbOrder = true;
            loadingImage.PreferredBackgroundColor = Colors.White;
        }

        /// <summary>
        /// Second step of the file load. It decodes the full image on _taskScheduler with progress,
        /// wraps it in a pyramid on the captured context, then starts finalizing.
        /// </summary>
        private void BeginLoadImage()
        {
            var cancellationToken = _cts.Token;
            State = RenderingEngineState.ImageLoading;

            var task = Task<BitmapImageEx>.Factory.StartNew(() =>
            {
                var loadingImage = new BitmapImageEx();
                // Progress is hooked only between BeginInit and EndInit, where decoding happens,
                // and unhooked before freezing.
                loadingImage.ProgressChanged += LoadingImage_ProgressChanged;

                loadingImage.BeginInit();
                ConfigureLoadingImage(loadingImage);

                loadingImage.FileName = _inputFileName;

                loadingImage.EndInit();
                loadingImage.ProgressChanged -= LoadingImage_ProgressChanged;

                // Frozen so the decoded image can be handed from the loading thread to the
                // UI-thread continuation.
                loadingImage.Freeze();

                return loadingImage;

            }, cancellationToken, TaskCreationOptions.LongRunning, _taskScheduler);

            task.ContinueWith(antecedant =>
            {
                if (antecedant.IsFaulted)
                {
                    LastError = antecedant.Exception;
                    State = RenderingEngineState.Faulted;
                }
                else if (antecedant.IsCanceled)
                {
                    State = RenderingEngineState.Canceled;
                }
                else
                {
                    ImagePyramid = new BitmapSourcePyramid(antecedant.Result, PyramidStopConditionSize);
                    State = RenderingEngineState.ImageLoaded;
                    BeginLoadingFinalizing();
                }
            }, TaskScheduler.FromCurrentSynchronizationContext()  //Get back on UI thread           
            );
        }

        /// <summary>
        /// Last load step. On _taskScheduler it fills the remaining pyramid levels and runs sky
        /// segmentation, then sets Ready, the only state in which RenderAsync renders.
        /// </summary>
        private void BeginLoadingFinalizing()
        {
            var cancellationToken = _cts.Token;
            State = RenderingEngineState.ImageFinalizing;

            var task = Task.Factory.StartNew(() =>
            {
                // Level 0 already exists, so creation starts at 1. Cancellation is checked before
                // each level, so a cancel stops between levels and ends in the Canceled state.
                for (int l = 1; l < ImagePyramid.MaxLevels; ++l)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    ImagePyramid.CreateNextLevel(IppiInterpolationType.InterCubic2PCatmullRom);
                }

                // Segmentation runs on the same background thread after the pyramid is complete,
                // so Ready is never set before Mask, IsSkyMaskValid, SkyCoverage and SkyColor are
                // known.
                OnAdditionalPreProcessingSteps(); ;

            }, cancellationToken, TaskCreationOptions.LongRunning, _taskScheduler);

            task.ContinueWith(antecedant =>
            {
                if (antecedant.IsFaulted)
                {
                    LastError = antecedant.Exception;
                    State = RenderingEngineState.Faulted;
                }
                else if (antecedant.IsCanceled)
                {
                    State = RenderingEngineState.Canceled;
                }
                else
                {
                    State = RenderingEngineState.Ready;                   
                }
            }, TaskScheduler.FromCurrentSynchronizationContext()  //Get back on UI thread           
            );
        }

        /// <summary>
        /// Base used in RenderAsync to turn zoom into a level: with Rate 2, zoom 0.25 gives
        /// round(-log2 0.25) = 2. Changing it shifts which level is picked, not the levels
        /// themselves.
        /// </summary>
        public double Rate
        {
            get { return _rate; }
            set { _rate = value; }
        }

        public IppMemoryBitmap Mask
        {
            get { return _mask; }
            set { SetAndRaisePropertyChanged(ref _mask, value, nameof(Mask)); }
        }

        /// <summary>
        /// Builds the full-resolution sky Mask (Gray8, same size as level 0) and decides whether it
        /// is usable. A single-colour image skips the model entirely and gets an all-255 mask
        /// marked invalid.
        /// </summary>
        protected void OnAdditionalPreProcessingSteps()
        {
            var st1_timer = Stopwatch.StartNew();
            var bitmap = ImagePyramid[0];
            // One histogram of level 0; the number of non-empty bins per channel shows whether the
            // image has only one colour.
            bitmap.ComputeHistogram(256, out var r, out var g, out var b, out var _);
            st1_timer.Stop();

            var mask = new IppMemoryBitmap(bitmap.PixelWidth, bitmap.PixelHeight, PixelFormats.Gray8);
            var rCount = r.Count(n => n > 0);
            var gCount = g.Count(n => n > 0);
            var bCount = b.Count(n => n > 0);

            // Exactly one occupied bin in each channel means every pixel has the same colour, so
            // segmentation is skipped.
            if(rCount == 1 && gCount == 1 && bCount == 1)
            {
                IPP.Set_8u_C1R(255, mask.Buffer, mask.Stride, mask.Bounds());
                mask.Freeze();
                Mask = mask;
                IsSkyMaskValid = false;
                return;
            }

            var st2_timer = Stopwatch.StartNew();
            // A new model instance is created from the module's Models folder on every call and
            // kept in _skyReplacement.
            _skyReplacement = new Telranix.SolneVo.Imaging.AI.SkyReplacement(Path.Combine(DirectoryHelper.ModulesDirectory, "SkyReplacement", "Models"));
            // Segmentation writes straight into the mask buffer, with no post-processing
            // requested.
            _skyReplacement.Segment(bitmap.Buffer, bitmap.Stride, bitmap.PixelWidth, bitmap.PixelHeight, mask.Buffer, mask.Stride,
                    Telranix.SolneVo.Imaging.AI.SkyReplacement.PostProcessing.NONE);
            st2_timer.Stop();

            // Frozen before being published, because Mask is later read by render tasks on other
            // threads.
            mask.Freeze();
            Mask = mask;


            mask.ComputeHistogram(256, out var maskR, out var _, out _, out _);
            // The mask counts as valid only when more than 1% of pixels fall in each half of the
            // range. Example: 1000 x 800 pixels gives a threshold of round(8000) = 8000, so over
            // 8000 values below 128 and over 8000 at or above 128 are needed.
            var maskThs = (int)Math.Round(mask.PixelCount() * 0.01);
            IsSkyMaskValid = maskR.Take(128).Sum() > maskThs && maskR.Skip(128).Sum() > maskThs;

            // SkyCoverage and SkyColor are set only for a valid mask. RenderAsync reads them only
            // when the mask is valid or a trimap replaces them, so their defaults are never used.
            if (IsSkyMaskValid)
            {
                // We found sky pixels, compute some stats regarding colors and border
                SkyCoverage = ComputeTopThreshold(mask);
                SkyColor = ComputeSkyColor(bitmap, mask);
            }
        }

        public bool IsSkyMaskValid
        {
            get { return _skyMaskValid; }
            private set { _skyMaskValid = value; }
        }

        /// <summary>
        /// Scans rows from the bottom up, counting rows whose bytes are all 255, and stops at the
        /// first row holding any other value. It returns the fraction of height from the top down
        /// to that row. Example: height 100 with the bottom 40 rows all 255 gives (100 - 40) / 100
        /// = 0.6. If the bottom row already has a non-255 byte the result is 1.0; an all-255 mask
        /// gives 0.
        /// </summary>
        private unsafe double ComputeTopThreshold(IppImage mask)
        {
            var count = 0;
            var row = mask.Height - 1;
            while (row >= 0)
            {
                // Reads one byte per column from the start of each row, so the image is treated as
                // single-channel.
                var rowPtr = (byte*)mask[0, row];
                var isSky = false;
                for (int j = 0; j < mask.Width; j++) // Check the row
                {
                    if (rowPtr[j] != 255)
                    {
                        isSky = true;
                        break;
                    }
                }
                // If not found, search on the next row
                if (isSky)
                    break; // We found the first sky pixel, so we stop
                row--;
                count++;
            }
            return (double)(mask.Height - count) / mask.Height;
        }

        /// <summary>
        /// Wraps a BitmapSource for the unsafe scan and releases the wrapper once the threshold is
        /// computed.
        /// </summary>
        private double ComputeTopThreshold(BitmapSource mask)
        {
            using (var ipp = IppImage.Create(mask))
            {
                return ComputeTopThreshold(ipp);
            }
        }

        /// <summary>
        /// Weighted mean colour. The first argument is read as three bytes per pixel and the second
        /// as one byte per pixel, and each pixel's RGB is weighted by 1 - value / 255 from the
        /// second image. A byte of 0 counts fully and 255 not at all. Example: bytes 0 and 255 on
        /// two pixels give exactly the first pixel's colour. Both images must have the second
        /// image's width and height.
        /// </summary>
        private unsafe Color ComputeSkyColor(IppMemoryBitmap mask, IppImage imgs)
        {
            double r = 0.0;
            double g = 0.0;
            double b = 0.0;
            double weight = 0.0;
            for (int j = 0; j < imgs.Height; j++)
            {
                var mPtr = (byte*)mask.BufferAt(0, j);
                var sPtr = (byte*)imgs[0, j];
                for (int i = 0; i < imgs.Width; i++)
                {
                    var ww = 1.0 - (*(sPtr++) / 255.0); 
                    r += ww * *(mPtr++);
                    g += ww * *(mPtr++);
                    b += ww * *(mPtr++);
                    weight += ww;

                }
            }
            // If every weight byte is 255 the total weight stays 0, the sums stay 0 and the result
            // is black.
            if (weight > 0.0)
            {
                r = r / weight;
                g = g / weight;
                b = b / weight;
            }
            return Color.FromRgb((byte)Math.Round(r), (byte)Math.Round(g), (byte)Math.Round((b)));
        }
        /// <summary>
        /// Overload for a BitmapSource second argument; the wrapper lives only for the computation.
        /// </summary>
        private Color ComputeSkyColor(IppMemoryBitmap mask, BitmapSource img)
        {
            using (var ipp = IppImage.Create(img))
            {
                return ComputeSkyColor(mask, ipp);
            }
        }

        /// <summary>
        /// Written by OnAdditionalPreProcessingSteps. SkyCoverage feeds SkyBitmap as border data
        /// when no trimap is used; SkyColor drives foreground adaptation.
        /// </summary>
        internal double SkyCoverage { get; set; }
        internal Color SkyColor { get; set; }

        /// <summary>
        /// Renders the visible area at the pyramid level matching zoomFactor and raises
        /// RenderCompleted on the calling context with the cropped result and a thumbnail. Calls
        /// before Ready, or with an empty area, do nothing. Each call supersedes the previous one
        /// through cancellation and the request index. visibleArea is in level-0 pixel coordinates.
        /// </summary>
        public void RenderAsync(Settings settings, WriteableBitmap trimap, double zoomFactor, Rect visibleArea, bool isDragging = false)
        {
            if (State != RenderingEngineState.Ready)
                return;

            if (visibleArea.IsEmpty || visibleArea.Width == 0 || visibleArea.Height == 0)
                return;

            // Cancelling the old source makes queued or running renders using its token stop or be
            // skipped, and their results are never delivered.
            _cts.Cancel();
            _cts = new CancellationTokenSource(); //Reset the current CTS so that the "pending" operations are forgotten
            _renderRequestIndex += 1;

            var cancellationToken = _cts.Token;
            // The new request index now differs from the latest rendered one, so IsProcessing
            // turns true.
            UpdateProcessingState();

            // Zoom maps to a level through Rate and is clamped to existing levels. Example: zoom 1
            // gives level 0, zoom 0.3 with Rate 2 gives round(1.74) = 2, and zoom 2 gives -1,
            // clamped to 0.
            var levelOfQuality = (int)Math.Round(-Math.Log(zoomFactor, Rate));
            levelOfQuality = IntHelper.Clamp(levelOfQuality, 0, ImagePyramid.LevelCount - 1);
            var bitmap = ImagePyramid[levelOfQuality];

            // Width and height ratios are taken from the actual level sizes, so rounding in the
            // pyramid's dimensions is respected.
            var pyramidLevelRatio = (double)ImagePyramid[levelOfQuality].PixelWidth / ImagePyramid[0].PixelWidth;
            var r = (double)ImagePyramid[levelOfQuality].PixelHeight / ImagePyramid[0].PixelHeight;

            var visibleClippedArea = visibleArea;
            // Converts the level-0 visible area into the chosen level's coordinates; the ROI is
            // then rounded and clipped to that level's bounds.
            visibleClippedArea.Scale(pyramidLevelRatio, r);

            var roi = visibleClippedArea.AsInt32RectRound().Intersect(bitmap.Bounds());

            // The trimap WriteableBitmap is read only here on the calling thread (also by
            // ComputeTopThreshold below); the background task uses only trimapMask.
            var trimapMask = IppImage.Create(trimap);
        

            var hasPredefinedBorderData = settings.Trimap.ReallyUseTrimap();
            // With a trimap, the sky border comes from the trimap's rows instead of the
            // segmentation result.
            var borderData = hasPredefinedBorderData ? ComputeTopThreshold(trimap) : SkyCoverage;

            // Compute matting parameters
            var edgeSmoothPrecision = (int)(settings.Edge.Smoothing * 100.0 * pyramidLevelRatio);

            // Compute thumb stuff
            var scalePerPreview = RequestedThumbnailSize.ComputeScale(ImagePyramid[0].PixelWidth, ImagePyramid[0].PixelHeight);

            // Thumbnail level uses base 2 regardless of Rate. Example: a scale of 0.125 gives
            // level 3, clamped to the levels that exist.
            var levelOfQualityPerPreview = (int)Math.Round(-Math.Log(scalePerPreview, 2.0));
            levelOfQualityPerPreview = IntHelper.Clamp(levelOfQualityPerPreview, 0, ImagePyramid.LevelCount - 1);

            // Shortcut for when thumbnail is of the same dimension than the image, to avoid computing everything twice
            var noNeedToRecomputeThumbnail = visibleArea.AsInt32Rect() == ImagePyramid.Size.AsRect();
            var thumbBitmap = ImagePyramid[levelOfQualityPerPreview];

            // Edge smoothing is scaled by the thumbnail scale, the same way the main radius is
            // scaled by the level ratio.
            var thumbEdgeSmoothPrecision = (int)(settings.Edge.Smoothing * 100.0 * scalePerPreview);

            // Everything below runs on _renderTaskScheduler. The settings object is read here, so
            // it must not change while the render runs.
            var task = Task.Factory.StartNew(() =>
            {
                // Read again inside the task.
                var useTrimap = settings.Trimap.ReallyUseTrimap();

                bool trimapContainsZeros = false, trimapContainsFullWhite = false, trimapHasTransition = false;
                if (useTrimap)
                {

                    // Only the red channel of the trimap is examined. The three flags come from
                    // the counts of values 0, 255 and 128.
                    trimapMask.Histogram(256, out var _r, out var _g, out var _b, out var _a);
                    // Despite the names, the first flag is true when no pixel is 0 and the second
                    // when no pixel is 255. A transition needs both 0 and 255 present plus some
                    // 128 values.
                    trimapContainsZeros = _r[0] == 0;
                    trimapContainsFullWhite = _r[255] == 0;
                    trimapHasTransition = !trimapContainsZeros && !trimapContainsFullWhite &&  _r[128] > 0;
                }
                else
                {
                    // Without a trimap, an invalid sky mask takes the first shortcut below and
                    // returns the original image.
                    trimapContainsZeros = !IsSkyMaskValid;
                }

                // Pull the sky item
                var skyItem = DataSource<SkyDataSource, SkyDataItem>.Items.FirstOrDefault(s => s.UniqueId == settings.Sky.SkyId);

                // Shortcut whenever possible
                if (trimapContainsZeros)
                {
                    // No 0 values (or no valid mask): the source level is returned as is, cropped
                    // to the ROI.
                    return CreateFinalResult(bitmap, roi, thumbBitmap);
                }
                else if (trimapContainsFullWhite)
                {
                    // No 255 values: the whole frame becomes the transformed sky texture, with 1.0
                    // as border data and no matting or compositing. Without a selected sky item
                    // the original is returned.
                    if (skyItem != null)
                    {
                        // Make the sky texture
                        var skyTextureSize = skyItem.Size;
                        var skyModel = new SkyModel(skyItem.FullPath, (int)skyTextureSize.Width, (int)skyTextureSize.Height)
                        {
                            Exposure = settings.Sky.Exposure,
                            Temperature = settings.Sky.Temperature
                        };

                        // Wrap and transform the sky texture
                        var sky = new SkyBitmap(skyModel, bitmap.PixelWidth, bitmap.PixelHeight, bitmap.Format, 1.0, settings.Sky.Flip,
                            settings.Sky.Scale, settings.Sky.HorizontalOffset, settings.Sky.VerticalOffset);

                        // A null thumbSky makes CreateFinalResult derive the thumbnail from the
                        // cropped sky.
                        BitmapSource thumbSky = null;
                        if (!noNeedToRecomputeThumbnail)
                        {
                            thumbSky = new SkyBitmap(skyModel, thumbBitmap.PixelWidth, thumbBitmap.PixelHeight, thumbBitmap.Format, 1.0, settings.Sky.Flip,
                                 settings.Sky.Scale, settings.Sky.HorizontalOffset, settings.Sky.VerticalOffset);
                        }

                        return CreateFinalResult(sky, roi, thumbSky);
                    }
                    else
                        return CreateFinalResult(bitmap, roi, thumbBitmap);
                }

                // Default case, do the full blown computation
                BitmapSource matting = null;
                // The main result and the thumbnail each get their own matting chain at their own
                // level.
                BitmapSource thumbMatting = null;

                // Trimap path: matting comes from the trimap, optionally refined, and is cached
                // across renders. The mask path below resamples the segmentation Mask instead.
                if (useTrimap)
                {
                    SubpartCachedBitmap cachedMatting = null;
                    IppMemoryBitmap cachedThumbMatting = null;

                    // The lock covers both reading and replacing _mattingCache, since render tasks
                    // on different threads can reach it.
                    lock (_mattingCacheSync)
                    {
                        if (_mattingCache != null)
                        {
                            var inflation = default(Int32Thickness);
                            // The ROI is widened by 100 pixels, within image bounds, so the cached
                            // region also covers pixels just outside the visible area.
                            var roiWithEdgeSmooth = roi.SafeInflate(100, bitmap.Size(), out inflation);
                            // Reuse needs the same level size, the same trimap version and a
                            // cached region that contains the widened ROI; anything else disposes
                            // the cache and rebuilds.
                            if (_mattingCache.CanReuse(bitmap.Size(), settings.Trimap.TrimapVersion, roiWithEdgeSmooth))
                            {
                                cachedMatting = _mattingCache.Matting;
                                cachedThumbMatting = _mattingCache.ThumbMatting;
                            }
                            else
                            {
                                _mattingCache.Dispose();
                                _mattingCache = null;
                            }
                        }
                    }

                    if (cachedMatting == null)
                    {
                        // Nearest-neighbour resizing keeps the trimap's discrete values instead of
                        // blending them into new ones.
                        if (levelOfQuality != 0)
                        {
                            matting = new ResizedBitmap(new IppImageBitmap(trimapMask), bitmap.PixelWidth, bitmap.PixelHeight, IppiInterpolationType.InterNearest);
                        }
                        else
                        {
                            matting = new IppImageBitmap(trimapMask);
                        }

                        // Only trimaps with 0, 255 and 128 values get the global matting
                        // refinement; others are used directly.
                        if (trimapHasTransition)
                        {
                            // Iterations scale with the level. Example: ratio 0.5 gives
                            // Math.Round(4.5) = 4, because Math.Round rounds halves to even.
                            matting = new MyGlobalMattingBitmap(bitmap, matting, cancellationToken)
                            {
                                ExpandKnownRegionsIterations = (int)Math.Round(9.0 * pyramidLevelRatio),
                            };
                        }

                        // Decorate to create a region based cache, so only the region of interest will be recomputed
                        matting = new SubpartCachedBitmap(matting, roi, 200);
                        // Frozen so the matting can be cached and read by later render tasks on
                        // other threads.
                        matting.Freeze();

                        // The thumbnail matting uses the thumbnail level and two refinement
                        // iterations, and is copied into an IppMemoryBitmap so the cache keeps
                        // finished pixels.
                        if(!noNeedToRecomputeThumbnail)
                        {
                            if (levelOfQualityPerPreview != 0)
                            {
                                thumbMatting = new ResizedBitmap(new IppImageBitmap(trimapMask), thumbBitmap.PixelWidth, thumbBitmap.PixelHeight, IppiInterpolationType.InterNearest);
                            }
                            else
                            {
                                thumbMatting = new IppImageBitmap(trimapMask);
                            }

                            if (trimapHasTransition)
                            {
                                thumbMatting = new MyGlobalMattingBitmap(thumbBitmap, thumbMatting, cancellationToken)
                                {
                                    ExpandKnownRegionsIterations = (int)Math.Round(9.0 * pyramidLevelRatio),
                                    Iterations = 2
                                };
                            }
                            thumbMatting = new IppMemoryBitmap(thumbMatting);
                            thumbMatting.Freeze();
                        }

                        lock (_mattingCacheSync)
                        {
                            // The new cache holds the main matting and, when built, the thumbnail
                            // matting under the current trimap version.
                            _mattingCache = new MattingCache(matting as SubpartCachedBitmap, null, settings.Trimap.TrimapVersion);
                            if (thumbMatting != null)
                            {
                                _mattingCache.ThumbMatting = thumbMatting as IppMemoryBitmap;
                            }
                        }
                    }
                    else
                    {
                        matting = cachedMatting;

                        // On a cache hit the main matting is reused as is; the thumbnail matting
                        // is built and stored only if the cache lacks it and a separate thumbnail
                        // is needed.
                        if (!noNeedToRecomputeThumbnail && cachedThumbMatting == null)
                        {
                            if (levelOfQualityPerPreview != 0)
                            {
                                thumbMatting = new ResizedBitmap(new IppImageBitmap(trimapMask), thumbBitmap.PixelWidth, thumbBitmap.PixelHeight, IppiInterpolationType.InterNearest);
                            }
                            else
                            {
                                thumbMatting = new IppImageBitmap(trimapMask);
                            }

                            if (trimapHasTransition)
                            {
                                thumbMatting = new MyGlobalMattingBitmap(thumbBitmap, thumbMatting, cancellationToken)
                                {
                                    ExpandKnownRegionsIterations = (int)Math.Round(9.0 * pyramidLevelRatio),
                                    Iterations = 2
                                };
                            }

                            thumbMatting = new IppMemoryBitmap(thumbMatting);
                            thumbMatting.Freeze();

                            lock (_mattingCacheSync)
                            {
                                // The thumbnail matting is stored back into the shared cache and
                                // into the local used just below.
                                _mattingCache.ThumbMatting = cachedThumbMatting = thumbMatting as IppMemoryBitmap;
                            }
                        }

                        // Leaves thumbMatting null when no separate thumbnail is needed and none
                        // was cached.
                        thumbMatting = cachedThumbMatting;
                    }
                }
                else
                {
                    // Mask path: the full-resolution Mask is resampled to the chosen level with
                    // InterSuper, and to the thumbnail level with InterLinear; level 0 uses Mask
                    // directly.
                    if (levelOfQuality != 0)
                    {
                        matting = new ResizedBitmap(Mask, bitmap.PixelWidth, bitmap.PixelHeight, IppiInterpolationType.InterSuper);
                    }
                    else
                    {
                        matting = Mask;
                    }

                    if (!noNeedToRecomputeThumbnail)
                    {
                        if (levelOfQualityPerPreview != 0)
                        {
                            thumbMatting = new ResizedBitmap(Mask, thumbBitmap.PixelWidth, thumbBitmap.PixelHeight, IppiInterpolationType.InterLinear);
                        }
                        else
                        {
                            thumbMatting = Mask;
                        }
                    }

                    // Decorate to create a region based cache, so only the region of interest will be recomputed
                    matting = new SubpartCachedBitmap(matting, roi, 200);
                    matting.Freeze();

                    if (!noNeedToRecomputeThumbnail)
                    {
                        // Wrapped with its full bounds and a 0 margin, so the whole thumbnail
                        // region is covered.
                        thumbMatting = new SubpartCachedBitmap(thumbMatting, thumbMatting.Bounds(), 0);
                        thumbMatting.Freeze();
                    }
                }

                // Edge filtered matting
                if (edgeSmoothPrecision > 0)
                {
                    // Edge-aware smoothing guided by the image at the same level; it is skipped
                    // when the scaled precision rounds down to 0.
                    matting = new EdgeAwareFilteredBitmap(matting, bitmap, edgeSmoothPrecision, 0.0001, 1, cancellationToken);
                }

                // The thumbnail gets its own precision from scalePerPreview, so it can be skipped
                // independently of the main result.
                if(!noNeedToRecomputeThumbnail && thumbEdgeSmoothPrecision > 0)
                {
                    thumbMatting = new EdgeAwareFilteredBitmap(thumbMatting, thumbBitmap, thumbEdgeSmoothPrecision, 0.0001, 1, cancellationToken);
                }

                // Contrast ajustment
                if (settings.Edge.Contrast > 0.0)
                {
                    // Contrast is applied to both mattings with the same amount.
                    matting = new ContrastBitmap(matting, settings.Edge.Contrast, cancellationToken);
                    if(!noNeedToRecomputeThumbnail)
                    {
                        thumbMatting = new ContrastBitmap(thumbMatting, settings.Edge.Contrast, cancellationToken);
                    }
                }

                // Composition
                BitmapSource composition = bitmap;
                // These stay the plain level images only if no branch below replaces them.
                BitmapSource thumbComposition = thumbBitmap;

                // With a sky item, the matting blends the image with the transformed sky texture;
                // without one, the image is blended with plain white.
                if (skyItem != null)
                {
                    // Make the sky texture
                    var skyTextureSize = skyItem.Size;
                    var skyModel = new SkyModel(skyItem.FullPath, (int)skyTextureSize.Width, (int)skyTextureSize.Height)
                    {
                        Exposure = settings.Sky.Exposure,
                        Temperature = settings.Sky.Temperature
                    };

                    // Without a trimap the colour from preprocessing is used. With a trimap it is
                    // recomputed from the trimap-based matting, on the thumbnail level when one
                    // exists, since that is smaller to scan.
                    var skyColor = SkyColor;
                    if (useTrimap)
                    {
                        if (noNeedToRecomputeThumbnail)
                        {
                            skyColor = ComputeSkyColor(bitmap, matting);
                        }
                        else
                        {
                            skyColor = ComputeSkyColor(thumbBitmap, thumbMatting);
                        }
                    }

                    // Wrap and transform the sky texture
                    var sky = new SkyBitmap(skyModel, bitmap.PixelWidth, bitmap.PixelHeight, bitmap.Format, borderData, settings.Sky.Flip,
                        settings.Sky.Scale, settings.Sky.HorizontalOffset, settings.Sky.VerticalOffset);

                    // Decontamination comes from the edge settings and is copied to the thumbnail
                    // composition.
                    var cm = new CompositionBitmap(bitmap, matting, sky, cancellationToken)
                    {
                        Decontaminate = settings.Edge.Decontaminate,
                    };
                    
                    // the following should be:
                    //       rgbY = Sky_0_1 * (rgbX/skyColor) + (1-Sky_0_1) * rgbX 
                    //            = (Sky_0_1 * (rgbX / skyColor)) + (1-Sky_0_1) * rgbX  
                    //            = (1-Sky_0_1+Sky_0_1 * (rgbX / skyColor)) * rgbX
                    //            = (1-Sky_0_1+Sky_0_1 * (rgbX * (1/skyColor)) * rgbX
                    // in order to use this formula in the backend having to change only diagonal skyColor we use:
                    //       rgbY = Sky_0_1 * (rgbX/skyColor) + (1-Sky_0_1) * rgbX 
                    //            = (Sky_0_1 * (rgbX * SCALE))  + (1-Sky_0_1) * rgbX   where diag(SCALE) = (1/skyColor)
                    //            = Sky_0_1 * SCALE * rgbX      + (1-Sky_0_1)  * Id * rgbX
                    //            = [Sky_0_1 * SCALE + (1-Sky_0_1) * Id] * rgbX
                    // where:
                    // Sky_0_1    is the matting map (between 0.0 .. 1.0)
                    // SCALE      is the mult diag matrix of the sky scale color
                    // Id         is the identity diagonal matrix
                    if (settings.Sky.ForegroundAdaptation > 0.0 )
                    {
                        // Foreground scaling needs the sky item's mean colour; without it the
                        // scale factors keep their defaults.
                        if (skyItem.MeanColor != null)
                        {
                            // Ratio of the new sky's mean to the detected sky colour per channel;
                            // the tiny offset prevents division by zero for a black channel.
                            var invSkyColorR = skyItem.MeanColor.Value.R / (float)(skyColor.R + 0.00001);
                            var invSkyColorG = skyItem.MeanColor.Value.G / (float)(skyColor.G + 0.00001);
                            var invSkyColorB = skyItem.MeanColor.Value.B / (float)(skyColor.B + 0.00001);

                            // Dividing by the largest ratio makes the strongest channel 1 and the
                            // others smaller. Example: sky mean (200, 200, 100) over detected
                            // (100, 100, 100) gives ratios 2, 2, 1, normalised to 1, 1, 0.5 before
                            // blending from 1 by ForegroundAdaptation.
                            var maxInvSkyColor = Math.Max(invSkyColorR, Math.Max(invSkyColorG, invSkyColorB));

                            // We use the inverse of the sky color instead, to saturate colors: rgb * (1/skyColor)
                            cm.FgdScaleR = MathHelper.Lerp(1, invSkyColorR / maxInvSkyColor, settings.Sky.ForegroundAdaptation);
                            cm.FgdScaleG = MathHelper.Lerp(1, invSkyColorG / maxInvSkyColor, settings.Sky.ForegroundAdaptation);
                            cm.FgdScaleB = MathHelper.Lerp(1, invSkyColorB / maxInvSkyColor, settings.Sky.ForegroundAdaptation);
                        }
                    }

                    // The thumbnail composition copies the computed scale factors, so both results
                    // are adapted the same way.
                    composition = cm;
                    if(!noNeedToRecomputeThumbnail)
                    {
                        var thumbSky = new SkyBitmap(skyModel, thumbBitmap.PixelWidth, thumbBitmap.PixelHeight, thumbBitmap.Format, borderData, settings.Sky.Flip,
                                                     settings.Sky.Scale, settings.Sky.HorizontalOffset, settings.Sky.VerticalOffset);
                        thumbComposition = new CompositionBitmap(thumbBitmap, thumbMatting, thumbSky, cancellationToken)
                        {
                            FgdScaleR = cm.FgdScaleR,
                            FgdScaleG = cm.FgdScaleG,
                            FgdScaleB = cm.FgdScaleB,
                            Decontaminate = settings.Edge.Decontaminate
                        };
                    }
                }
                else
                {
                    // No sky chosen: the matting blends the image with white.
                    composition = new CompositionBitmap(bitmap, matting, Colors.White, cancellationToken)
                    {
                        Decontaminate = settings.Edge.Decontaminate
                    };
                    if(!noNeedToRecomputeThumbnail)
                    {
                        thumbComposition = new CompositionBitmap(thumbBitmap, thumbMatting, Colors.White, cancellationToken)
                        {
                            Decontaminate = settings.Edge.Decontaminate
                        };
                    }
                }

                // Passing null when the view covers the whole image makes CreateFinalResult shrink
                // the main result into the thumbnail.
                return CreateFinalResult(composition, roi, noNeedToRecomputeThumbnail ? null : thumbComposition);

            }, cancellationToken, TaskCreationOptions.None, _renderTaskScheduler);

            // Captured now because _renderRequestIndex is bumped again by any later call before
            // this continuation runs.
            var renderRequestIndex = _renderRequestIndex;

            // This continuation also runs for cancelled or faulted renders, so the processing
            // state is always updated. An older render finishing after a newer request leaves the
            // indices different and IsProcessing true.
            task.ContinueWith(antecedant =>
            {
                // Task is done
                _latestRenderedIndex = renderRequestIndex;
                UpdateProcessingState();

                // Only successful renders raise RenderCompleted. Timestamp and Token let
                // subscribers drop results superseded by a newer request.
                if (!antecedant.IsCanceled && !antecedant.IsFaulted)
                {
                    var renderedBitmap = antecedant.Result.Item1;
                    var args = new RenderCompletedEventArgs(settings)
                    {
                        RenderedBitmap = renderedBitmap,
                        Thumbnail = antecedant.Result.Item2,
                        Timestamp = renderRequestIndex,
                        VisibleArea = visibleArea,
                        Token = cancellationToken
                    };
                    RenderCompleted?.Invoke(this, args);
                }
            }, TaskScheduler.FromCurrentSynchronizationContext()  //Get back on UI thread           
            );
        }

        /// <summary>
        /// True exactly when the latest request has not yet been marked as rendered.
        /// </summary>
        private void UpdateProcessingState()
        {
            IsProcessing = _renderRequestIndex != _latestRenderedIndex;
        }

        /// <summary>
        /// ProcessingChanged fires only on a real change, with the new value.
        /// </summary>
        public bool IsProcessing
        {
            get { return _isProcessing; }
            set
            {
                if (SetAndRaisePropertyChanged(ref _isProcessing, value, nameof(IsProcessing)))
                    ProcessingChanged?.Invoke(this, value);
            }
        }

        public event EventHandler<bool> ProcessingChanged;

        /// <summary>
        /// Produces the frozen ROI crop of a render result plus a thumbnail. Reading pixels here
        /// runs the whole wrapped chain, on the render thread. Both results carry the level-0
        /// pyramid size as the original image size.
        /// </summary>
        private Tuple<BitmapSource, ThumbnailBitmap> CreateFinalResult(BitmapSource matting, Int32Rect roi, BitmapSource thumbSource)
        {
            BitmapSource roimatting;
            // Sources that expose a buffer are cropped as a view; others are copied into a new
            // IppMemoryBitmap for just the ROI.
            if (matting.TryGetBuffer(out var _, out var _)) // shortcut for ipp memory bitmaps
                roimatting = new CroppedBitmap(matting, roi);
            else
                roimatting = new IppMemoryBitmap(matting, roi);

            // Results are handed to the UI-thread continuation, so they must be frozen to be read
            // there.
            roimatting.Freeze();

            ThumbnailBitmap thumbnail;
            // A separate thumbnail source is used as is. Otherwise the cropped result is shrunk to
            // RequestedThumbnailSize with InterSuper.
            if (thumbSource != null)
            {
                // We return the pre-computed thumb
                thumbnail = new ThumbnailBitmap(thumbSource, ImagePyramid.Width, ImagePyramid.Height, 96.0, 96.0);
            }
            else
            {
                // We need to compute the thumb here
                RequestedThumbnailSize.ComputeSize(roimatting.PixelWidth, roimatting.PixelHeight, out var rw, out var rh);
                thumbnail = new ThumbnailBitmap(
                    new ResizedBitmap(roimatting, rw, rh, IppiInterpolationType.InterSuper), ImagePyramid.Width, ImagePyramid.Height, 96.0, 96.0);
             }

            thumbnail.Freeze();

            return new Tuple<BitmapSource, ThumbnailBitmap>(roimatting, thumbnail);
        }


        #region Matting cache

        /// <summary>
        /// Guards every read and replacement of _mattingCache from render tasks.
        /// </summary>
        private object _mattingCacheSync;
        private MattingCache _mattingCache;

        /// <summary>
        /// Holds the trimap-based matting of one pyramid level, plus an optional thumbnail matting,
        /// for one trimap version. It owns both and disposes them together.
        /// </summary>
        public class MattingCache : Telranix.SolneVo.Core.DisposableObject
        {
            private SubpartCachedBitmap _matting;
            private IppMemoryBitmap _thumbMatting;
            private int _trimapVersion;

            public MattingCache(SubpartCachedBitmap matting, IppMemoryBitmap thumbMatting, int trimapVersion)
            {
                _matting = matting;
                _thumbMatting = thumbMatting;
                _trimapVersion = trimapVersion;
            }
            public SubpartCachedBitmap Matting => _matting;
            /// <summary>
            /// Settable so a thumbnail matting can be added to an existing cache entry on a later
            /// render.
            /// </summary>
            public IppMemoryBitmap ThumbMatting
            {
                get { return _thumbMatting; }
                set { _thumbMatting = value; }
            }

            /// <summary>
            /// All three conditions must hold: the same level size, the same trimap version, and a
            /// cached region containing the requested rectangle. A change of zoom level, an edited
            /// trimap or a pan beyond the cached region forces a rebuild.
            /// </summary>
            public bool CanReuse(Int32Size imageSize, int trimapVersion, Int32Rect roi)
            {
                if (_matting.Size() != imageSize)
                    return false;

                if (_trimapVersion != trimapVersion)
                    return false;

                if (!_matting.AvailableRect.Contains(roi))
                    return false;

                return true;
            }

            /// <summary>
            /// Disposes the main matting unconditionally and the thumbnail matting only when one
            /// was set.
            /// </summary>
            protected override void DisposeManagedResources()
            {
                _matting.Dispose();
                _thumbMatting?.Dispose();

                base.DisposeManagedResources();
            }
        }

        #endregion
    }
}
