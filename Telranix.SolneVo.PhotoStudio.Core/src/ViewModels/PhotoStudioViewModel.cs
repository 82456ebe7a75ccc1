/*
 * Base view model for photo-editing modules: it registers module commands with the shared command
 * service and tracks license and watermark state. It also shows a feedback button for a limited
 * time after certain long-running operations, and exports the edited image. An export raises
 * Exporting, cancels any earlier export and runs the subclass's ExportCore on a one-at-a-time
 * scheduler into a ".temporary" file. That file then replaces the target, metadata is copied from
 * the source document, and Exported is raised on the caller's synchronization context. Export
 * settings load lazily from a shared file and are saved back on dispose. Subclass helpers must run
 * in order: AddWatermarkIfNeeded before ScaleImageIfNeeded, then SaveAsJpegOrPngToStream to
 * encode.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Controls.Threading;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Services;
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.Documents.Commands;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;
using Telranix.SolneVo.PhotoStudio.Core.Enums;
using Telranix.SolneVo.PhotoStudio.Core.Helpers;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Core.Properties;
using Telranix.SolneVo.PhotoStudio.Core.Services;
using Microsoft.Win32;
using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Core.ViewModels
{
    /// <summary>
    /// Subclasses must supply QueryThumbnail and GetImageForPrint, and normally override
    /// InitializeCommands and ExportCore to add their own commands and encoding.
    /// </summary>
    public abstract class PhotoStudioViewModel : SceneViewModel
    {
        /// <summary>
        /// Points to "last_export.settings" in the shared directory; the ExportSettings getter
        /// reads it lazily and DisposeManagedResources writes it back.
        /// </summary>
        private readonly string _exportSettingsPath;

        private ICommandService _commandService;
        private ImageExportSettings? _exportSettings;
        private ThumbnailBitmap? _thumbnail;
        /// <summary>
        /// A concurrency level of 1 means queued export tasks run one after another, never in
        /// parallel.
        /// </summary>
        private readonly TaskScheduler _exportScheduler;

        /// <summary>
        /// Replaced on every export call after the previous source is cancelled, so only the newest
        /// export holds a live token.
        /// </summary>
        private CancellationTokenSource _cancellationSource;

        /// <summary>
        /// Time the feedback button stays visible; a zero or negative value leaves it shown,
        /// because StartFeedbackTimer only starts the timer when Ticks is positive.
        /// </summary>
        public static TimeSpan FeedbackButtonShowDuration = TimeSpan.FromSeconds(20);
        protected readonly IEventAggregator _eventAggregator;
        protected readonly ITryAndBuyService _tryAndBuyService;
        private readonly DispatcherTimer _feedbackTimer;
        private readonly bool _inDevMode;
        private readonly CommandTarget _commandTarget;
        private readonly bool _isBusy = false;
        private bool _isFeedbackButtonVisible;
        private bool _isExporting;

        /// <summary>
        /// Queries the thumbnail of the image.
        /// </summary>
        public abstract ThumbnailBitmap QueryThumbnail();

        /// <summary>
        /// Gets the image used for printing.
        /// </summary>
        public abstract BitmapSource GetImageForPrint();

        /// <summary>
        /// Uses the runtime type, so each subclass gets its own folder; for example, a type named
        /// CropViewModel resolves to the user directory for "Crop".
        /// </summary>
        public virtual string ModuleDirectory => DirectoryHelper.GetUserDirectory(GetType().Name.Replace("ViewModel", ""));

        public PhotoStudioViewModel(PhotoStudioDocument document)
            : base(document)
        {
            string mydocumentPath = DirectoryHelper.SharedDirectory;
            _exportSettingsPath = Path.Combine(mydocumentPath, "last_export.settings");
            // Shared by all exports from this instance so that a new export waits behind a running
            // one instead of writing concurrently.
            _exportScheduler = new LimitedConcurrencyLevelTaskScheduler(1);
            _cancellationSource = new CancellationTokenSource();
            _feedbackTimer = new DispatcherTimer(DispatcherPriority.Normal);
            _commandTarget = new CommandTarget();

            // The target is registered before InitializeCommands runs, so commands added there
            // land in a target the command service already knows.
            _commandService = DesignerContext.CommandService;
            _commandService.AddTarget(CommandTarget);

            // InitializeCommands is virtual and called from this constructor, so an override runs
            // before the derived constructor body and cannot rely on fields that body sets.
            InitializeCommands();

            DesignerContext.LicenseService.LicenseChanged += OnLicenseChanged;
            // Both services are looked up with nullable casts; the event subscription is skipped
            // when no aggregator is registered.
            _tryAndBuyService = (ITryAndBuyService?)DesignerContext.GetService(typeof(ITryAndBuyService));
            _eventAggregator = (IEventAggregator?)DesignerContext.GetService(typeof(IEventAggregator));
            _eventAggregator?.GetEvent<LongRunningOperationFinishedEvent>().Subscribe(OnLongRunningOperationFinished);
            _feedbackTimer.Tick += OnFeedbackTimerTick;
            IWinOsRegistryService registryService = (IWinOsRegistryService)DesignerContext.GetService(typeof(IWinOsRegistryService));
            // Read once here, so the application mode is fixed for the lifetime of the view model.
            _inDevMode = registryService.GetSolneVoApplicationMode() == ApplicationMode.DeveloppementMode;
        }

        /// <summary>
        /// True if we are running SolneVo in the development mode.
        /// </summary>
        public bool InDevMode => _inDevMode;

        /// <summary>
        /// True if Try and Buy mode is enabled
        /// </summary>
        protected bool IsTryAndBuy
        {
            // False when no try-and-buy service is registered.
            get { return _tryAndBuyService?.IsTryAndBuy == true; }
        }

        public ThumbnailBitmap? Thumbnail
        {
            get { return _thumbnail; }
            set
            {
                SetAndRaisePropertyChanged(ref _thumbnail, value);
            }
        }

        public new DesignerContextBase DesignerContext => (DesignerContextBase)base.DesignerContext;

        public UndoService UndoService => Document.UndoService;

        /// <summary>
        /// Reached through OnLicenseChanged; both properties derive from the current license, so
        /// bindings must re-read them.
        /// </summary>
        protected virtual void OnLicenceChanged(LicenseFlags license)
        {
            RaisePropertyChanged(nameof(IsWatermarkVisible));
            RaisePropertyChanged(nameof(CurrentLicence));
        }

        public LicenseFlags CurrentLicence
        {
            get { return DesignerContext.LicenseService.License; }
        }

        public virtual bool IsWatermarkVisible
        {
            get
            {
                // When the document's metadata requires a higher license than the user holds, the
                // try-and-buy service alone decides; otherwise a watermark appears only when there
                // is no license at all. The document must have CompatibleBitmapMetadata set.
                if (Document.CompatibleBitmapMetadata!.License > CurrentLicence)
                {
                    return _tryAndBuyService.DisplayWatermark;
                }
                return CurrentLicence == LicenseFlags.None && _tryAndBuyService.DisplayWatermark;
            }
        }
        /// <summary>
        /// Null commands are ignored, so subclasses can pass factory results that may be null
        /// without checking.
        /// </summary>
        protected void AddCommand(string commandName, SceneCommand? command)
        {
            if (command is not null)
            {
                CommandTarget.AddCommand(commandName, command);
            }
        }

        public new PhotoStudioDocument Document => (PhotoStudioDocument)base.Document;

        public ICommandTarget CommandTarget => _commandTarget;

        protected virtual void InitializeCommands()
        {
        }

        /// <summary>
        /// Undoes the constructor's AddTarget after emptying the target, so the command service
        /// stops routing to this view model.
        /// </summary>
        private void RemoveCommands()
        {
            CommandTarget.ClearCommands();
            _commandService.RemoveTarget(CommandTarget);
        }

        /// <summary>
        /// Reading ExportSettings here creates the settings if they were never loaded, so the
        /// settings file is written even when no export happened.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            RemoveCommands();

            ExportSettings.Save(_exportSettingsPath);

            DesignerContext.LicenseService.LicenseChanged -= OnLicenseChanged; // Kind of dispose

            base.DisposeManagedResources();
        }

        /// <summary>
        /// The base implementation produces no bitmap and no outputs; subclasses that support this
        /// override it.
        /// </summary>
        public virtual BitmapSource GetCompatibleBitmap(bool applied, out ThumbnailBitmap? thumbnail, out CompatibleBitmapMetadata? metadata)
        {
            metadata = null;
            thumbnail = null;
            return null;
        }

        public virtual AnalyticsEditCollection GetCurrentEdits()
        {
            return new AnalyticsEditCollection();
        }

        public virtual ImageExportSettings ExportSettings
        {
            // On first access, saved settings are parsed or defaults created, and the thumbnail
            // request handler is attached once. Every access then forces Jpeg and a ".jpg"
            // extension, so "photo.png" set by a caller reads back as "photo.jpg".
            get
            {
                // Get (or create then get) settings to save a new documents settings (defaults)
                if (_exportSettings is null)
                {
                    if (!ImageExportSettings.TryParse(_exportSettingsPath, out _exportSettings))
                    {
                        _exportSettings = new ImageExportSettings();
                    }

                    _exportSettings.ThumbnailRequested += OnExportThumbnailRequest;
                    _exportSettings.OriginalFileName = Document.Path;
                    _exportSettings.Format = ImageExportFormat.Jpeg;
                    // The default name is built from the document path with the "_solneVo" suffix
                    // and a ".jpg" extension.
                    _exportSettings.DefaultFileName = ImageExportSettings.GetDefaultFileName(Document.Path, "_solneVo", ".jpg");
                    _exportSettings.FileName = _exportSettings.DefaultFileName;
                }

                _exportSettings.Format = ImageExportFormat.Jpeg;
                _exportSettings.FileName = Path.ChangeExtension(_exportSettings.FileName, ".jpg");

                return _exportSettings;
            }
        }

        /// <summary>
        /// The settings object cancels its thumbnail request when no thumbnail could be produced.
        /// </summary>
        private void OnExportThumbnailRequest(object sender, CancelEventArgs e)
        {
            e.Cancel = !OnQueryThumbnail();
        }

        /// <summary>
        /// When a watermark applies, it is scaled by thumbnail width over original width: a 400
        /// pixel thumbnail of a 1600 pixel image gives 0.25, so the watermark is shrunk to a
        /// quarter. A null thumbnail leaves ExportSettings.Thumbnail unchanged and returns false.
        /// </summary>
        protected virtual bool OnQueryThumbnail()
        {
            ThumbnailBitmap? thumbnail = QueryThumbnail();
            if (thumbnail is not null)
            {
                if (_tryAndBuyService.DisplayWatermark && IsWatermarkVisible)
                {
                    var scale = (double)thumbnail.PixelWidth / thumbnail.OriginalPixelWidth;

                    double reductionCount = Math.Round(-Math.Log(scale, 2)); // For now, we assume the thumbnail reduction is a divider of 2

                    thumbnail = (ThumbnailBitmap)ApplyWatermark(thumbnail, scale);

                    // Freezing the new watermarked bitmap makes it read-only and usable from other
                    // threads, such as the export task.
                    thumbnail.Freeze();
                }

                ExportSettings.Thumbnail = thumbnail;
            }

            return thumbnail is not null;
        }

        public virtual bool IsBusy
        {
            get
            {
                return _isBusy;
            }
        }

        /// <summary>
        /// InvalidateRequerySuggested makes WPF re-evaluate CanExecute on commands, so buttons
        /// enable or disable with the busy state.
        /// </summary>
        protected virtual void UpdateIsBusy(bool invalidateCommands = true)
        {
            RaisePropertyChanged(nameof(IsBusy));
            if (invalidateCommands)
            {
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public bool IsFeedbackButtonVisible
        {
            get { return _isFeedbackButtonVisible; }
            set { SetAndRaisePropertyChanged(ref _isFeedbackButtonVisible, value); }
        }

        /// <summary>
        /// Stopping before setting the interval and starting again restarts the countdown from now,
        /// so repeated calls extend the delay.
        /// </summary>
        protected static void StartTimer(DispatcherTimer timer, TimeSpan duration)
        {
            if (timer.IsEnabled)
                timer.Stop();

            timer.Interval = duration;
            timer.Start();
        }

        /// <summary>
        /// Taking the timer by ref lets this method null the caller's field; a null timer is
        /// ignored.
        /// </summary>
        protected void StopTimer(ref DispatcherTimer? timer)
        {
            if (timer is not null)
            {
                timer.Stop();
                timer = null;
            }
        }

        private void StartFeedbackTimer(DispatcherTimer timer, TimeSpan duration)
        {
            // Restart timer
            if (timer.IsEnabled)
                timer.Stop();

            // The timer is already stopped above, but the button is not shown when the document's
            // metadata lists any modules.
            if (Document.CompatibleBitmapMetadata.Modules.Count > 0)
            {
                return;
            }

            IsFeedbackButtonVisible = true;

            // Hide after a delay
            if (duration.Ticks > 0)
            {
                StartTimer(timer, duration);
            }

        }


        /// <summary>
        /// Only the listed features trigger the feedback button; a null payload gives a null
        /// feature type, which matches no case.
        /// </summary>
        private void OnLongRunningOperationFinished(LongRunningOperationFinishedPayload payload)
        {
            switch (payload?.FeatureType)
            {
                case FeatureType.Crop:
                case FeatureType.ArtisticEffects:
                case FeatureType.BackgroundEditor:
                case FeatureType.BackgroundMaterials:
                case FeatureType.DesignerFrames:
                    StartFeedbackTimer(_feedbackTimer, FeedbackButtonShowDuration);
                    break;
            }
        }

        /// <summary>
        /// UpdateIsBusy runs only when the value actually changes, which avoids needless command
        /// requery.
        /// </summary>
        public bool IsExporting
        {
            get { return _isExporting; }
            set
            {
                if (SetAndRaisePropertyChanged(ref _isExporting, value))
                {
                    UpdateIsBusy();
                }
            }
        }

        /// <summary>
        /// These raisers call handlers on whatever thread invokes them; OnExportProgress is raised
        /// from inside the background export task.
        /// </summary>
        protected virtual void OnExporting(ExportStartedEventArgs e)
        {
            Exporting?.Invoke(this, e);
        }

        protected virtual void OnExported(ExportCompletedEventArgs e)
        {
            Exported?.Invoke(this, e);
        }

        protected virtual void OnExportProgress(ExportProgressEventArgs e)
        {
            ExportProgress?.Invoke(this, e);
        }

        public event ExportStartedEventHandler Exporting;

        [SuppressMessage("Style", "IDE0059", Justification = "False positive")]
        public event ExportCompletedEventHandler Exported;

        public event ExportProgressEventHandler ExportProgress;

        /// <summary>
        /// Must be called on a thread with a synchronization context, such as the UI thread,
        /// because the continuation is scheduled with
        /// TaskScheduler.FromCurrentSynchronizationContext.
        /// </summary>
        public void ExportWithLastSettingsAsync(object userState = null)
        {
            var startedEventArgs = new ExportStartedEventArgs(true, false);
            // Handlers can set Cancel to stop the export before any file work starts or any event
            // other than Exporting is raised.
            OnExporting(startedEventArgs);

            // Cancel export
            if (startedEventArgs.Cancel)
            {
                return;
            }

            string fileName = ExportSettings.GetOutputFileName(Document.Path);
            bool fileExported = false;
            // The image is written to a side file first, so an existing output is replaced only
            // after a complete write.
            string temporaryFileName = fileName + ".temporary";

            // Make sure we don't save to a file that's already opened.
            // Raising this exception most likely a logic error in the caller
            if (File.Exists(temporaryFileName) && File.GetAttributes(temporaryFileName).HasFlag(FileAttributes.ReadOnly))
            {
                throw new UnauthorizedAccessException(
                    string.Format(CultureInfo.CurrentCulture, ExceptionStringTable.FileIsReadOnly, fileName));
            }

            // Canceling old task
            _cancellationSource.Cancel();
            // The previous export's token is signaled, so a queued task that has not started yet
            // is cancelled by StartNew without running. A running ExportCore stops only if it
            // checks its token.
            _cancellationSource = new CancellationTokenSource();

            CancellationToken token = _cancellationSource.Token;
            IsExporting = true;
            // The task runs on the single-concurrency scheduler with the LongRunning hint, and
            // receives the new token both for StartNew and for ExportCore.
            Task.Factory
                .StartNew(() =>
                {
                    try
                    {
                        // Make sure the directory exists
                        FileInfo fileInfo = new FileInfo(temporaryFileName);
                        if (!Directory.Exists(Path.GetDirectoryName(temporaryFileName)))
                        {
                            fileInfo.Directory!.Create();
                        }

                        // FileMode.Create truncates any leftover temporary file from an earlier
                        // attempt.
                        using (Stream stream = new FileStream(temporaryFileName, FileMode.Create, FileAccess.Write))
                        {
                            ExportCore(stream, token);
                            // Set only when ExportCore returns without throwing; the finally block
                            // uses this flag to choose between replacing the target and deleting
                            // the partial file.
                            fileExported = true;
                        }
                    }
                    finally
                    {
                        // This runs whether ExportCore succeeded or threw; an exception still
                        // propagates and marks the task faulted for the continuation.
                        if (fileExported)
                        {
                            // Re-create file
                            bool outFileExisted = false;
                            DateTime outFileCreationTime = DateTime.Now;
                            try
                            {
                                if (File.Exists(fileName))
                                {
                                    // The old creation time is kept so the replaced file still
                                    // shows when it was first created. Attributes are reset to
                                    // Normal so a read-only target can be deleted.
                                    outFileCreationTime = File.GetCreationTime(fileName);
                                    outFileExisted = true;

                                    File.SetAttributes(fileName, FileAttributes.Normal);
                                    File.Delete(fileName);
                                }
                            }
                            catch (IOException)
                            {
                                // Exiftool may be reading the file
                            }

                            // If the delete above failed with an IOException and the target still
                            // exists, File.Move throws and the task ends faulted.
                            File.Move(temporaryFileName, fileName);

                            // Try to restore exif
                            try
                            {
                                var exifToolHelper = ExifToolHelper.Instance;
                                if (exifToolHelper.IsPresent)
                                {
                                    // A progress value of -1 with no state tells listeners that
                                    // the metadata copy has no measurable progress.
                                    OnExportProgress(new ExportProgressEventArgs(-1, null)); // Make it marqueing it. 
                                    // Copies metadata from the source document to the new file;
                                    // any failure here is swallowed and the export still counts as
                                    // successful.
                                    exifToolHelper.CopyMetaData(Document.Path, fileName);
                                }
                            }
                            catch (Exception)
                            {
                                // Ignored since there is no user impact.
                            }

                            // Restores the creation time only when an existing file was replaced;
                            // a new file keeps its own time.
                            if (outFileExisted)
                            {
                                File.SetCreationTime(fileName, outFileCreationTime);
                            }
                        }
                        else
                        {
                            // Make sure there is no file left
                            if (File.Exists(temporaryFileName))
                            {
                                // After a failed or cancelled write, the partial temporary file is
                                // removed so that no side file remains.
                                File.Delete(temporaryFileName);
                            }
                        }
                    }
#pragma warning disable CS8973
                }, token, TaskCreationOptions.LongRunning, _exportScheduler)
#pragma warning restore CS8973
                .ContinueWith(antecedant =>
                {
                    IsExporting = false;
                    if (antecedant.IsFaulted)
                    {
                        OnExported(new ExportCompletedEventArgs(fileName, antecedant.Exception, false, userState));
                    }
                    else if (antecedant.IsCanceled)
                    {
                        OnExported(new ExportCompletedEventArgs(fileName, antecedant.Exception, true, userState));
                    }
                    else
                    {
                        OnExported(new ExportCompletedEventArgs(fileName, null, false, userState));
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Subclasses write the encoded image to the stream and may observe the token. The caller
        /// owns and disposes the stream.
        /// </summary>
        protected virtual void ExportCore(Stream stream, CancellationToken token)
        {
        }

	    private void OnLicenseChanged(object sender, LicenseFlags license)
        {
            OnLicenceChanged(license);
        }

        /// <summary>
        /// The watermark image is loaded from the entry assembly's resources on every call and
        /// resized only when scale is not 1. The source is converted to Bgra32 for blending and
        /// then back to its original format. The last blend flag is true when that format lacks
        /// alpha.
        /// </summary>
        protected BitmapSource ApplyWatermark(BitmapSource source, double scale = 1)
        {
            var thumbnail = source as ThumbnailBitmap;

            // Watermark
            BitmapSource watermarkSource = new BitmapImage(UriHelper.MakePackUri("Resources/watermark.png", Assembly.GetEntryAssembly()));
            if (scale != 1.0)
            {
                watermarkSource = new ResizedBitmap(watermarkSource, scale, IppiInterpolationType.Cubic);
            }

            watermarkSource.Freeze();

            // Add an alpha layer to the image if needed
            var originalFormat = source.Format;
            source = new IppFormatConvertedBitmap(source, PixelFormats.Bgra32);
            source = new AlphaBlendBitmap(source, watermarkSource, false, originalFormat.HasAlpha() == false);
            source = new IppFormatConvertedBitmap(source, originalFormat);

            if (thumbnail is not null)
            {
                // A thumbnail input is rewrapped with its original pixel dimensions at 96 DPI, so
                // callers can still cast the result to ThumbnailBitmap.
                source = new ThumbnailBitmap(source, thumbnail.OriginalPixelWidth, thumbnail.OriginalPixelHeight, 96, 96);
            }

            return source;
        }

        /// <summary>
        /// Resizes when the settings' size differs from the source size. If both target dimensions
        /// are no larger than the source, a cubic ResizedBitmap is used; if either is larger, a
        /// TransformedBitmap is used. For example, 4000x3000 to 2000x1500 resizes, while 4000x3000
        /// to 5000x2000 scales by 1.25 and about 0.667.
        /// </summary>
        protected BitmapSource ScaleImageIfNeeded(BitmapSource source)
        {
            // Add watermark / resample the image if needeed
            if (ExportSettings.ImageSize != source.Size())
            {
                if (ExportSettings.ImageSize.Width <= source.PixelWidth && ExportSettings.ImageSize.Height <= source.PixelHeight)
                {
                    // Limit the maximum buffer size so that we can resample huge images without running out of memory
                    source = new ResizedBitmap(source, ExportSettings.ImageSize.Width, ExportSettings.ImageSize.Height, IppiInterpolationType.Cubic)
                    {
                        MaxBufferSize = 32 * 1000 * 1000
                    };
                }
                else
                {
                    // Upscale the image
                    double scaleX = (double)ExportSettings.ImageSize.Width / source.PixelWidth;
                    double scaleY = (double)ExportSettings.ImageSize.Height / source.PixelHeight;

                    source = new TransformedBitmap(source, new ScaleTransform(scaleX, scaleY));
                }
            }
            return source;
        }

        /// <summary>
        /// Example: a ResizedBitmap wrapping a TransformedBitmap wrapping W returns W. Watermark
        /// wrappers are not transforms, so the walk stops at them.
        /// </summary>
        protected BitmapSource GetResizeSource(BitmapSource source)
        {
            // In order to get transforms nested under a watermark,
            // we need to find the earliest transform source.
            // We therefore need to step back until we find a source that is not a transform.
            // We cannot stop at the first transform source since a source may have been transformed
            // before the addition of a watermark.
            var resizeSource = source;
            // Each pass unwraps at most one TransformedBitmap and then one ResizedBitmap, and the
            // loop repeats until the outermost source is neither.
            while (resizeSource is TransformedBitmap or ResizedBitmap)
            {
                var transformed = resizeSource as TransformedBitmap;
                if (transformed is not null)
                {
                    resizeSource = transformed.Source;
                }

                var resized = resizeSource as ResizedBitmap;
                if (resized is not null)
                {
                    resizeSource = resized.Source;
                }
            }

            return resizeSource;
        }

        protected BitmapSource AddWatermarkIfNeeded(BitmapSource source)
        {
            // Only the outermost wrapper is checked, so a resize nested under another kind of
            // bitmap is not detected.
            if (source is ResizedBitmap or TransformedBitmap)
            {
                throw new InvalidOperationException("Watermark must be added before resizing");
            }

            // Add watermark
            if (_tryAndBuyService.DisplayWatermark && IsWatermarkVisible)
            {
                // ApplyWatermark returns a new, unfrozen bitmap, so the frozen state is recorded
                // here and restored below; a frozen input then gives a frozen output.
                var sourceIsFrozen = source.IsFrozen;

                // Only add instances of ApplyWatermarks on your final rendering BEFORE resizing.
                // ie: ApplyWatermark before calling *.ScaleImageIfNeeded
                // Otherwise, you'll end up with a watermark on images that didn't need one.
                source = ApplyWatermark(source);

                if (sourceIsFrozen)
                {
                    source.Freeze();
                }
            }

            return source;
        }

        /// <summary>
        /// Encodes the source with an embedded thumbnail to the stream in the format from
        /// ExportSettings; any format other than Jpeg or Png throws NotImplementedException.
        /// </summary>
        protected void SaveAsJpegOrPngToStream(
            BitmapSource source,
            BitmapSource? thumbnail,
            Stream stream,
            CancellationToken token)
        {
            var colorContexts = new ReadOnlyCollection<ColorContext>(new[]
            {
                new ColorContext(source.Format)
            });

            BitmapFrame frame;

            if (thumbnail is null)
            {
                // With no thumbnail supplied, one is built from the unresized source, so its size
                // depends on the source image and not on the export size.
                var resizeSource = GetResizeSource(source);

                int thumbWidth;
                int thumbHeight;
                ImageLength.Thumbnail.ComputeSize(resizeSource.PixelWidth, resizeSource.PixelHeight, out thumbWidth, out thumbHeight);
                // The resized thumbnail is materialized into memory, with the same 32,000,000
                // buffer limit on the resampler.
                thumbnail = new IppMemoryBitmap(new ResizedBitmap(
                                resizeSource,
                                thumbWidth,
                                thumbHeight,
                                IppiInterpolationType.Cubic)
                { MaxBufferSize = 32 * 1000 * 1000 });
            }

            // The frame carries the source, its thumbnail, no metadata and a color context built
            // from the source's pixel format.
            frame = BitmapFrame.Create(source, thumbnail, null, colorContexts);

            if (ExportSettings.Format == ImageExportFormat.Jpeg)
            {
                var encoder = new JpegBitmapEncoder
                {
                    QualityLevel = ExportSettings.GetJpegQuality()
                };
                encoder.Frames.Add(frame);
                encoder.Save(stream);
            }
            else if (ExportSettings.Format == ImageExportFormat.Png)
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(frame);
                encoder.Save(stream);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Hides the feedback button and stops the timer, so each timer start hides the button
        /// once.
        /// </summary>
        private void OnFeedbackTimerTick(object? sender, EventArgs e)
        {
            IsFeedbackButtonVisible = false;
            if (_feedbackTimer.IsEnabled)
            {
                _feedbackTimer.Stop();
            }
        }
    }

    /// <summary>
    /// Adds the output file name to the standard error, cancelled and user-state fields that
    /// Exported handlers receive.
    /// </summary>
    public class ExportCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly string _fileName;

        public string FileName
        {
            get { return _fileName; }
        }

        public ExportCompletedEventArgs(
            string fileName,
            Exception exception,
            bool cancelled,
            object state)
            : base(exception, cancelled, state)
        {
            _fileName = fileName;
        }
    }
}
