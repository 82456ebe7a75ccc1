/*
 * Loads a photo into a multi-resolution pyramid, estimates automatic tone settings and renders
 * edit settings into full-size, preview and thumbnail bitmaps. A load moves through background
 * tasks that hand off to each other in a fixed order: thumbnail, full image, pyramid levels, crop
 * image. Each step reports progress through events and updates State on the synchronization
 * context captured when it started. RenderAsync only runs once State is Ready. It cancels any
 * render still in flight, builds one processing chain per pyramid level with BuildRenderChain, and
 * raises RenderCompleted with the results. The nested bitmap classes are the processing stages
 * those chains and the auto-exposure search are built from.
 */
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Prism.Ioc;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.Crop;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.DataModel;
using Telranix.SolneVo.Imaging.BitmapSources;
using System.Windows;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections;
using System.Threading;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.Core.DataModel;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Models
{
    public partial class RenderingEngine : DisposableNotificationObject
    {
        #region Fields

        /// <summary>
        /// Scheduler for loading, pyramid building and auto-exposure work. Each of these tasks is
        /// started with TaskCreationOptions.LongRunning on it.
        /// </summary>
        protected readonly TaskScheduler _taskScheduler;
        /// <summary>
        /// A separate scheduler instance, used only for the thumbnail, preview and histogram step
        /// of RenderAsync.
        /// </summary>
        protected readonly TaskScheduler _renderTaskScheduler;
        /// <summary>
        /// Shared cancellation source. Loading steps read its token when they start. RenderAsync
        /// cancels it and replaces it, so a new render also cancels any work still holding the old
        /// token.
        /// </summary>
        protected CancellationTokenSource _cts;

        /// <summary>
        /// Increases by one per RenderAsync call and is copied into RenderCompletedEventArgs. The
        /// first render gets 0, so handlers can tell an older result from a newer one.
        /// </summary>
        private int _renderTimestamp;
        private string _FileName;
        /// <summary>
        /// When true, DisposeManagedResources keeps pyramid level 0 and the thumbnail instead of
        /// disposing them.
        /// </summary>
        private bool _keepFirstLevelOnly;

        private ThumbnailBitmap _Thumbnail;
        private BitmapSourcePyramid _ImagePyramid;
        private IppMemoryBitmap _CorrectedImage;
        private IppMemoryBitmap _CropImage;
        private double _CropImageScale;
        private RenderingEngineState _State;
        private Exception _LastError;

        #endregion

        #region Constructor

        /// <summary>
        /// Only the schedulers and the first cancellation source are created here. Nothing is
        /// loaded until one of the LoadAsync overloads is called.
        /// </summary>
        public RenderingEngine()
        {
            _taskScheduler = new Telranix.SolneVo.Controls.Threading.OrderedTaskScheduler();
            _renderTaskScheduler = new Telranix.SolneVo.Controls.Threading.OrderedTaskScheduler();
            _cts = new CancellationTokenSource();
        }

        internal bool GetKeepFirstLevelOnly()
        {
            return _keepFirstLevelOnly;
        }

        internal void SetKeepFirstLevelOnly( bool value )
        {
            _keepFirstLevelOnly = value;
        }

        /// <summary>
        /// With the keep flag set, only DisposeAllButFirst is called on the pyramid and the
        /// thumbnail is left alone. Otherwise the whole pyramid and the thumbnail, cast to
        /// CustomBitmap, are disposed. Both null-conditional calls allow disposal before any load
        /// has finished.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            if ( GetKeepFirstLevelOnly() )
            {
                ImagePyramid?.DisposeAllButFirst();
            }
            else
            {
                ImagePyramid?.Dispose();
                ( ( CustomBitmap )Thumbnail )?.Dispose();
            }

            base.DisposeManagedResources();
        }
        #endregion

        #region Loading
        /// <summary>
        /// Starts the file load chain: DoThumbnailLoad, then DoLoad, then InitializePyramid. It
        /// must be called on a thread with a synchronization context, because each continuation is
        /// scheduled with TaskScheduler.FromCurrentSynchronizationContext, which throws when there
        /// is none.
        /// </summary>
        public void LoadAsync(string fileName)
        {
            _FileName = fileName;
            DoThumbnailLoad();
        }

        // Loads an image that is already in memory
        public void LoadAsync(BitmapSource source, BitmapSource thumbnail)
        {
            // The token is read once here, so a later cancellation of _cts stops the queued load
            // task.
            CancellationToken ct = _cts.Token;

            // ======= Thumbnail Handling
            if( thumbnail is Telranix.SolneVo.Imaging.ThumbnailBitmap tb )
            {
                // The bitmap is already a thumbnail
                Thumbnail = tb;
                State = RenderingEngineState.ThumbnailLoaded;
            }
            else
            {
                // A plain bitmap is wrapped as a thumbnail carrying the full source dimensions at
                // 96 dpi. If thumbnail is null, the state goes straight from its previous value to
                // ImageLoading.
                if( thumbnail != null )
                {
                    BitmapSource b = thumbnail;
                    Thumbnail = new Telranix.SolneVo.Imaging.ThumbnailBitmap( b, source.PixelWidth, source.PixelHeight, 96, 96 );
                    State = RenderingEngineState.ThumbnailLoaded;
                }
            }

            // ======= Full image loading
            State = RenderingEngineState.ImageLoading;
            // The closure reassigns the captured source parameter as it wraps it. Only the worker
            // task uses the wrapped chain.
            Task<IppMemoryBitmap>.Factory.StartNew(() =>
            {
                IppMemoryBitmap memorySource;

                // Number of rows per tile, used when the source exposes no progress events.
                var tileSize = 512;

                #region Securize Source

                // The preprocessing radius is 4% of the short edge. For 4000x3000 pixels, 3000 *
                // 0.04 = 120.
                double size = Math.Min( source.PixelWidth, source.PixelHeight );                
                int radius = ( int )Math.Ceiling( size * 0.04);
                double eps = 0.01;

                // Captured before any wrapping, because the wrappers below are not
                // ProgressChainedBitmap instances and would make this cast yield null.
                ProgressChainedBitmap progress = source as ProgressChainedBitmap;

                // Transparent pixels are flattened onto opaque white, so later stages never see
                // alpha coming from the source.
                if ( source.Format.HasAlpha() )
                {
                    // Compose over a white background
                    ColoredBitmap background = new ColoredBitmap( source.PixelWidth, source.PixelHeight, Colors.White, source.Format );
                    source = new AlphaCompBitmap( background, source, IppiAlphaType.OVER );
                }

                // 8-bit formats other than Rgb24 and Bgr24 become Rgb24. Every other format,
                // including Rgb24 and Bgr24 themselves, becomes Rgb48.
                if ( source.Format.Is8Bit() && source.Format != PixelFormats.Rgb24 && source.Format != PixelFormats.Bgr24 )
                {
                    source = new IppFormatConvertedBitmap( source, PixelFormats.Rgb24 );
                }
                else
                {
                    source = new IppFormatConvertedBitmap( source, PixelFormats.Rgb48 );
                }

                // Freezing the wrapped chain lets other threads read it.
                source = new PreprocessedBitmap( source, radius, eps );
                source.Freeze();

                // Destination buffer sized and formatted like the preprocessed chain. Pixels are
                // pulled into it in the next step.
                memorySource = new IppMemoryBitmap( source.PixelWidth, source.PixelHeight, source.Format, 0 );

                // Progress
                if ( progress is not null)
                {
                    // The handler is attached only while the pixels are written. Progress from the
                    // source chain is forwarded to LoadProgress, and a Cancel set by a listener is
                    // passed back to the chain.
                    progress.Progress += ComputeCorrectedImageProgress;
                    memorySource.WritePixels( source, source.Bounds(), 0, 0 );
                    progress.Progress -= ComputeCorrectedImageProgress;
                }
                else
                {
                    // Without progress events, the pixels are copied tile by tile using tileSize.
                    memorySource.WritePixelsTiled( source, source.Bounds(), 0, 0, source.PixelWidth, tileSize, null );
                }

                // Frozen so the bitmap can be passed to the UI thread through the continuation.
                memorySource.Freeze();                

                #endregion

                return memorySource;

            }, ct, TaskCreationOptions.LongRunning, _taskScheduler).ContinueWith( ( antecedant ) =>
            {
                // Runs on the captured context. A fault stores the AggregateException in
                // LastError. A cancellation only changes State.
                if ( antecedant.IsFaulted )
                {
                    LastError = antecedant.Exception;
                    State = RenderingEngineState.Faulted;
                }
                else if ( antecedant.IsCanceled )
                    State = RenderingEngineState.Canceled;
                else
                {
                    // The pyramid starts with level 0 only. State becomes ImageLoaded before
                    // InitializePyramid moves it to ImageFinalizing.
                    ImagePyramid = new BitmapSourcePyramid( antecedant.Result, 150 );
                    State = RenderingEngineState.ImageLoaded;
                    InitializePyramid( antecedant.Result );
                }
            }, TaskScheduler.FromCurrentSynchronizationContext() );
        }

        /// <summary>
        /// Adapts ProgressChainedBitmap progress to LoadProgress. A listener can cancel the pixel
        /// copy by setting Cancel.
        /// </summary>
        void ComputeCorrectedImageProgress( ProgressChainedBitmap b, ProgressEventArgs e )
        {
            e.Cancel = SendLoadProgress( e.Description, e.Progress );
        }

        /// <summary>
        /// Maps the loader's stage-local progress (0 to 1) onto one overall fraction. The sender
        /// must be a BitmapImageEx, or the cast throws.
        /// </summary>
        void OnLoadProgress( object b, BitmapImageProgressChangedEventArgs e )
        {
            double perc = 0;

            // Raw stages split the range as 0–5%, 5–10%, 10–20%, decoding 20–70%, 70–80%, 80–90%
            // and 90–100%. For example, RawDecoding at 0.5 gives 0.5 * 0.5 + 0.2 = 0.45. Any
            // status not listed reports 0.
            if ( ((BitmapImageEx)b).IsRaw )
            {
                switch( e.Status )
                {
                    case BitmapImageProgressStatus.Prestart: perc = e.Progress * 0.05; break;                    
                    case BitmapImageProgressStatus.LoadIME: perc = e.Progress * 0.05 + 0.05; break;                    
                    case BitmapImageProgressStatus.PostInit: perc = e.Progress * 0.1 + 0.1; break;
                    case BitmapImageProgressStatus.RawDecoding: perc = e.Progress * 0.5 + 0.2; break;
                    case BitmapImageProgressStatus.Finalize: perc = e.Progress * 0.1 + 0.7; break;
                    case BitmapImageProgressStatus.Preprocessing: perc = e.Progress * 0.1 + 0.8; break;
                    case BitmapImageProgressStatus.Finalized: perc = e.Progress * 0.1 + 0.9; break;
                }
            }
            else
            {
                // Non-raw files spend 0–10% decoding, 10–90% preprocessing and 90–100% finalizing.
                // Other statuses report 0.
                switch ( e.Status )
                {
                    case BitmapImageProgressStatus.Decoding: perc = e.Progress * 0.1; break;                    
                    case BitmapImageProgressStatus.Preprocessing: perc = e.Progress * 0.8 + 0.1; break;
                    case BitmapImageProgressStatus.Finalized: perc = e.Progress * 0.1 + 0.9; break;
                }                
            }

            // The status name becomes the progress text. Returning Cancel lets a LoadProgress
            // listener stop the decode.
            e.Cancel = SendLoadProgress( e.Status.ToString(), perc );
        }
        #endregion
        #region Events
        /// <summary>
        /// Raised on the synchronization context captured by RenderAsync, and only when the
        /// background step neither faulted nor was cancelled.
        /// </summary>
        public event RenderCompletedEventHandler RenderCompleted;

        /// <summary>
        /// Raised after State actually changes, on whatever thread set it. Here that is the
        /// captured context.
        /// </summary>
        public event EventHandler StateChanged;

        public event Telranix.SolneVo.Controls.TypedEventHandler<RenderingEngine, ProgressEventArgs> LoadProgress;
        /// <summary>
        /// Raises LoadProgress on the calling thread, which is usually a worker thread. It returns
        /// true when any handler asked to cancel.
        /// </summary>
        private bool SendLoadProgress( string text, double x )
        {
            var args = new ProgressEventArgs( text, x );
            LoadProgress?.Invoke( this, args );

            return args.Cancel;
        }

        public event Telranix.SolneVo.Controls.TypedEventHandler<RenderingEngine, ProgressEventArgs> AutoProgress;
        /// <summary>
        /// Same as SendLoadProgress, for the auto-exposure phases, which split the range 0–0.46 and
        /// 0.46–1.0.
        /// </summary>
        private bool SendAutoProgress( string text, double x )
        {
            var args = new ProgressEventArgs( text, x );
            AutoProgress?.Invoke( this, args );

            return args.Cancel;
        }
        #endregion

        #region Rendered Sources
        /// <summary>
        /// These sizes are public static fields. Changing one affects every engine and every later
        /// render.
        /// </summary>
        public static ImageLength RequestedLoadingSize = new ImageLength( ImageLengthType.Height, 160, true );
        public static ImageLength RequestedThumbnailSize = new ImageLength( ImageLengthType.Height, 384, true );
        public static ImageLength RequestedPreviewSize = new ImageLength( ImageLengthType.Scale, 1, true );
        private readonly ImageLength _maxMemoryBitmapSize = new ImageLength( ImageLengthType.Height, 512, true );
        /// <summary>
        /// The property setters below raise PropertyChanged through SetAndRaisePropertyChanged, so
        /// bindings follow each loading step.
        /// </summary>
        public ThumbnailBitmap Thumbnail
        {
            get => _Thumbnail;
            set => SetAndRaisePropertyChanged( ref _Thumbnail, value );
        }

        public BitmapSourcePyramid ImagePyramid
        {
            get => _ImagePyramid;
            set => SetAndRaisePropertyChanged( ref _ImagePyramid, value );
        }

        public IppMemoryBitmap CorrectedImage
        {
            get => _CorrectedImage;
            set => SetAndRaisePropertyChanged( ref _CorrectedImage, value );
        }

        public IppMemoryBitmap CropImage
        {
            get => _CropImage;
            set => SetAndRaisePropertyChanged( ref _CropImage, value );
        }

        public double CropImageScale
        {
            get => _CropImageScale;
            set => SetAndRaisePropertyChanged( ref _CropImageScale, value );
        }
        #endregion

        #region Informations
        /// <summary>
        /// StateChanged fires only when SetAndRaisePropertyChanged reports a change. Setting the
        /// same state twice raises nothing.
        /// </summary>
        public RenderingEngineState State
        {
            get => _State;
            set
            {
                if ( SetAndRaisePropertyChanged( ref _State, value ) )
                {
                    StateChanged?.Invoke( this, EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Holds the AggregateException taken from a faulted task. Earlier errors stay until they
        /// are overwritten.
        /// </summary>
        public Exception LastError
        {
            get => _LastError;
            set => SetAndRaisePropertyChanged( ref _LastError, value );
        }
        #endregion

        #region Threading Helpers

        /// <summary>
        /// First step of a file load. On success it sets ThumbnailLoaded and calls DoLoad from the
        /// captured context. On a fault or cancellation, the chain stops there.
        /// </summary>
        private void DoThumbnailLoad()
        {
            CancellationToken ct = _cts.Token;

            State = RenderingEngineState.ThumbnailLoading;
            // Only the embedded or quick thumbnail is requested, at RequestedLoadingSize and with
            // orientation applied.
            Task<ThumbnailBitmap>.Factory.StartNew( () => Telranix.SolneVo.Imaging.ThumbnailService.GetThumbnail( _FileName, RequestedLoadingSize, ThumbnailOptions.ThumbnailOnly | ThumbnailOptions.RespectOrientation ), ct, TaskCreationOptions.LongRunning, _taskScheduler ).ContinueWith( ( antecedant ) =>
              {
                  if ( antecedant.IsFaulted )
                  {
                      LastError = antecedant.Exception;
                      State = RenderingEngineState.Faulted;
                  }
                  else if ( antecedant.IsCanceled )
                      State = RenderingEngineState.Canceled;
                  else
                  {
                      Thumbnail = antecedant.Result;
                      State = RenderingEngineState.ThumbnailLoaded;

                      // Called from the continuation, so DoLoad captures the same synchronization
                      // context.
                      DoLoad();
                  }
              }, TaskScheduler.FromCurrentSynchronizationContext() );
        }

        /// <summary>
        /// Second step of a file load. It decodes the whole file on _taskScheduler, then builds the
        /// pyramid from the result and starts InitializePyramid.
        /// </summary>
        private void DoLoad()
        {
            var ct = _cts.Token;

            State = RenderingEngineState.ImageLoading;
            Task<BitmapImageEx>.Factory.StartNew( () =>
            {
                BitmapImageEx image = new BitmapImageEx();
                // Attached only around EndInit, which is where the decode and its progress events
                // happen.
                image.ProgressChanged += OnLoadProgress;

                // Properties are set between BeginInit and EndInit, following the WPF
                // ISupportInitialize pattern. EndInit performs the load.
                image.BeginInit();

                image.AllowTransparency = false;
                image.PreferredColorProfile = ColorProfileSource.sRGB;
                image.FileName = _FileName;

                // Same 4% short-edge guided preprocessing as the in-memory path. Because the
                // lambda is static, it cannot capture engine state.
                image.PreProcessing += static ( s, e ) =>
                {
                    int radius = ( int )Math.Ceiling( Math.Min( e.Source.PixelWidth, e.Source.PixelHeight ) * 0.04 );
                    double eps = 0.01;
                    e.Source = new PreprocessedBitmap( e.Source, radius, eps );
                };

                image.EndInit();
                image.ProgressChanged -= OnLoadProgress;

                // Freezing lets the decoded image be read on the UI thread and by later worker
                // tasks.
                image.Freeze();

                return image;
            }, ct, TaskCreationOptions.LongRunning, _taskScheduler ).ContinueWith( (antecedant) =>
            {
                if ( antecedant.IsFaulted )
                {
                    LastError = antecedant.Exception;
                    State = RenderingEngineState.Faulted;
                    return;
                }

                if ( antecedant.IsCanceled )
                {
                    State = RenderingEngineState.Canceled;
                    return;
                }

                ImagePyramid = new BitmapSourcePyramid( antecedant.Result, 150 );
                State = RenderingEngineState.ImageLoaded;
                InitializePyramid( antecedant.Result );
            }, TaskScheduler.FromCurrentSynchronizationContext() );
        }

        /// <summary>
        /// Third step. It fills in pyramid levels 1 to MaxLevels-1, picks the crop image, and sets
        /// Ready, the state RenderAsync waits for.
        /// </summary>
        private void InitializePyramid( IppMemoryBitmap input )
        {
            var ct = _cts.Token;
            State = RenderingEngineState.ImageFinalizing;
            Task.Factory.StartNew( () =>
            {
                SendLoadProgress( "InitializePyramid", 0.9 );

                SendLoadProgress( "InitializePyramid", 0.9 + 1.0 / ImagePyramid.MaxLevels );

                // Each level is made from the previous one with cubic interpolation, so the levels
                // must be created in order.
                for ( int i = 1; i < ImagePyramid.MaxLevels; i++ )
                {
                    // Because this is the token given to StartNew, throwing here marks the task
                    // Canceled rather than Faulted.
                    ct.ThrowIfCancellationRequested();
                    ImagePyramid.CreateNextLevel( IppiInterpolationType.CUBIC );
                    SendLoadProgress( "InitializePyramid", 0.9 + ( i + 1.0 ) / ImagePyramid.MaxLevels );
                }

                // Runs on the worker thread after all levels exist, because it may pick any level.
                InitializeCropImage();

                SendLoadProgress( "InitializePyramid", 1.0 );

            }, ct, TaskCreationOptions.LongRunning, _taskScheduler ).ContinueWith( (antecedant) =>
              {
                  if ( antecedant.IsFaulted )
                  {
                      LastError = antecedant.Exception;
                      State = RenderingEngineState.Faulted;
                      return;
                  }

                  if ( antecedant.IsCanceled )
                  {
                      State = RenderingEngineState.Canceled;
                      return;
                  }

                  // Ready is set only here and after an auto-exposure pass.
                  State = RenderingEngineState.Ready;
              }, TaskScheduler.FromCurrentSynchronizationContext() );
        }

        /// <summary>
        /// Chooses the pyramid level whose power-of-two scale is closest, in log2 terms, to the
        /// scale ThumbnailService.MaxPreviewSize gives for level 0.
        /// </summary>
        void InitializeCropImage()
        {
            // Only cachedScale is used. The computed width and height are discarded.
            Telranix.SolneVo.Imaging.ThumbnailService.MaxPreviewSize.ComputeSize( ImagePyramid[0].PixelWidth, ImagePyramid[0].PixelHeight, out int cachedWidth, out int cachedHeight, out double cachedScale );

            // Trouve le facteur du meme nature que votre calcul actuel
            var logScale = Math.Log( cachedScale, 2 );

            // Recherche du level qui fournit le meme facteur
            int bestLevel = -1;
            double bestLevelError = double.PositiveInfinity;
            double level = 0;
            // Level i has scale 2^-i, so its error is |log2(cachedScale) + i|. For cachedScale
            // 0.35, log2 is about -1.51 and the errors are 1.51, 0.51 and 0.49, so level 2 wins. A
            // strict < keeps the lower level on a tie.
            for ( int i = 0; i < ImagePyramid.MaxLevels; i++ )
            {
                var currErr = Math.Abs( logScale - level );
                if ( currErr < bestLevelError )
                {
                    bestLevelError = currErr;
                    bestLevel = i;
                }

                --level;
            }

            // Valeur par defaut
            if ( bestLevel == 0 && ImagePyramid.MaxLevels > 1 )
                bestLevel = 1;

            // Level 0 is replaced by level 1 whenever a second level exists, so the crop image is
            // at most half size. CropImageScale matches the chosen level, for example 0.25 for
            // level 2.
            CropImage = ImagePyramid[bestLevel];
            CropImageScale = Math.Pow( 0.5, bestLevel );
        }

        /// <summary>
        /// Runs a guided filter with a radius of 4% of the short edge and eps 0.01, then copies the
        /// result into a frozen memory bitmap.
        /// </summary>
        IppMemoryBitmap GetGuidedFilterBitmap( BitmapSource source )
        {
            int radius = ( int )Math.Ceiling( source.ShortEdge() * 0.04 );
            double esp = 0.01;
            GuidedFilterBitmap guid = new GuidedFilterBitmap( source, radius, esp );
            IppMemoryBitmap computed = new IppMemoryBitmap( guid );
            computed.Freeze();
            return computed;
        }
        #endregion

        #region Auto Corrections        
        /// <summary>
        /// Scale used to shrink images before the exhaustive auto-exposure searches. It is shared
        /// by all instances.
        /// </summary>
        public static ImageLength AutoCorrectionEstimateSize = new ImageLength( ImageLengthType.Scale, 0.015, false );

        public AutoExposure AutoExposureAI { get; private set; }
        public BitmapSource AutoExposureAIPreview { get; private set; }

        /// <summary>
        /// Runs the estimation on _taskScheduler, with AutoProgress reported from 0 to 1, and
        /// returns to Ready on success. Like the loading steps, it needs a synchronization context
        /// on the calling thread.
        /// </summary>
        private void StartAutoExposure()
        {
            CancellationToken ct = _cts.Token;

            State = RenderingEngineState.AutoExposure;
            Task.Factory.StartNew( () =>
            {
                SendAutoProgress( "Auto Exposure Estimation", 0 );
                EstimateAutoExposure();
                SendAutoProgress( "Auto Exposure Estimation", 1 );
            }, ct, TaskCreationOptions.LongRunning, _taskScheduler ).ContinueWith( ( antecedant ) =>
            {
                if ( antecedant.IsFaulted )
                {
                    LastError = antecedant.Exception;
                    State = RenderingEngineState.Faulted;
                    return;
                }

                if ( antecedant.IsCanceled )
                {
                    State = RenderingEngineState.Canceled;
                    return;
                }

                State = RenderingEngineState.Ready;
            }, TaskScheduler.FromCurrentSynchronizationContext() );
        }

        /// <summary>
        /// One candidate or result of the automatic search. All values default to 0, which means no
        /// adjustment. MSE and PSNR are filled in once the candidate has been scored.
        /// </summary>
        public class AutoExposure
        {
            public AutoExposure( double exposure = 0, double shadows = 0, double highlights = 0, double contrast = 0, double blacks = 0, double whites = 0, double saturation = 0, double vibrance = 0 )
            {
                Exposure = exposure;
                Shadows = shadows;
                Highlights = highlights;
                Contrast = contrast;
                Blacks = blacks;
                Whites = whites;
                Saturation = saturation;
                Vibrance = vibrance;
            }

            /// <summary>
            /// Not read or written by the engine code shown here.
            /// </summary>
            public bool IsActive { get; set; } = false;

            /// <summary>
            /// Written by the estimators after a candidate is scored. Lower MSE is better.
            /// </summary>
            public double MSE { get; internal set; }
            public double PSNR { get; internal set; }

            public double Exposure { get; internal set; }
            public double Contrast { get; internal set; }
            public double Shadows { get; internal set; }
            public double Highlights { get; internal set; }
            public double Saturation { get; internal set; }
            public double Vibrance { get; internal set; }
            public double Blacks { get; internal set; }
            public double Whites { get; internal set; }

            /// <summary>
            /// One line per non-zero setting. Exposure is shown with two decimals and " IL", and
            /// the other settings as whole percentages.
            /// </summary>
            public override string ToString()
            {
                StringBuilder b = new StringBuilder();

                if ( !Exposure.IsZero() )
                {
                    b.AppendLine( $"Exposure: {Exposure:F2} IL" );
                }

                if ( !Contrast.IsZero() )
                {
                    b.AppendLine( $"Contrast: {Contrast:P0}" );
                }

                if ( !Shadows.IsZero() )
                {
                    b.AppendLine( $"Shadows: {Shadows:P0}" );
                }

                if ( !Highlights.IsZero() )
                {
                    b.AppendLine( $"Highlights: {Highlights:P0}" );
                }

                if ( !Blacks.IsZero() )
                {
                    b.AppendLine( $"Blacks: {Blacks:P0}" );
                }

                if ( !Whites.IsZero() )
                {
                    b.AppendLine( $"Whites: {Whites:P0}" );
                }

                if ( !Saturation.IsZero() )
                {
                    b.AppendLine( $"Saturation: {Saturation:P0}" );
                }

                if ( !Vibrance.IsZero() )
                {
                    b.AppendLine( $"Vibrance: {Vibrance:P0}" );
                }

                return b.ToString();
            }

            /// <summary>
            /// Compact comma-joined tags for the non-zero settings. For example, Exposure 0.5 and
            /// Shadows 0.3 give exp=0.50,sha=30%, with the percent format depending on the current
            /// culture.
            /// </summary>
            public string Specs
            {
                get
                {
                    List<string> strs = new List<string>();

                    if ( !Exposure.IsZero() )
                    {
                        strs.Add( $"exp={Exposure:F2}" );
                    }

                    if ( !Shadows.IsZero() )
                    {
                        strs.Add( $"sha={Shadows:P0}" );
                    }

                    if ( !Highlights.IsZero() )
                    {
                        strs.Add( $"hi={Highlights:P0}" );
                    }

                    if ( !Contrast.IsZero() )
                    {
                        strs.Add( $"con={Contrast:P0}" );
                    }

                    if ( !Blacks.IsZero() )
                    {
                        strs.Add( $"bla={Blacks:P0}" );
                    }

                    if ( !Whites.IsZero() )
                    {
                        strs.Add( $"whi={Whites:P0}" );
                    }

                    if ( !Saturation.IsZero() )
                    {
                        strs.Add( $"sat={Saturation:P0}" );
                    }

                    if ( !Vibrance.IsZero() )
                    {
                        strs.Add( $"vib={Vibrance:P0}" );
                    }

                    return string.Join( ",", strs );
                }
            }

            /// <summary>
            /// Chains the non-zero adjustments in a fixed order: exposure, contrast,
            /// shadows/highlights, blacks/whites, saturation, vibrance. Zero values add no stage.
            /// With compute false and all values zero, the input itself is returned.
            /// </summary>
            public BitmapSource GetBitmap( BitmapSource input, bool compute = true )
            {
                BitmapSource current = input;

                if ( Exposure != 0.0 )
                {
                    current = new LutExposureBitmap( current, Exposure ) { AlphaChannelUsage = AlphaChannelUsage.PropagateChannel };
                }

                if ( Contrast != 0.0 )
                {
                    current = new ContrastedBitmap( current, Contrast ) { AlphaChannelUsage = AlphaChannelUsage.PropagateChannel };
                }

                if ( Shadows != 0.0 || Highlights != 0.0 )
                {
                    current = new ShadowsHighlightsBitmap( current, Shadows, Highlights );
                }

                if ( Blacks != 0.0 || Whites != 0.0 )
                {
                    current = new BlacksWhitesBitmap( current, Blacks, Whites );
                }

                if ( Saturation != 0.0 )
                {
                    current = new SaturationBitmap( current, Saturation, 0.0 );
                }

                if ( Vibrance != 0.0 )
                {
                    current = new VibranceBitmap( current, Vibrance );
                }

                // Wrapping in IppMemoryBitmap turns the chain into a memory bitmap.
                // EstimateSettingsColor casts the result to IppMemoryBitmap and so depends on the
                // default compute = true.
                if ( compute )
                {
                    current = new IppMemoryBitmap( current );
                }

                return current;
            }
        }

        /// <summary>
        /// Exhaustive grid search for exposure and shadows/highlights. It uses AdjustedBitmap
        /// driven by a luminosity mask and returns the candidate with the lowest MSE against
        /// target. All three images are shrunk by the same factor first, so the pixel grids match.
        /// </summary>
        public AutoExposure EstimateSettingsMono( IppMemoryBitmap input, IppMemoryBitmap luminosityMask, IppMemoryBitmap target )
        {
            // The factor comes from input's size and is also applied to the mask and target, which
            // are expected to have the same dimensions.
            double fscale = AutoCorrectionEstimateSize.ComputeScale( input.PixelWidth, input.PixelHeight, 1 );

            input = new IppMemoryBitmap( new ResizedBitmap( input, fscale, IppiInterpolationType.SUPER ) );
            input.Freeze();

            luminosityMask = new IppMemoryBitmap( new ResizedBitmap( luminosityMask, fscale, IppiInterpolationType.SUPER ) );
            luminosityMask.Freeze();

            target = new IppMemoryBitmap( new ResizedBitmap( target, fscale, IppiInterpolationType.SUPER ) );
            target.Freeze();

            // vc stays 0, so every candidate here has zero contrast.
            int vc = 0, sc, hc;
            int c;

            var parameters = new List<AutoExposure>();

            //                        exposure         shadows/highlights 
            // 17 x 21 x 21 = 7497    [-2, +2]         [-100 %, 100 %]

            for ( c = -8; c <= 8; c++ )
            {
                // Exposure steps are c/4, which is 0.25 EV. Shadows and highlights step by 0.1
                // from -1.0 to 1.0.
                for ( sc = -100; sc <= 100; sc += 10 )
                {
                    for ( hc = -100; hc <= 100; hc += 10 )
                    {
                        //              Exposure  Shadows  Highlights  Contrast  Blacks  Whites  Saturation Vibrance
                        parameters.Add( new AutoExposure( c / 4.0, sc * 0.01, hc * 0.01, vc * 0.01, 0, 0, 0, 0 ) );
                    }
                }
            }

            var parallelOptions = new System.Threading.Tasks.ParallelOptions();
            int progress = 0;
            string ctxt = "Auto Exposure Estimation 1/2";
            // Each iteration writes only to its own parameters[i], so the list needs no locking.
            // The shared counter is updated with Interlocked.
            _ = System.Threading.Tasks.Parallel.For( 0, parameters.Count, parallelOptions, i =>
              {
                  var current = parameters[i];

                  // Apply
                  var clone = new IppMemoryBitmap( new AdjustedBitmap( input, luminosityMask, current.Exposure, current.Shadows, current.Highlights ) );
                  clone.Freeze();

                  // The single-channel 32-bit float MSE requires input and target to be
                  // one-channel float images.
                  double mse = IPP.MeanSquaredError_32f_C1R( clone.Buffer, clone.Stride, target.Buffer, target.Stride, clone.Bounds() );
                  // Passing MSE times the pixel count, with the pixel count as max, gives
                  // 10*log10(N/mse). For N = 10000 and mse = 0.01, that is 60 dB.
                  double psnr = PSNR( mse * clone.PixelCount(), clone.PixelCount() );

                  clone.Dispose();

                  current.MSE = mse;
                  current.PSNR = psnr;

                  // Progress is reported on every fourth completion, and phase 1 is scaled into
                  // 0–0.46 of AutoProgress. Reports come from thread-pool threads in no fixed
                  // order.
                  int completed = Interlocked.Increment( ref progress );
                  double percentag = completed / ( parameters.Count - 1.0 );

                  // Throttle progress reports
                  if ( ( completed % 4 ) == 0 )
                  {
                      SendAutoProgress( ctxt, percentag * 0.46 );
                  }

              } );

            // Linear scan for the lowest MSE. Because the comparison is strict, the earliest
            // candidate wins a tie.
            AutoExposure max = parameters[0];
            for ( c = 1; c < parameters.Count; c++ )
            {
                if ( parameters[c].MSE < max.MSE )
                {
                    max = parameters[c];
                }
            }

            return max;
        }

        /// <summary>
        /// Second search phase: an exhaustive grid over contrast, saturation and vibrance from 0 to
        /// 1 in 0.05 steps, scored with four-channel MSE against target.
        /// </summary>
        public AutoExposure EstimateSettingsColor( IppMemoryBitmap input, IppMemoryBitmap target )
        {
            // Limit image size for performance
            double fscale = AutoCorrectionEstimateSize.ComputeScale( input.PixelWidth, input.PixelHeight, 1 );

            // Input and target are shrunk by the same factor, so their pixels line up for the MSE.
            input = new IppMemoryBitmap( new ResizedBitmap( input, fscale, IppiInterpolationType.SUPER ) );
            input.Freeze();

            target = new IppMemoryBitmap( new ResizedBitmap( target, fscale, IppiInterpolationType.SUPER ) );
            target.Freeze();

            int vc;
            int c;
            int b;

            var parameters = new List<AutoExposure>();

            //                        contrast     saturation     vibrance
            // 21 x 21 x 21 = 9261    [0, 100 %]   [0, 100 %]     [0, 100 %]

            for ( b = 0; b <= 100; b += 5 )
            {
                for ( c = 0; c <= 100; c += 5 )
                {                    
                    for ( vc = 0; vc <= 100; vc += 5 )
                    {
                        //     Exp  Shadows  Highlights  Contrast  Blacks Whites  Saturation Vibrance
                        parameters.Add( new AutoExposure( 0, 0, 0, b * 0.01, 0, 0, c*0.01, vc * 0.01 ) );
                    }
                }
            }

            var parallelOptions = new System.Threading.Tasks.ParallelOptions();
            int progress = 0;
            string ctxt = "Auto Exposure Estimation 2/2";
            // As in the mono pass, each iteration touches only its own candidate.
            _ = System.Threading.Tasks.Parallel.For( 0, parameters.Count, parallelOptions, i =>
            {
                var current = parameters[i];

                // Apply
                var clone = current.GetBitmap( input ) as IppMemoryBitmap;
                // The cast succeeds because GetBitmap is called with compute left at true.
                // VibranceBitmap inside GetBitmap throws unless input is Rgba128Float once the
                // vibrance value is non-zero.
                clone.Freeze();

                // The IPP AC4 variant compares the three colour channels of four-channel float
                // pixels and leaves alpha out.
                double mse = IPP.MeanSquaredError_32f_AC4R( clone.Buffer, clone.Stride, target.Buffer, target.Stride, clone.Bounds() );

                clone.Dispose();

                double psnr = PSNR( mse * clone.PixelCount(), clone.PixelCount() );

                current.MSE = mse;
                current.PSNR = psnr;

                int completed = Interlocked.Increment( ref progress );
                double percentag = completed / ( parameters.Count - 1.0 );

                // Throttle progress reports
                if ( ( completed % 4 ) == 0 )
                {
                    // Phase 2 fills the remaining 0.46–1.0 of the AutoProgress range.
                    SendAutoProgress( ctxt, 0.46 + percentag * 0.54 );
                }

            } );

            // Lowest MSE wins, with ties going to the earliest grid entry.
            AutoExposure max = parameters[0];
            for ( c = 1; c < parameters.Count; c++ )
            {
                if ( parameters[c].MSE < max.MSE )
                {
                    max = parameters[c];
                }
            }

            return max;
        }

        /// <summary>
        /// Peak signal-to-noise ratio in decibels, 10*log10(max²/mse). An mse of 0 yields positive
        /// infinity.
        /// </summary>
        public double PSNR( double mse, double max )
        {
            return ( 10.0 * Math.Log10( ( max * max ) / ( mse ) ) );
        }
        #endregion

        #region Custom Bitmaps
        /// <summary>
        /// Applies exposure and shadows/highlights driven by a luminosity mask.
        /// </summary>
        public class AdjustedBitmap : ChainedBitmap
        {
            /// <summary>
            /// Two-dimensional lookup table loaded once per process and shared by every instance
            /// for the final LUT2D step.
            /// </summary>
            private static readonly IppImage _dsp;

            /// <summary>
            /// Reads the embedded TIFF from the assembly containing ChainedBitmap into an
            /// interleaved 32-bit float image. If the resource is missing, every use of the type
            /// fails with a TypeInitializationException.
            /// </summary>
            static AdjustedBitmap()
            {
                using ( var str = typeof( ChainedBitmap ).Assembly.GetManifestResourceStream( @"Telranix.SolneVo.Imaging.Luts.exposure_lut.tif" ) )
                {
                    var decoder = BitmapDecoder.Create( str,
                               BitmapCreateOptions.PreservePixelFormat,
                               BitmapCacheOption.None );
                    _dsp = IppImage.Create( decoder.Frames[0], decoder.Frames[0].Bounds(), default( Int32Thickness ), IppFormat.Format32f, IppChannelOrder.Interleaved );
                }
            }


            /// <summary>
            /// The luminosity mask is kept as given. CopyPixelsCore reads all of it for each
            /// request.
            /// </summary>
            public AdjustedBitmap( BitmapSource source, BitmapSource luminosityMask, double exposure, double shadows, double highlights ) : base( source )
            {
                _luminosityMask = luminosityMask;
                _exposure = exposure;
                _shadows = shadows;
                _highlights = highlights;
            }

            private readonly double _exposure;
            private readonly double _shadows;
            private readonly double _highlights;

            private readonly BitmapSource _luminosityMask;
            /// <summary>
            /// Selects how exposure combines with shadows/highlights. In one-pass mode, exposure is
            /// folded into the shadows/highlights map instead of being applied to the pixels first.
            /// </summary>
            private bool _OnePass = false;

            public bool OnePass
            {
                get => _OnePass;
                set => _OnePass = value;
            }

            #region ChainedBitmap implementation

            /// <summary>
            /// Fills buffer from the source, then adjusts it in place with 32-bit float
            /// single-channel IPP calls. Source and mask must therefore be one-channel float images
            /// on the same pixel grid.
            /// </summary>
            protected override void CopyPixelsCore( Int32Rect sourceRect, nint buffer, int bufferSize, int stride )
            {
                base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

                dng_1d_table table = null;

                if (OnePass)
                {

                    // With no shadows/highlights, the exposure curve alone is applied to the
                    // pixels, as a 256-entry interpolated table.
                    if (!_exposure.IsZero() && _shadows.IsZero() && _highlights.IsZero())
                    {
                        table = LutExposureBitmap.InterpolateTable(_exposure, 256);
                        IPP.Curve_32f_C1IR(buffer, stride, sourceRect.OffsetTo(0, 0), table.Table, table.Count, true, true);
                    }

                    if (!_shadows.IsZero() || !_highlights.IsZero())
                    {
                        // A float map the size of the requested rectangle, to be filled by the
                        // shadows/highlights map call.
                        using var mapShadowHighlights = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.Format32f, default(Int32Thickness), true, "1");

                        // The whole mask is read, and the map is built from its top-left area
                        // sized to the request. A full-image request keeps mask and pixels
                        // aligned.
                        using (var grays = IppImage.Create(_luminosityMask, default(Int32Rect), default(Int32Thickness), IppFormat.Auto, IppChannelOrder.Interleaved, true))
                        {
                            if (!_exposure.IsZero())
                            {
                                table = LutExposureBitmap.InterpolateTable(_exposure, 256);
                                // The exposure curve is applied to the mask copy, so the
                                // shadows/highlights masking sees the exposed luminance.
                                IPP.Curve_32f_C1IR((nint)grays, grays.Stride, sourceRect.OffsetTo(0, 0), table.Table, table.Count, true, true);
                            }

                            IPP.CreateMapShadowsHighlights_32f_C1R((nint)mapShadowHighlights, mapShadowHighlights.Stride, mapShadowHighlights.Bounds,
                                (nint)grays, grays.Stride,
                                (float)_shadows, IntPtr.Zero, 0,
                                (float)_highlights, IntPtr.Zero, 0,
                                3f, 4f / 3f, 2f);

                            // Shift the map by the exposure
                            if (!_exposure.IsZero())
                            {
                                // Exposure is added to the map as a constant, so the LUT2D step
                                // applies exposure and shadows/highlights together.
                                IPP.AddC_32f_C1IR((float)_exposure, (nint)mapShadowHighlights, mapShadowHighlights.Stride, mapShadowHighlights.Bounds);
                            }
                        }

                        // Each pixel is remapped through _dsp using its own value and the map
                        // value at the same position.
                        IPP.LUT2D_32f_C1IR(buffer, stride, 
                            mapShadowHighlights.Bounds, 
                            mapShadowHighlights.Buffer, mapShadowHighlights.Stride,
                            _dsp.Buffer, new Int32Size( _dsp.Width-1, _dsp.Height - 1 ), _dsp.Stride,
                            5f, 0.1f);
                    }
                }
                else
                {
                    // Two-pass mode applies the exposure curve to the pixels first. The table
                    // built here is reused for the mask below.
                    if (!_exposure.IsZero())
                    {
                        table = LutExposureBitmap.InterpolateTable(_exposure, 256);
                        IPP.Curve_32f_C1IR(buffer, stride, sourceRect.OffsetTo(0, 0), table.Table, table.Count, true, true);
                    }

                    if ( !_shadows.IsZero() || !_highlights.IsZero() )
                    {
                        int width = sourceRect.Width;
                        int height = sourceRect.Height;

                        using var mapShadowHighlights = new IppImage(width, height, IppFormat.Format32f, default(Int32Thickness), true, "1");
                        using (var grays = IppImage.Create(_luminosityMask, default(Int32Rect), default(Int32Thickness), IppFormat.Auto, IppChannelOrder.Interleaved, true))
                        {
                            if (!_exposure.IsZero())
                            {
                                // Reaches this line only when exposure is non-zero, which is when
                                // table was assigned above.
                                IPP.Curve_32f_C1IR((nint)grays, grays.Stride, sourceRect.OffsetTo(0, 0), table.Table, table.Count, true, true);
                            }

                            IPP.CreateMapShadowsHighlights_32f_C1R((nint)mapShadowHighlights, mapShadowHighlights.Stride, mapShadowHighlights.Bounds,
                                (nint)grays, grays.Stride,
                                (float)_shadows, IntPtr.Zero, 0,
                                (float)_highlights, IntPtr.Zero, 0,
                                3f, 4f / 3f, 2f);
                        }

                        IPP.LUT2D_32f_C1IR(buffer, stride, 
                            mapShadowHighlights.Bounds, 
                            mapShadowHighlights.Buffer, mapShadowHighlights.Stride, 
                            _dsp.Buffer, new Int32Size(_dsp.Width - 1, _dsp.Height - 1), _dsp.Stride,
                                5f, 0.1f);
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Created on first access and shared process-wide. Lazy's default mode runs
        /// CreateWatermarkPyramid at most once, even when several threads ask at the same time.
        /// </summary>
        private static readonly Lazy<BitmapSourcePyramid> _watermarkPyramid = new Lazy<BitmapSourcePyramid>( CreateWatermarkPyramid );

        protected static Lazy<BitmapSourcePyramid> WatermarkPyramid => _watermarkPyramid;

        /// <summary>
        /// Loads watermark.png as a pack resource of the entry assembly, premultiplies its alpha,
        /// and builds every pyramid level with SUPER interpolation.
        /// </summary>
        private static BitmapSourcePyramid CreateWatermarkPyramid()
        {
            IppMemoryBitmap mem = new IppMemoryBitmap( new AlphaPremultBitmap( new System.Windows.Media.Imaging.BitmapImage( Telranix.SolneVo.Core.UriHelper.MakePackUri( "Resources/watermark.png", System.Reflection.Assembly.GetEntryAssembly() ) )) );
            mem.Freeze();
            BitmapSourcePyramid pyr = new BitmapSourcePyramid( mem, 1 );
            pyr.AutoCreateLevels( IppiInterpolationType.SUPER );
            return pyr;
        }

        /// <summary>
        /// Level: 0=Original, 1=Half, n=Prev/2
        /// scale = 1/2^n = Math.Pow(0.5, n)
        /// </summary>
        public static BitmapSource GetWatermarkLevel( double scale )
        {
            // Level = -round(log2(scale)), clamped to the existing levels. Scale 0.25 gives level
            // 2, and any scale above 1 gives level 0.
            int level = ( -( int )Math.Round( Math.Log( scale, 2 ) ) ).Clamp( 0, WatermarkPyramid.Value.LevelCount - 1 );

            return WatermarkPyramid.Value[level];
        }
        #endregion

        #region Render Methods
        #region Background Renderer ( Edit -> Export, Preview, Crop )

        /// <summary>
        /// Renders the full size image, the preview levels and the thumbnail in the background.
        /// </summary>
        public virtual void RenderAsync( EditSettings settings, bool computeHistogram = false, bool thumbnailOnly = false,
                                  int hoverGraduated = -1, int hoverRadial = -1, int hoverPaint = -1 )
        {
            // Calls made while loading or estimating are ignored. Processing chains are built
            // synchronously on the calling thread. Only the thumbnail, preview and histogram step
            // runs on _renderTaskScheduler, and the result comes back through RenderCompleted.
            if ( State != RenderingEngineState.Ready )
                return;

            // Cancelling first makes older renders that are still queued come back as cancelled,
            // so they raise no RenderCompleted.
            _cts.Cancel();
            _cts = new CancellationTokenSource();
            CancellationToken ct = _cts.Token;
            // The value is taken before the increment, so the first render is numbered 0.
            int timestamp = _renderTimestamp++;

            // Determine best level            
            RenderOptions options = new RenderOptions( ImagePyramid.Width, ImagePyramid.Height )
            {
                RenderIntent = RenderIntent.FullSize,
                HoverGraduatedFilter = hoverGraduated,
                HoverRadialFilter = hoverRadial,
                HoverPaintFilter = hoverPaint
            };


            List<System.Windows.Media.Imaging.BitmapSource> bitmaps = new List<BitmapSource>();

            // A null chain means the crop produced an empty or invalid rectangle. The render stops
            // without raising any event.
            BitmapSource level0 = BuildRenderChain( ImagePyramid[0], 1, settings, options );
            if ( level0 == null )
                return;
            level0.Freeze();
            bitmaps.Add( level0 );

            // Both scales are measured against the rendered level-0 size, which already reflects
            // crop and frame.
            double previewScale = RequestedPreviewSize.ComputeScale( level0.PixelWidth, level0.PixelHeight, 1 );
            double thumbnailScale = RequestedThumbnailSize.ComputeScale( level0.PixelWidth, level0.PixelHeight, 1 );

            // A scale becomes a pyramid level as round(-log2 scale). A scale of 0.1 gives 3.32,
            // which rounds to level 3. The result is then clamped to the existing levels.
            int previewPyramidLevel = ( int )( Math.Round( -Math.Log( previewScale, 2 ) ) );
            previewPyramidLevel = previewPyramidLevel.Clamp( 0, ImagePyramid.LevelCount - 1 );            

            int thumbnailPyramidLevel = ( int )( Math.Round( -Math.Log( thumbnailScale, 2 ) ) );
            thumbnailPyramidLevel = thumbnailPyramidLevel.Clamp( 0, ImagePyramid.LevelCount - 1 );

            computeHistogram = true;

            if (!thumbnailOnly)
            {
                options.RenderIntent = RenderIntent.Preview;

                // Entry i of bitmaps is the render of pyramid level i, so
                // bitmaps[previewPyramidLevel] below is the preview-sized render.
                for ( int index = 1; index <= previewPyramidLevel; index++ )
                {
                    var level = BuildRenderChain( ImagePyramid[index], Math.Pow( 0.5, index ), settings, options );
                    if ( level == null )
                        return;
                    level.Freeze();
                    bitmaps.Add( level );
                }
            }

            BitmapSource thumbnailRender = null;
            // A separate thumbnail chain is built only when the thumbnail level is deeper than the
            // deepest preview level, or when only a thumbnail was asked for. Otherwise
            // thumbnailRender stays null.
            if ( thumbnailOnly || thumbnailPyramidLevel > previewPyramidLevel )
            {
                options.RenderIntent = RenderIntent.Thumbnail;
                thumbnailRender = BuildRenderChain( ImagePyramid[thumbnailPyramidLevel], Math.Pow( 0.5, thumbnailPyramidLevel ), settings, options );
                thumbnailRender?.Freeze();
            }

            // Cancelling the token before this task starts marks it Canceled. The continuation
            // then skips the event.
            Task.Factory.StartNew( () =>
            {
                // With thumbnailOnly set, bitmaps holds just level 0, so no preview bitmap is
                // passed. The last argument is at most 4, or the processor count if that is lower.
                CreateThumbnailAndPreview( thumbnailRender, thumbnailOnly ? null : bitmaps[previewPyramidLevel], bitmaps[0].PixelWidth, bitmaps[0].PixelHeight, out var thumb, out var preview, Math.Min( 4, Environment.ProcessorCount ) );
                preview?.Freeze();
                thumb?.Freeze();
                var histo = computeHistogram ? ComputeHistogram( thumb ?? preview ) : null;
                return (thumb: thumb, histo: histo, preview: preview);

            }, ct, TaskCreationOptions.None, _renderTaskScheduler ).ContinueWith( ( antecedant ) =>
            {
                // The continuation runs whatever the outcome and filters cancelled and faulted
                // tasks itself.
                if (!antecedant.IsCanceled && !antecedant.IsFaulted)
                {
                    var t = antecedant.Result;
                    // Bitmap lists levels 0 through previewPyramidLevel. With thumbnailOnly set,
                    // the Take returns just level 0. Passing the token lets handlers check whether
                    // a newer render has already cancelled this one.
                    RenderCompleted?.Invoke(this, new RenderCompletedEventArgs(settings) 
                    { 
                        Thumbnail = t.thumb, 
                        Preview = t.preview, 
                        Bitmap = bitmaps.Take(previewPyramidLevel + 1).ToList(), 
                        Timestamp = timestamp,
                        Histogram=t.histo,
                        Token=ct
                    });
                }

            }, TaskScheduler.FromCurrentSynchronizationContext() );
        }

        /// <summary>
        /// Base image processing pipeline. Used for Edit, Export and Preview.
        /// </summary>
        /// <param name="scale">Scale of the source relative to the original image, used to scale the radii of the corrections.</param>
        public static BitmapSource BuildRenderChain( BitmapSource source, double scale, EditSettings settings, RenderOptions options )
        {
            // An OriginalPixelWidth or OriginalPixelHeight of 0 falls back to the source's own
            // size. Otherwise geometry is scaled from the stated full size.
            int outWidth = options.OriginalPixelWidth == 0 ? source.PixelWidth : options.OriginalPixelWidth;
            int outHeight = options.OriginalPixelHeight == 0 ? source.PixelHeight : options.OriginalPixelHeight;

            var destinationFormat = options.DestinationFormat;
            var destinationColorContext = options.DestinationColorContext;
            bool drawTexts = options.DrawTexts;

            // Thumbnail, preview and crop intents rotate with nearest-neighbour sampling.
            // Full-size and export renders use bilinear.
            var interpolationCrop = WarpInterpolationType.Bilinear;
            switch (options.RenderIntent)
            {
                case RenderIntent.Thumbnail:
                case RenderIntent.Preview:
                case RenderIntent.Crop:
                    interpolationCrop = WarpInterpolationType.NearestNeighbor;
                    break;
                case RenderIntent.FullSize:
                case RenderIntent.Export:
                    interpolationCrop = WarpInterpolationType.Bilinear;
                    break;
            }

            // *********************************************
            // 1) Update all matrices
            // Adjust everything to the scale now
            // *********************************************

            double targetWidth = (int)(outWidth * scale), targetHeight = (int)(outHeight * scale);
            // Maps normalized 0–1 settings coordinates to pixels of this render. For example,
            // 6000x4000 at scale 0.25 targets 1500x1000.
            var worldTransform = HomographyMatrix.CreateScaling(targetWidth, targetHeight);

            double targetSortEdge = Math.Min(targetWidth, targetHeight), targetLongEdge = Math.Max(targetWidth, targetHeight);
            MathHelper.Hypot(targetWidth, targetHeight);

            // Most stages are given Rgba128Float input, and each EnsureFormat call below keeps
            // that true as stages are added.
            source = source.EnsureFormat(PixelFormats.Rgba128Float);

            // Shared data
            MaskedBitmapHelper maskedHelper = new MaskedBitmapHelper();

            // Tilt-shift is turned into an inverted mask on the shared helper. The blur and
            // sharpen stages read it later through MaskHelper.
            if (settings.TiltShift.AffectsRender)
            {
                if (settings.TiltShift.Style == TiltShiftStyle.Gradient)
                {
                    maskedHelper.GraduatedFilters.Add(new GraduatedFilterModel(worldTransform.Transform(settings.TiltShift.StartPoint), worldTransform.Transform(settings.TiltShift.EndPoint))
                    {
                        Blur = 1.0,
                        MidPoint = settings.TiltShift.MidPoint,
                        FilterType = GraduatedFilterType.Linear,
                        InvertMask = true,
                    });
                }
                else if (settings.TiltShift.Style == TiltShiftStyle.Radial)
                {
                    // Radii are fractions of the long edge. A radius of 0.1 on a 1500-pixel long
                    // edge is 150 pixels.
                    maskedHelper.RadialFilters.Add(new RadialFilterModel(worldTransform.Transform(settings.TiltShift.Center), settings.TiltShift.Radius * targetLongEdge, settings.TiltShift.Radius * targetLongEdge)
                    {
                        Blur = 1.0,
                        InvertMask = true,
                        Feather = settings.TiltShift.Feather,
                    });
                }
                else if (settings.TiltShift.Style == TiltShiftStyle.Strokes)
                {
                    var paint = new PaintFilterModel() { Blur = 1.0, InvertMask = true };
                    var corrStrokes = settings.TiltShift;
                    foreach ( var s in corrStrokes.Strokes )
                    {
                        var m = new PaintFilterModel.StrokeModel();
                        m.Hardness=s.Hardness;
                        m.Opacity=s.Opacity;
                        m.Flow=s.Flow;
                        m.Value=s.Value;
                        m.Mask=s.Mask;
                        // Stroke radii and points are converted to target pixels, just like the
                        // graduated and radial positions.
                        m.Radius = s.Radius * targetLongEdge;
                        m.Points= s.Points.Select(p => worldTransform.Transform(p)).ToList();
                        paint.Strokes.Add(m);
                    }
                    maskedHelper.PaintFilters.Add(paint);
                }
            }

            // The semantics flags gathered from the masks decide below whether sharpening or
            // Gaussian blur stages are added.
            var semantics = maskedHelper.GetSemantics(source.Bounds());

            var current = source;

            // Exposure
            if (settings.Adjustment.HasTemperature)
            {
                // Global tone and colour stages are chained in a fixed order. Each is added only
                // when its setting is active, and these stages get no mask.
                var cc = new WhiteBalanceBitmap(current.EnsureFormat(PixelFormats.Rgba128Float), settings.Adjustment.Temperature, 0.0) { MaskHelper = null };
                current = cc;
            }

            if (settings.Adjustment.HasExposure)
            {
                var exposure = new LutExposureBitmap(current.EnsureFormat(PixelFormats.Rgba128Float), settings.Adjustment.Exposure) { AlphaChannelUsage = AlphaChannelUsage.PropagateChannel, MaskHelper = null };
                current = exposure;
            }

            if (settings.Adjustment.HasContrast)
            {
                var contrast = new ContrastedBitmap(current.EnsureFormat(PixelFormats.Rgba128Float), settings.Adjustment.Contrast) { AlphaChannelUsage = AlphaChannelUsage.PropagateChannel, MaskHelper = null };
                current = contrast;
            }

            if (settings.Adjustment.HasShadowsOrHighlights)
            {
                // Fixed tuning values for the shadows/highlights stage in the render path.
                var shadowsHighlights = new ShadowsHighlightsBitmap(current.EnsureFormat(PixelFormats.Rgba128Float), settings.Adjustment.Shadows, settings.Adjustment.Highlights);
                shadowsHighlights.MaskHelper = null;
                shadowsHighlights.Power = 2.0;
                shadowsHighlights.Radius = 30;
                shadowsHighlights.ShowMask = 0;
                shadowsHighlights.Epsilon = 0.2;
                shadowsHighlights.Type2 = false;
                current = shadowsHighlights;
            }

            if (settings.Adjustment.HasBlacksOrWhites)
            {
                var blacksWhites = new BlacksWhitesBitmap(current.EnsureFormat(PixelFormats.Rgba128Float), settings.Adjustment.Blacks, settings.Adjustment.Whites) { MaskHelper = null };
                current = blacksWhites;
            }

            if (settings.Adjustment.HasClarity)
            {
                // Clarity's radius and lambda scale with the level. At scale 0.25, the radius
                // rounds to 8 and lambda is 5.
                int radius = (int)Math.Round(30.0 * scale);
                var clarity = new ClarityBitmap(current.EnsureFormat(PixelFormats.Rgba128Float), settings.Adjustment.Clarity, 0.0)
                {
                    Lambda = 20.0 * scale,
                    SigmaColor = 0.2,
                    Radius = radius,
                    Epsilon = 0.2,
                    MaskHelper = null
                };

                current = clarity;
            }

            if (settings.Adjustment.HasSaturation)
            {
                var saturation = new SaturationBitmap(current.EnsureFormat(PixelFormats.Rgba128Float), settings.Adjustment.Saturation, 0.0) { MaskHelper = null };
                current = saturation;
            }

            if (settings.Adjustment.HasVibrance)
            {
                var vibrance = new VibranceBitmap(current.EnsureFormat(PixelFormats.Rgba128Float), settings.Adjustment.Vibrance);
                current = vibrance;
            }

            if (settings.Adjustment.HasMidtoneContrast)
            {
                // At scale 0.25, the midtone contrast radius is round(20 * 0.25) = 5.
                int radius = ( int )Math.Round( 20.0 * scale );
                var midtoneContrast = new MidtoneContrastBitmap(current.EnsureFormat(PixelFormats.Rgba128Float), settings.Adjustment.MidtoneContrast, radius, 0.01 );

                current = midtoneContrast;
            }

            if (settings.Filter.AffectsRender)
            {
                // A filter whose id is unknown, or which has no 3D LUT, is skipped silently.
                var lut = LutDataSource.Filters.FirstOrDefault(l => l.UniqueId == settings.Filter.LutId);
                if (lut != null && lut.Lut3D != null)
                {
                    var filter = new LutBitmap(current.EnsureFormat(PixelFormats.Rgba128Float), lut.Lut3D, settings.Filter.LutAmount) { Tag = LutUsage.Filter };
                    current = filter;
                }
            }

            if (settings.Denoise.AffectsRender)
            {
                // Thumbnails are denoised only when they are rendered at scale 1. A rounded radius
                // of 0 skips the stage, for example Lambda 3 at scale 0.125 gives round(0.375) =
                // 0.
                if (RenderIntent.Thumbnail != options.RenderIntent || scale.IsOne())
                {
                    int radius = (int)Math.Round(settings.Denoise.Lambda * scale);

                    if (radius >= 1)
                    {
                        current = new FGSDenoisedBitmap(current.EnsureFormat(PixelFormats.Rgba128Float), settings.Denoise.Sigma, settings.Denoise.SigmaColor, radius, 0.05, radius, 0.05);
                    }
                }
            }

            if ((settings.Sharpen.AffectsRender && settings.Sharpen.Amount > 0) || semantics.HasFlag(MaskSemantic.Sharpen))
            {
                if (RenderIntent.Thumbnail != options.RenderIntent)
                {
                    // Thumbnails are never sharpened. At reduced scales, a radius below 0.1 pixel
                    // skips the stage, for example Radius 1 at scale 0.0625.
                    double radius = settings.Sharpen.Radius * scale;

                    if (scale == 1 || radius >= 0.1)
                    {
                        LabSharpenedBitmap sharpen = new LabSharpenedBitmap(current.EnsureFormat(PixelFormats.Rgba128Float), settings.Sharpen.Amount, radius, settings.Sharpen.ReduceNoise, 8 * scale) { MaskHelper = maskedHelper };
                        current = sharpen;
                    }
                }
            }
            
            if(semantics.HasFlag( MaskSemantic.GausianBlur ))
            {
                // The blur radius is 2% of the short edge per unit of BlurRadius, so 0.5 on a
                // 1000-pixel short edge gives 10 pixels.
                double blurRadius = settings.TiltShift.BlurRadius * targetSortEdge * 0.02;

                // Because && binds tighter than ||, this means: any positive radius at full scale,
                // or at least one pixel at any scale.
                if ( scale == 1 && blurRadius > 0 || blurRadius >= 1 )
                {
                    TiltShiftedBitmap3 tiltShifted = new TiltShiftedBitmap3( current.EnsureFormat( PixelFormats.Rgba128Float ), blurRadius, settings.TiltShift.BokehBrightness ) { MaskHelper = maskedHelper };
                    current = tiltShifted;
                }
            }            

            if (settings.Texture.AffectsRender)
            {
                var texture = DataSource<TextureDataSource, TextureDataItem>.Items.FirstOrDefault(t => t.UniqueId == settings.Texture.TextureId);
                if (texture != null)
                {
                    // The texture size is reduced to fit the current image. A zero width or height
                    // skips the texture.
                    var size = texture.GetReducedSize(current.Size(), out var fillScale);
                    if (size.Width > 0 && size.Height > 0)
                    {
                        // Bilinear sampling is used when the texture is enlarged by at least 2x.
                        // Thumbnail and preview intents override this choice.
                        var mode = fillScale >= 2 ? WarpInterpolationType.Bilinear : WarpInterpolationType.NearestNeighbor;
                        if (options.RenderIntent == RenderIntent.Thumbnail)
                            mode = WarpInterpolationType.Nearest;
                        else if (options.RenderIntent == RenderIntent.Preview)
                            mode = WarpInterpolationType.NearestNeighbor;

                        current = new TexturedBitmap( current.EnsureFormat( PixelFormats.Rgba128Float ),
                                               texture.FullPath,
                                               size,
                                               settings.Texture.BlendMode,
                                               mode, settings.Texture.Intensity, settings.Texture.Fill, 0.5, 0.5 );
                    }
                }
            }

            if (settings.Grain.AffectsRender)
            {
                // Grain is left off thumbnails and levels below half scale, and its amount is
                // scaled with the level.
                if (options.RenderIntent != RenderIntent.Thumbnail && scale >= 0.5 )
                {
                    current = new DitheredBitmap(current.EnsureFormat(PixelFormats.Rgba128Float), settings.Grain.Amount * scale);
                }
            }

            // Make sure this is called before CroppedBitmap
            // otherwise in rotate crops, we would have access
            // to mask content that was outside crop.
            if ( maskedHelper.HasFilters )
            {
                // The empty-mask overlay is only drawn for full-size and preview renders, never
                // for thumbnails, crop or export.
                if ( options.RenderIntent == RenderIntent.FullSize || options.RenderIntent == RenderIntent.Preview )
                {
                    // Highlight empty masks
                    if ( !maskedHelper.IsIdentity( current.Bounds(), MaskSemantic.None ) )
                    {
                        current = new ShowEmptyMaskBitmap( current.EnsureFormat( PixelFormats.Rgba128Float ) ) { MaskHelper = maskedHelper };
                    }
                }

                // Generate Mask
                current = new MaskGeneratorBitmap( current, source, 0 ) { MaskHelper = maskedHelper };
            }

            // Apply after MaskGeneratorBitmap so masks can operate independantly
            if ( settings.Lut.AffectsRender )
            {
                // An unknown LUT id, or a LUT with no 3D data, is skipped silently.
                var lut = DataSource<LutDataSource, LutDataItem>.Items.FirstOrDefault( l => l.UniqueId == settings.Lut.Id );
                if ( lut != null && lut.Lut3D != null )
                {
                    var filter = new LutBitmap( current.EnsureFormat( PixelFormats.Rgba128Float ), lut.Lut3D, settings.Lut.Amount ) { Tag = LutUsage.Lut };
                    current = filter;
                }
            }

            int dx = 0, dy = 0;

            // Crop intent skips crop, vignette, frame and orientation, so the crop view gets the
            // uncropped, unrotated image.
            if ( options.RenderIntent != RenderIntent.Crop && settings.Crop.AffectsRender )
            {
                // Crop rect are in range 0-1, convert it to world coordinates
                Rect rect = settings.Crop.CropRect;
                // CropRect is normalized, so it is scaled to target pixels. A rect of 0.5 width on
                // a 1500-pixel target is 750 pixels wide.
                rect.Scale( targetWidth, targetHeight );
                try
                {
                    // The crop rectangle is computed in the bounds of the rotated image. Thumbnail
                    // and preview intents pass true for the last flag.
                    Int32Rect crop = new CropHelper( current.PixelWidth, current.PixelHeight, settings.Crop.Angle, rect,
                        options.RenderIntent == RenderIntent.Thumbnail || options.RenderIntent == RenderIntent.Preview ).CropRectInTransformedBoundsCoordinates;

                    // Any empty rectangle makes the whole chain return null, and RenderAsync
                    // treats that as "skip this render".
                    if ( crop.Width == 0 || crop.Height == 0 )
                        return null;

                    if ( !settings.Crop.Angle.IsZero() )
                    {
                        current = new RotatedBitmap( current, settings.Crop.Angle, interpolationCrop );
                    }

                    // The rectangle is clipped to the rotated image's real bounds, since rotation
                    // changes the bounds.
                    crop = crop.Intersect( current.Bounds() );

                    if (crop.Width == 0 || crop.Height == 0)
                        return null;

                    current = new CroppedBitmapEx(current, crop);
                }
                catch( Exception )
                {
                    // Any crop or rotation error is turned into a null chain instead of being
                    // passed on.
                    return null;
                }
            }

            if (options.RenderIntent != RenderIntent.Crop && settings.Vignetting.AffectsRender)
            {
                current = new VignettedBitmap(current.EnsureFormat(PixelFormats.Rgba128Float), settings.Vignetting.Amount, settings.Vignetting.MidPoint, settings.Vignetting.Feather, CodePath.SSE);
            }

            if (options.RenderIntent != RenderIntent.Crop && settings.Frame.AffectsRender)
            {
                var frame = DataSource<FrameDataSource, FrameDataItem>.Items.FirstOrDefault(f => f.UniqueId == settings.Frame.FrameId);
                if (frame != null)
                {
                    var sides = frame.GetSides(current.Size(), settings.Frame.Angle, settings.Frame.ScaleFactor, out var scaleFactor);
                    // Only frames that can be colorized use the chosen colour. A null colour, or a
                    // frame that cannot be colorized, uses Transparent.
                    var frameColor = frame.CanColorize ? settings.Frame.Color ?? Colors.Transparent : Colors.Transparent;

                    dx += (int)Math.Ceiling(sides[0].OpaqueWidth * scaleFactor);
                    dy += (int)Math.Ceiling(sides[1].OpaqueWidth * scaleFactor);

                    current = new FramedBitmap(current.EnsureFormat(PixelFormats.Rgba128Float), sides, scaleFactor, frameColor) { DontOverlap = frame.DontOverlap };
                }
            }

            if (options.RenderIntent != RenderIntent.Crop && settings.Orientation.AffectsRender)
            {
                // Orientation is applied after crop and frame, so the rotation or flip turns the
                // framed result.
                current = new RotateFlipBitmap(current, settings.Orientation.RotateFlip);
            }

            // If current is a custom format, undo pixel format
            // change for reapplying later
            if (current is IppFormatConvertedBitmap cfb)
                current = cfb.Source;

            if (options.DrawWatermark)
            {
                // The watermark level is chosen by the same log2 rule as the render scale, so its
                // size tracks the level being rendered.
                current = new AlphaBlendBitmap(current, GetWatermarkLevel(scale), true, true);
            }

            // For an sRGB destination only the pixel format changes. An RGB ICC profile gets a
            // full colour-space conversion from sRGB. Any other profile colour space falls back to
            // a format change only.
            if (destinationColorContext.IsSRGB())
            {
                if (destinationFormat != current.Format)
                    current = new IppFormatConvertedBitmap(current, destinationFormat);
            }
            else if (ColorProfileSource.GetICCProfile(destinationColorContext, true).ColorSpace == System.Colorimetry.ColorSpaceSignature.rgbData)
            {
                current = new ColorSpaceConvertedBitmap(current, dng_space_sRGB.Instance, ColorProfileSource.GetICCProfile(destinationColorContext, true), destinationFormat, false);
            }
            else
            {
                if (destinationFormat != current.Format)
                    current = new IppFormatConvertedBitmap(current, destinationFormat);
            }

            return current;
        }

        /// <summary>
        /// Applies one of two embedded 3D LUTs, blending by the amount's magnitude. The sign picks
        /// the positive or negative LUT, so -0.4 uses the negative LUT at strength 0.4.
        /// </summary>
        public class VibranceBitmap : ChainedBitmap
        {
            private readonly float _amount;
            /// <summary>
            /// Each LUT is parsed from its embedded .cube resource on first use and shared by every
            /// instance.
            /// </summary>
            private static readonly Lazy<Lut3D> _hvsPlus = new Lazy<Lut3D>( static () =>
            {
                var assembly = typeof( ChainedBitmap ).Assembly;
                using var buffer = assembly.GetManifestResourceStream( @"Telranix.SolneVo.Imaging.Luts.Vibrance+100.cube" );
                return Lut3D.Parse( buffer );
            } );

            private static readonly Lazy<Lut3D> _hvsMinus = new Lazy<Lut3D>( static () =>
            {
                var assembly = typeof( ChainedBitmap ).Assembly;
                using var buffer = assembly.GetManifestResourceStream( @"Telranix.SolneVo.Imaging.Luts.Vibrance-100.cube" );
                return Lut3D.Parse( buffer );
            } );

            public VibranceBitmap(BitmapSource source, double amount) : base(source)
            {
                _amount = (float)amount;

                // The check runs after the base constructor, so any source that is not
                // Rgba128Float throws ArgumentOutOfRangeException.
                if (source.Format != PixelFormats.Rgba128Float)
                    throw new ArgumentOutOfRangeException("source.Format", "Rgba128Float expected.");
            }

            #region ChainedBitmap implementation

            protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
            {
                base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

                if( !_amount.IsZero() )
                {
                    // A zero amount leaves the copied pixels unchanged.
                    var lut = _amount > 0 ? _hvsPlus.Value : _hvsMinus.Value;
                    var strength = MathF.Abs( _amount );
                    IPP.LUT3D_32f_AC4IR( buffer, stride, sourceRect.OffsetTo( 0, 0 ), lut.Data, lut.Size, strength, true );
                }
            }
            #endregion
        }

        /// <summary>
        /// Holds its amount, radius and eps, plus two interpolation helpers.
        /// </summary>
        public class MidtoneContrastBitmap : ChainedBitmap
        {
            public MidtoneContrastBitmap( BitmapSource source, double amount, int radius, double eps ) : base( source )
            {
                _amount = (float)amount;
                _radius = radius;
                _eps = eps;
            }

            /// <summary>
            /// Quintic smootherstep 6x^5 - 15x^4 + 10x^3. It maps 0 to 0, 0.5 to 0.5 and 1 to 1,
            /// with flat ends.
            /// </summary>
            private float SmootherStep( float x )
            {
                return (x * x * x * (x * (x * 6.0f - 15.0f) + 10.0f));
            }

            /// <summary>
            /// Linear interpolation. A weight of 0 returns a0 and a weight of 1 returns a1.
            /// </summary>
            private float Lerp( float a0, float a1, float w )
            {
                return a0 + (a1 - a0) * w;
            }

            private readonly float _amount;
            private readonly int _radius;
            private readonly double _eps;
        }
        #endregion
        #region Histogram & Statistics
        /// <summary>
        /// Builds 256-bin RGB histograms from a shrunk 8-bit copy of the image, derives an L
        /// channel, and sets Peak and MaxHeight for scaling the display.
        /// </summary>
        protected virtual HistogramData ComputeHistogram( IppMemoryBitmap source )
        {
            int levels = 256;
            HistogramData histogram = new HistogramData( levels );
            int[] alpha = null;

            // Downscale the image before computing the histogram
            using ( var image = IppImage.Create( source, default( Int32Rect ), default( Int32Thickness ), IppFormat.Format8u, IppChannelOrder.Interleaved ) )
            {
                // A fixed Scale-type length decides how far the image is shrunk before counting.
                var reducedSize = new ImageLength( ImageLengthType.Scale, 0.016384, true );
                reducedSize.ComputeSize( image.Width, image.Height, out int width, out int height );

                using var resized = IppImage.ResizeSuper( image, new Int32Size( width, height ) );
                // The alpha histogram is produced but not stored.
                resized.Histogram( levels, out histogram.R, out histogram.G, out histogram.B, out alpha );
            }

            for( int i = 0; i < levels; ++i)
            {
                // Each L bin is the Rec. 601 weighted sum of the R, G and B counts in that bin,
                // not a count of per-pixel luma. For R=100, G=200 and B=50, that is 29.9 + 117.4 +
                // 5.7, which rounds to 153.
                histogram.L[i] = ( int )Math.Round( 0.299 * histogram.R[i] + 0.587 * histogram.G[i] + 0.114 * histogram.B[i] );
            }

            // The array is sized from the three channel lengths, but the copies use offsets of
            // levels, so each channel array is assumed to hold exactly 256 entries.
            var ch = new int[histogram.G.Length + histogram.R.Length + histogram.B.Length];
            histogram.R.CopyTo( ch, 0 );
            histogram.G.CopyTo( ch, levels );
            histogram.B.CopyTo( ch, levels * 2 );

            // Peak is the largest single bin across R, G and B. MaxHeight is the mean plus two
            // population standard deviations of those 768 counts, which keeps one extreme bin from
            // flattening the chart.
            histogram.Peak = ch.Max();
            double mean = ch.Average();
            // The length guard avoids dividing by zero for an empty array.
            double sumSq = Math.Sqrt( ch.Select( val => ( val - mean ) * ( val - mean ) ).Sum() / ( ch.Length != 0 ? ch.Length : 1 ) );
            histogram.MaxHeight = ( int )Math.Round( mean + sumSq * 2 );            
            return histogram;
        }
        #endregion
        #endregion
    }
}
