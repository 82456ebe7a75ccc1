/*
 * Loads an image for editing in stages and exposes the results as bindable properties. From a file
 * name, a thumbnail is read first, and its completion starts the full decode. From an existing
 * bitmap, a given thumbnail is shown at once, and the bitmap is flattened to Rgb24 and copied.
 * Work runs as long-running tasks on the engine's own scheduler. Each continuation runs on the
 * synchronization context current when it was attached, where it sets Image, OriginalImage and the
 * other results before moving State, which raises StateChanged. Decode progress is rescaled and
 * forwarded through LoadProgress, whose handlers can ask to cancel.
 */
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Controls.Threading;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.PhotoStudio.Controls;
using CommunityToolkit.Mvvm.Input;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.OpenCV;
using Size = System.Windows.Size;


using System.Windows.Threading;
using System.Runtime.CompilerServices;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models
{
    public class RenderingEngine : NotificationObject
    {
        /// <summary>
        /// Target size passed to the thumbnail service by LoadThumbnailAsync for the first, quick
        /// preview.
        /// </summary>
        public static ImageLength RequestedLoadingSize = new ImageLength(ImageLengthType.Width, 160d, true);

        public static ImageLength RequestedThumbnailSize = new ImageLength(ImageLengthType.Width, 384d, true);
        public static ImageLength RequestedPreviewSize = new ImageLength(ImageLengthType.Scale, 1, true);

        protected readonly TaskScheduler _taskScheduler;
        /// <summary>
        /// Its token is handed to every StartNew here; if it is canceled before a task starts, the
        /// task never runs and its continuation reports Canceled.
        /// </summary>
        protected CancellationTokenSource _cts;

        /// <summary>
        /// Set by LoadAsync(string) and read on worker threads by both the thumbnail and full-image
        /// loaders.
        /// </summary>
        private string _fileName;

        public event EventHandler StateChanged;
        /// <summary>
        /// Must be called on a thread with a synchronization context, such as the UI thread,
        /// because continuations are attached with TaskScheduler.FromCurrentSynchronizationContext,
        /// which throws when there is none.
        /// </summary>
        public void LoadAsync(string fileName)
        {
            _fileName = fileName;
            LoadAsyncChain();
        }
        private void LoadAsyncChain()
        {
            var token = _cts.Token;

            State = RenderingEngineState.ThumbnailLoading;
            // The completion handler runs on the captured context and, on success, calls
            // LoadFullAsyncChain from there, so the second stage captures the context current on
            // that thread.
            Task.Factory.StartNew(
                             LoadThumbnailAsync,
                             token,
                             TaskCreationOptions.LongRunning,
                             _taskScheduler)
                   .ContinueWith(antecedant => LoadThumbnailAsyncCompleted(antecedant),
                                 TaskScheduler.FromCurrentSynchronizationContext());
        }
        private void LoadFullAsyncChain()
        {
            var token = _cts.Token;

            State = RenderingEngineState.ImageLoading;
            Task.Factory.StartNew(
                             LoadBitmapSourceAsync,
                             token,
                             TaskCreationOptions.LongRunning,
                             _taskScheduler)
                   .ContinueWith(antecedant =>
                   {
                       LoadFullBitmapAsyncCompleted(antecedant);
                   },
                                 TaskScheduler.FromCurrentSynchronizationContext());
            return;
        }
        /// <summary>
        /// Same threading requirement as the file overload. Unlike the file path, success goes
        /// straight to Ready without ImageLoaded and leaves ColorProfile unchanged.
        /// </summary>
        public void LoadAsync(BitmapSource source, BitmapSource thumbnail)
        {
            var token = _cts.Token;

            // A null thumbnail leaves Thumbnail as it was and skips the ThumbnailLoaded state; any
            // other bitmap is wrapped with the source's pixel size at 96 dpi.
            if (thumbnail is ThumbnailBitmap ebitmap)
            {
                this.Thumbnail = ebitmap;
                this.State = RenderingEngineState.ThumbnailLoaded;
            }
            else if (thumbnail != null)
            {
                BitmapSource bitmap = thumbnail;
                this.Thumbnail = new ThumbnailBitmap(bitmap, source.PixelWidth, source.PixelHeight, 96d, 96d);
                this.State = RenderingEngineState.ThumbnailLoaded;
            }
            State = RenderingEngineState.ImageLoading;
            Task.Factory.StartNew(
                        () =>
                        {
                            // Taken before source is reassigned below, so progress still comes
                            // from the caller's bitmap after it is wrapped.
                            ProgressChainedBitmap progressSource = source as ProgressChainedBitmap;

                            // Rgb24 has no alpha, so transparent images are first composited over
                            // a white bitmap of the same size and format.
                            if (source.Format.HasAlpha())
                            {
                                var colored = new ColoredBitmap(source.PixelWidth, source.PixelHeight, Colors.White, source.Format);
                                source = new AlphaCompBitmap(colored, source);
                            }
                            if (source.Format != PixelFormats.Rgb24)
                            {
                                source = new IppFormatConvertedBitmap(source, PixelFormats.Rgb24);
                            }

                            var destination = new IppMemoryBitmap(source.PixelWidth, source.PixelHeight, source.Format);

                            // Progress
                            if (progressSource != null)
                            {
                                // The handler is attached only for the duration of the copy, and a
                                // cancel request from LoadProgress listeners is passed back
                                // through the event args.
                                progressSource.Progress += OnLoadProgress;
                                destination.WritePixels(source, source.Bounds());
                                progressSource.Progress -= OnLoadProgress;
                            }
                            else
                            {
                                source.FreezeSelfAndAncestors();
                                destination.WritePixelsTiled(source, source.Bounds(), 0, 0, source.PixelWidth, 512, null);
                            }

                            // Frozen so the continuation on the captured context can use a bitmap
                            // created on this worker thread.
                            destination.Freeze();
                            return destination;
                        },
                        token,
                        TaskCreationOptions.LongRunning,
                        _taskScheduler)
                        .ContinueWith(antecedant =>
                        {
                            if (antecedant.IsFaulted)
                            {
                                // Exception is the task's AggregateException, so LastError holds
                                // the wrapper rather than the inner error.
                                this.LastError = antecedant.Exception;
                                this.State = RenderingEngineState.Faulted;
                            }
                            else if (antecedant.IsCanceled)
                            {
                                this.State = RenderingEngineState.Canceled;
                            }
                            else
                            {
                                // Image is a writable copy of the result; OriginalImage keeps the
                                // frozen bitmap as loaded.
                                this.Image = new WriteableBitmap(antecedant.Result);
                                this.OriginalImage = antecedant.Result;
                                this.State = RenderingEngineState.Ready;
                            }
                        }, TaskScheduler.FromCurrentSynchronizationContext());
        }



        /// <summary>
        /// Bridges progress from a ProgressChainedBitmap to LoadProgress and hands back the
        /// listeners' cancel request.
        /// </summary>
        private void OnLoadProgress(ProgressChainedBitmap sender, ProgressEventArgs e)
        {
            e.Cancel = ReportProgress(e.Description, e.Progress);
        }
        /// <summary>
        /// Maps each decode stage onto a band of overall progress, assuming stage progress runs
        /// from 0 to 1. Raw files use seven bands: 0–0.05, 0.05–0.1, 0.1–0.2, 0.2–0.7, 0.7–0.8,
        /// 0.8–0.9 and 0.9–1. Other files use three: 0–0.1, 0.1–0.9 and 0.9–1. Statuses not listed
        /// report 0.
        /// </summary>
        private void OnBitmapImageProgressChanged(object sender, BitmapImageProgressChangedEventArgs e)
        {
            double progressValue = 0;
            var bitmapEx = (BitmapImageEx)sender;
            if (bitmapEx.IsRaw)
            {
                switch (e.Status)
                {
                    case BitmapImageProgressStatus.DecodeStart:
                        progressValue = e.Progress * 0.05d;
                        break;
                    case BitmapImageProgressStatus.DecodeRgbConverting:
                        progressValue = e.Progress * 0.05d + 0.05d;
                        break;
                    case BitmapImageProgressStatus.DecodeUnpacking:
                        progressValue = e.Progress * 0.1d + 0.1d;
                        break;
                    case BitmapImageProgressStatus.DecodeDemosaicing:
                        // Demosaicing takes the largest band: halfway through, 0.5 × 0.5 + 0.2 =
                        // 0.45.
                        progressValue = e.Progress * 0.5d + 0.2d;
                        break;
                    case BitmapImageProgressStatus.DecodeColorConversion:
                        progressValue = e.Progress * 0.10d + 0.7d;
                        break;
                    case BitmapImageProgressStatus.Decoding:
                        progressValue = e.Progress * 0.1d + 0.8d;
                        break;
                    case BitmapImageProgressStatus.ColorTransforming:
                        progressValue = e.Progress * 0.1d + 0.9d;
                        break;
                }
            }
            else
            {
                switch (e.Status)
                {
                    case BitmapImageProgressStatus.ReadingFromFile:
                        progressValue = e.Progress * 0.1d;
                        break;
                    case BitmapImageProgressStatus.Decoding:
                        progressValue = e.Progress * 0.8d + 0.1d;
                        break;
                    case BitmapImageProgressStatus.ColorTransforming:
                        progressValue = e.Progress * 0.1d + 0.9d;
                        break;
                }
            }
            e.Cancel = ReportProgress(e.Status.ToString(), progressValue);
        }

        public event TypedEventHandler<RenderingEngine, ProgressEventArgs> LoadProgress;
        /// <summary>
        /// All handlers share one args object, so the result is whatever Cancel holds after the
        /// last handler has run.
        /// </summary>
        private bool ReportProgress(string description, double progress)
        {
            var arg = new ProgressEventArgs(description, progress);
            LoadProgress?.Invoke(this, arg);
            return arg.Cancel;
        }

        #region RenderingEngine members

        #region properties

        private ThumbnailBitmap _thumbnail;
        public ThumbnailBitmap Thumbnail
        {
            get => _thumbnail;
            set
            {
                SetAndRaisePropertyChanged(ref _thumbnail, value);
            }
        }

        private ColorProfile _colorProfile;
        public ColorProfile ColorProfile
        {
            get => _colorProfile;
            set
            {
                SetAndRaisePropertyChanged(ref _colorProfile, value);
            }
        }

        private WriteableBitmap _image;
        public WriteableBitmap Image
        {
            get => _image;
            set
            {
                SetAndRaisePropertyChanged(ref _image, value);
            }
        }
        private BitmapSource _originalImage;
        public BitmapSource OriginalImage
        {
            get => _originalImage;
            set
            {
                SetAndRaisePropertyChanged(ref _originalImage, value);
            }
        }

        private RenderingEngineState _state;
        public RenderingEngineState State
        {

            get => _state;
            set
            {
                // StateChanged follows PropertyChanged, and only when SetAndRaisePropertyChanged
                // reports a change, so setting the same state twice raises it once.
                if (SetAndRaisePropertyChanged(ref _state, value))
                    StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private Exception _lastError;
        public Exception LastError
        {
            get => _lastError;
            set
            {
                SetAndRaisePropertyChanged(ref _lastError, value);
            }
        }

        #endregion
        /// <summary>
        /// Applied between BeginInit and EndInit so these settings shape the decode. They request
        /// 8-bit sRGB Rgb24 without transparency, matching the format the bitmap overload converts
        /// to, and subclasses can override them.
        /// </summary>
        protected virtual void ConfigureLoadingImage(BitmapImageEx loadingImage)
        {
            loadingImage.AllowTransparency = false;
            loadingImage.PreferredFormat = PixelFormats.Rgb24;
            loadingImage.PreferredColorProfile = ColorProfileSource.sRGB;
            loadingImage.Prefers8BitRaw = true;
            loadingImage.PreferredBitDepth = 8;
            loadingImage.PrefersRgbOrder = true;
        }
        #endregion

        public RenderingEngine()
        {
            // Every load task of this instance goes through this one scheduler.
            _taskScheduler = new OrderedTaskScheduler();
            _cts = new CancellationTokenSource();
        }

        private ThumbnailBitmap LoadThumbnailAsync()
        {
            var localImage = ThumbnailService.GetThumbnail(_fileName, RenderingEngine.RequestedLoadingSize, ThumbnailOptions.ResizeIfBigger | ThumbnailOptions.RotateAccordingToEXIF);

            return localImage;
        }
        /// <summary>
        /// Only a successful thumbnail starts the full load; a fault or cancel ends the chain in
        /// that state.
        /// </summary>
        private void LoadThumbnailAsyncCompleted(Task<ThumbnailBitmap> antecedant)
        {
            if (antecedant.IsFaulted)
            {
                this.LastError = antecedant.Exception;
                this.State = RenderingEngineState.Faulted;
            }
            else if (antecedant.IsCanceled)
            {
                this.State = RenderingEngineState.Canceled;
            }
            else
            {
                this.Thumbnail = antecedant.Result;
                this.State = RenderingEngineState.ThumbnailLoaded;
                LoadFullAsyncChain();
            }
        }


        private BitmapImageEx LoadBitmapSourceAsync()
        {
            var bitmapImage = new BitmapImageEx();
            // Subscribed before BeginInit and removed after EndInit, so progress raised while the
            // image initializes reaches LoadProgress and the handler is not left on the returned
            // bitmap.
            bitmapImage.ProgressChanged += OnBitmapImageProgressChanged;
            bitmapImage.BeginInit();
            ConfigureLoadingImage(bitmapImage);
            bitmapImage.FileName = _fileName;
            bitmapImage.EndInit();
            bitmapImage.ProgressChanged -= OnBitmapImageProgressChanged;
            // Frozen so the continuation on the captured context can read it across threads.
            bitmapImage.Freeze();
            return bitmapImage;
        }

        private void LoadFullBitmapAsyncCompleted(Task<BitmapImageEx> antecedant)
        {
            if (antecedant.IsFaulted)
            {
                this.LastError = antecedant.Exception;
                this.State = RenderingEngineState.Faulted;
            }
            else if (antecedant.IsCanceled)
            {
                this.State = RenderingEngineState.Canceled;
            }
            else
            {
                // The color profile is read back from the decoded image.
                this.ColorProfile = antecedant.Result.PreferredColorProfile;
                this.Image = new WriteableBitmap(antecedant.Result);
                this.OriginalImage = antecedant.Result;
                // Both states are set in turn, so StateChanged fires for ImageLoaded before Ready.
                this.State = RenderingEngineState.ImageLoaded;
                this.State = RenderingEngineState.Ready;
            }
        }
    }
}
