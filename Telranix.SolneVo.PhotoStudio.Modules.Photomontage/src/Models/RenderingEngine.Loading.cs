/*
 * Loads a photo in stages (thumbnail, full bitmap, then cutout), each as a long-running task on
 * one scheduler. Each stage has a continuation on the caller's synchronization context that
 * publishes the result and State and starts the next stage. Every stage reads the token of the
 * single CancellationTokenSource created in the constructor. A file name goes through
 * ThumbnailService and BitmapImageEx decoding, while an existing BitmapSource with an optional
 * thumbnail has its pixels copied directly. Decoder progress is mapped onto one overall scale and
 * forwarded through LoadProgress, and the handlers' Cancel flag is passed back to the reporting
 * source.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Controls.Threading;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models
{
    public partial class RenderingEngine : DisposableNotificationObject
    {
        /// <summary>
        /// Thumbnail size asked of ThumbnailService: 160 on the long edge. It is a public static,
        /// non-readonly field, so a change affects every engine.
        /// </summary>
        public static ImageLength RequestedLoadingSize = new ImageLength(ImageLengthType.LongEdge, 160);

        /// <summary>
        /// Every background stage of this engine is queued on this one scheduler.
        /// </summary>
        private readonly TaskScheduler _taskScheduler;

        /// <summary>
        /// Set by LoadAsync(string) and read later inside the background tasks rather than
        /// captured, so the tasks use whatever value it holds when they run.
        /// </summary>
        private string _fileName;

        /// <summary>
        /// The handlers' Cancel value is returned to the decoder or ProgressChainedBitmap that
        /// reported the progress, and they run on whatever thread that report comes from.
        /// </summary>
        public event TypedEventHandler<RenderingEngine, ProgressEventArgs> LoadProgress;

        #region Thumbnail Property

        private ThumbnailBitmap _thumbnail;

        public ThumbnailBitmap Thumbnail
        {
            get => _thumbnail;
            set => SetAndRaisePropertyChanged(ref _thumbnail, value, nameof(Thumbnail));
        }

        #endregion Thumbnail Property

        #region Image Property

        private IppMemoryBitmap _image;

        public IppMemoryBitmap Image
        {
            get => _image;
            set => SetAndRaisePropertyChanged(ref _image, value, nameof(Image));
        }

        #endregion Image Property

        #region CutoutImage Property

        private IppMemoryBitmap _cutoutImage;

        public IppMemoryBitmap CutoutImage
        {
            get => _cutoutImage;
            set => SetAndRaisePropertyChanged(ref _cutoutImage, value, nameof(CutoutImage));
        }

        /// <summary>
        /// This is a reference comparison. It is false when the cutout stage reused the loaded
        /// bitmap, and also while both are null. It is true once a separate cutout exists, and also
        /// while Image is set but the cutout has not finished.
        /// </summary>
        public bool HasOpaqueImage => CutoutImage != Image;

        #endregion CutoutImage Property

        #region State Property

        private RenderingEngineState _state;
        /// <summary>
        /// Created once in the constructor and never replaced in this code, so all stages share one
        /// token; a stage queued with it after cancellation ends as Canceled.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public RenderingEngineState State
        {
            get => _state;
            set
            {
                // Assignments that SetAndRaisePropertyChanged reports as unchanged raise no
                // StateChanged.
                if (SetAndRaisePropertyChanged(ref _state, value, nameof(State)))
                {
                    StateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler StateChanged;

        #endregion State Property

        #region LastError Property

        private Exception _lastError;

        public Exception LastError
        {
            get => _lastError;
            set => SetAndRaisePropertyChanged(ref _lastError, value, nameof(LastError));
        }

        #endregion LastError Property

        /// <summary>
        /// The montage engine keeps no effects of its own on the photo, so there is nothing to
        /// apply and Image stays as loaded, whatever wait says.
        /// </summary>
        public void ApplySmallEffects(bool wait)
        {
        }

        public RenderingEngine()
        {
            _taskScheduler = new OrderedTaskScheduler();
            _cancellationTokenSource = new CancellationTokenSource();
        }

        #region IDisposable Support

        private bool _disposedValue;

        protected override void DisposeManagedResources()
        {
            if (!_disposedValue)
            {
                Image?.Dispose();
                Thumbnail?.Dispose();
            }

            // After the transparent branch of CutOutBitmap, CutoutImage is the same object as
            // Image, so it is disposed only when it is a distinct bitmap.
            if (CutoutImage != Image)
            {
                CutoutImage?.Dispose();
            }

            base.DisposeManagedResources();
        }

        #endregion IDisposable Support

        /// <summary>
        /// Returns before anything is loaded: the thumbnail stage starts here, and the bitmap and
        /// cutout stages are chained from its continuation.
        /// </summary>
        public void LoadAsync(string fileName)
        {
            _fileName = fileName;

            LoadThumbnailAsync();
        }

        private void LoadThumbnailAsync()
        {
            CancellationToken token = _cancellationTokenSource.Token;

            State = RenderingEngineState.ThumbnailLoading;

            // TaskScheduler.FromCurrentSynchronizationContext throws when the calling thread has
            // no synchronization context, so this must be called from a thread that has one, such
            // as the UI thread.
            Task.Factory.StartNew(
                () => ThumbnailService.GetThumbnail(_fileName, RequestedLoadingSize, ThumbnailOptions.LoadRotation | ThumbnailOptions.AdjustRotation),
                token, TaskCreationOptions.LongRunning, _taskScheduler)
                .ContinueWith(
                    antecedant =>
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

                            // The full image is loaded only after a successful thumbnail; a
                            // faulted or canceled thumbnail ends the chain.
                            LoadBitmapAsync();
                        }
                    },
                    TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Called between BeginInit and EndInit, so these settings are in place before the file is
        /// read. Overrides can change them per engine type.
        /// </summary>
        protected virtual void ConfigureLoadingImage(BitmapImageEx loadingImage)
        {
            loadingImage.AllowTransparency = true;
            loadingImage.Prefers8BitRaw = true;
            loadingImage.PreferredBitDepth = 8;
            loadingImage.PreferredColorProfile = ColorProfileSource.sRGB;
            loadingImage.PrefersRgbOrder = true;

            loadingImage.PreProcessing += (s, e) =>
            {
                PixelFormat sourceFormat = e.Source.Format;
                // Only Bgra32 and Rgb24 pass unchanged. For example, a Gray8 or Bgr32 source is
                // wrapped and converted to Rgb24, so later code sees only those two formats.
                if (sourceFormat != PixelFormats.Bgra32 && sourceFormat != PixelFormats.Rgb24)
                {
                    e.Source = new IppFormatConvertedBitmap(e.Source, PixelFormats.Rgb24);
                }
            };
        }

        private void LoadBitmapAsync()
        {
            CancellationToken token = _cancellationTokenSource.Token;

            State = RenderingEngineState.ImageLoading;

            Task.Factory.StartNew(
                () =>
                {
                    var image = new BitmapImageEx();
                    // The handler is attached before EndInit and removed after it, so only
                    // progress reported during initialization reaches LoadProgress.
                    image.ProgressChanged += BitmapImage_ProgressChanged;

                    image.BeginInit();
                    ConfigureLoadingImage(image);
                    image.FileName = _fileName;
                    image.EndInit();

                    image.ProgressChanged -= BitmapImage_ProgressChanged;

                    IppMemoryBitmap bitmap = image;
                    // Alpha is kept only when CutoutHelper.IsTransparent reports true. Otherwise
                    // the Rgb24 copy replaces the original, which is disposed so that only one
                    // bitmap remains.
                    if (bitmap.Format == PixelFormats.Bgra32 && !CutoutHelper.IsTransparent(bitmap))
                    {
                        // Drop alpha channel if nothing is transparent.
                        var converted = new IppMemoryBitmap(new IppFormatConvertedBitmap(bitmap, PixelFormats.Rgb24));
                        bitmap.Dispose();
                        bitmap = converted;
                    }

                    // Frozen so the continuation, running on another thread, can use it.
                    bitmap.Freeze();

                    return bitmap;
                },
                token, TaskCreationOptions.LongRunning, _taskScheduler)
                .ContinueWith(
                    antecedant =>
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
                            Image = antecedant.Result;
                            State = RenderingEngineState.ImageLoaded;

                            // The same object just assigned to Image is handed to the cutout
                            // stage, which may reuse it as CutoutImage.
                            CutOutBitmap(antecedant.Result);
                        }
                    },
                    TaskScheduler.FromCurrentSynchronizationContext());
        }
        /// <summary>
        /// The thumbnail may be null, in which case State goes straight to ImageLoading without
        /// ThumbnailLoaded. A thumbnail that is not a ThumbnailBitmap is wrapped using the source's
        /// full pixel size.
        /// </summary>
        public void LoadAsync(BitmapSource source, BitmapSource thumbnail)
        {
            CancellationToken token = _cancellationTokenSource.Token;

            if (thumbnail is ThumbnailBitmap thumb)
            {
                Thumbnail = thumb;
                State = RenderingEngineState.ThumbnailLoaded;
            }
            else if (thumbnail is not null)
            {
                BitmapSource bitmapSource = thumbnail;
                Thumbnail = new ThumbnailBitmap(bitmapSource, source.PixelWidth, source.PixelHeight);
                State = RenderingEngineState.ThumbnailLoaded;
            }

            State = RenderingEngineState.ImageLoading;

            Task.Factory.StartNew(
                () =>
                {
                    // The target takes the source's size and pixel format, so the copy needs no
                    // conversion.
                    var bitmap = new IppMemoryBitmap(source.PixelWidth, source.PixelHeight, source.Format);
                    // A ProgressChainedBitmap is copied in one WritePixels call while its Progress
                    // events feed LoadProgress. Other sources are copied with WritePixelsTiled,
                    // passing the full width and 512 as tile dimensions, without progress.
                    if (source is ProgressChainedBitmap progressBitmap)
                    {
                        progressBitmap.Progress += OnBitmapProgress;
                        bitmap.WritePixels(source, source.Bounds());
                        progressBitmap.Progress -= OnBitmapProgress;
                    }
                    else
                    {
                        bitmap.WritePixelsTiled(source, source.Bounds(), 0, 0, source.PixelWidth, 512);
                    }

                    // Same alpha handling as in LoadBitmapAsync: the Rgb24 copy replaces a Bgra32
                    // bitmap when IsTransparent is false.
                    if (bitmap.Format == PixelFormats.Bgra32 && !CutoutHelper.IsTransparent(bitmap))
                    {
                        // Drop alpha channel if nothing is transparent.
                        var converted = new IppMemoryBitmap(new IppFormatConvertedBitmap(bitmap, PixelFormats.Rgb24));
                        bitmap.Dispose();
                        bitmap = converted;
                    }

                    bitmap.Freeze();

                    return bitmap;
                },
                    token, TaskCreationOptions.LongRunning, _taskScheduler)
                    .ContinueWith(
                        antecedant =>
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
                                Image = antecedant.Result;
                                State = RenderingEngineState.ImageLoaded;

                                CutOutBitmap(antecedant.Result);
                            }
                        },
                        TaskScheduler.FromCurrentSynchronizationContext());
        }
        private void OnBitmapProgress(ProgressChainedBitmap sender, ProgressEventArgs e)
        {
            // Description and progress are forwarded unchanged, unlike the decoder mapping below.
            e.Cancel = OnLoadProgress(e.Description, e.Progress);
        }

        private void BitmapImage_ProgressChanged(object sender, BitmapImageProgressChangedEventArgs e)
        {
            // Each decoder status is mapped onto its own slice of one overall scale. A raw file
            // reporting RawDecoded at 0.5 gives 0.5 * 0.5 + 0.2 = 0.45, and a non-raw
            // ColorProfileProcessed at 0.5 gives 0.5 * 0.8 + 0.1 = 0.5. Statuses not listed leave
            // it at 0.
            double progress = 0;

            if (((BitmapImageEx)sender).IsRaw)
            {
                // For e.Progress from 0 to 1, the raw statuses cover consecutive slices: 0–0.05,
                // 0.05–0.1, 0.1–0.2, 0.2–0.7, 0.7–0.8, 0.8–0.9 and 0.9–1.
                switch (e.Status)
                {
                    case BitmapImageProgressStatus.MetadataAnalysisCompleted:
                        progress = e.Progress * 0.05;
                        break;
                    case BitmapImageProgressStatus.MetadataLoaded:
                        progress = e.Progress * 0.05 + 0.05;
                        break;
                    case BitmapImageProgressStatus.MetadataLocated:
                        progress = e.Progress * 0.1 + 0.1;
                        break;
                    case BitmapImageProgressStatus.RawDecoded:
                        progress = e.Progress * 0.5 + 0.2;
                        break;
                    case BitmapImageProgressStatus.RawConverted:
                        progress = e.Progress * 0.1 + 0.7;
                        break;
                    case BitmapImageProgressStatus.ColorProfileProcessed:
                        progress = e.Progress * 0.1 + 0.8;
                        break;
                    case BitmapImageProgressStatus.ColorConverted:
                        progress = e.Progress * 0.1 + 0.9;
                        break;
                }
            }
            else
            {
                // Non-raw files give most of the range, 0.1–0.9, to ColorProfileProcessed, with
                // 0–0.1 for PixelsLoaded and 0.9–1 for ColorConverted.
                switch (e.Status)
                {
                    case BitmapImageProgressStatus.PixelsLoaded:
                        progress = e.Progress * 0.1;
                        break;
                    case BitmapImageProgressStatus.ColorProfileProcessed:
                        progress = e.Progress * 0.8 + 0.1;
                        break;
                    case BitmapImageProgressStatus.ColorConverted:
                        progress = e.Progress * 0.1 + 0.9;
                        break;
                }
            }

            // The status name serves as the description, and the handlers' Cancel result goes back
            // to the decoder.
            e.Cancel = OnLoadProgress(e.Status.ToString(), progress);
        }

        /// <summary>
        /// Returns Cancel as left by the handlers after they have all run. With no subscribers it
        /// returns the value the new ProgressEventArgs starts with.
        /// </summary>
        private bool OnLoadProgress(string description, double progress)
        {
            ProgressEventArgs eventArgs = new ProgressEventArgs(description, progress);
            LoadProgress?.Invoke(this, eventArgs);

            return eventArgs.Cancel;
        }
    }
}
